/*
 * Duplicates a placemark template held in PlacemarkManager under a new name, using the
 * "OriginName" and "newName" keys from the JSON.
 */
using LitJson;
namespace Dranonor
{
    class CmdCopyPlacemarkTemplate : BaseCommand
    {
        protected string originName;
        protected string newName;

        public CmdCopyPlacemarkTemplate()
        {
        }

        public override void Execute()
        {
            // Round-tripping the template through ToJson and ToObject gives the new entry its own
            // node tree, so later edits to one template leave the other unchanged. An unknown
            // source name copies nothing, and an existing entry under newName is replaced.
            if (PlacemarkManager.Instance.PlacemarkTemplate.ContainsKey(originName))
            {
                //获取到OriginName的模版
                JsonData jsonData = PlacemarkManager.Instance.PlacemarkTemplate[originName];
                //复制一个新的模版
                PlacemarkManager.Instance.PlacemarkTemplate[newName] = JsonMapper.ToObject(jsonData.ToJson());
            }

        }

        public override void UnExecute()
        {
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);

            if (jsonData.ContainsKey("newName"))
            {
                newName = jsonData["newName"].ToString();
            }

            if (jsonData.ContainsKey("OriginName"))
            {
                originName = jsonData["OriginName"].ToString();
            }
        }
    }
}
