/*
 * Removes placemarks through PlacemarkManager, using the same keys the create command builds. The
 * key is a found object's ID followed by the template name, an explicit placemarkId, or one such
 * key for each object from FindObjects.
 */
using LitJson;

namespace Dranonor
{
    class CmdDestroyPlacemark : ObjectCommand
    {
        protected string templateName;
        protected string placemarkId;

        public CmdDestroyPlacemark()
        {
        }

        public override void Execute()
        {
            var bo = FindObject();
            if (bo != null)
            {
                var placement = (Placement) bo;
                string id = placement != null ? placement.ID : string.Empty;
                // Object ID "p7" with template "tip" gives key "p7tip".
                string key = id + templateName;
                PlacemarkManager.Instance.DestroyPlacemar(key);
            }
            else if (!string.IsNullOrEmpty(placemarkId))
            {
                // Used only when no single object was found.
                PlacemarkManager.Instance.DestroyPlacemar(placemarkId);
            }
            else
            {
                // A key is built and passed for every listed object, whether or not that object
                // has a placemark.
                var arr = FindObjects();
                if (arr == null) return;
                for(var i=0; i < arr.Count; i++)
                {
                    var placement = (Placement)arr[i];
                    string id = placement != null ? placement.ID : string.Empty;
                    string key = id + templateName;
                    PlacemarkManager.Instance.DestroyPlacemar(key);
                }
            }
        }

        public override void UnExecute()
        {
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);

            // Reset to empty when "id" is absent, so an id from an earlier FromJson call on this
            // instance does not carry over.
            if (jsonData.ContainsKey("id"))
            {
                sceneObjectId = jsonData["id"].ToString();
            }
            else
            {
                sceneObjectId = string.Empty;
            }

            if (jsonData.ContainsKey("uid"))
            {
                // Unlike sceneObjectId, userObjectId keeps its previous value when "uid" is
                // absent.
                userObjectId = jsonData["uid"].ToString();
            }

            if (jsonData.ContainsKey("templateName"))
            {
                templateName = jsonData["templateName"].ToString();
            }

            if (jsonData.ContainsKey("placemarkId"))
            {
                placemarkId = jsonData["placemarkId"].ToString();
            }
        }
    }
}
