/*
 * Records a selection change as two lists of object IDs, one for the selection before and one for
 * after, so it can be replayed forward or back. The constructors turn GameObjects or BaseObjects
 * into IDs at creation time. Execute and UnExecute each clear the Selector and reselect whichever
 * list applies, looking every ID up again through ObjectManager. ToJson and FromJson carry both
 * lists so the command can be rebuilt from text.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    /// <summary>
    /// 改变场景中对象的选中状态
    /// </summary>
    class CmdChangeSelection : BaseCommand
    {
        /// <summary>
        /// IDs are kept instead of references; each replay resolves them through ObjectManager at
        /// that moment.
        /// </summary>
        private List<string> oldObjList = new List<string>();
        private List<string> newObjList = new List<string>();

        public CmdChangeSelection()
        { 
            
        }

        /// <summary>
        /// Every GameObject passed in must carry a BaseObject component, otherwise GetComponent
        /// returns null and reading ID throws.
        /// </summary>
        public CmdChangeSelection(List<GameObject> oldList, GameObject singleObj)
        {
            for(int i = 0; i < oldList.Count; i++)
            {
                oldObjList.Add(oldList[i].GetComponent<BaseObject>().ID);
            }
            newObjList.Add(singleObj.GetComponent<BaseObject>().ID);
        }
        public CmdChangeSelection(List<GameObject> oldList, List<BaseObject> newList)
        {
            for (int i = 0; i < oldList.Count; i++)
            {
                oldObjList.Add(oldList[i].GetComponent<BaseObject>().ID);
            }

            for (int i = 0; i < newList.Count; i++)
            {
                newObjList.Add(newList[i].ID);
            }
        }
        public CmdChangeSelection(List<GameObject> oldList, List<GameObject> newList)
        {
            for (int i = 0; i < oldList.Count; i++)
            {
                oldObjList.Add(oldList[i].GetComponent<BaseObject>().ID);
            }

            for (int i = 0; i < newList.Count; i++)
            {
                newObjList.Add(newList[i].GetComponent<BaseObject>().ID);
            }
        }

        public static string CmdName = "ChangeSelection";


        public override void Execute()
        {
            //先将场景中所有的物体取消选中状态
            Selector.Instance.ClearSelection();

            // IDs that no longer resolve are skipped, so if some selected objects are gone the
            // rest are still reselected.
            for (int i = 0; i < newObjList.Count; i++ )
            {
                string id = newObjList[i];
                BaseObject bo = ObjectManager.Instance.FindObject<BaseObject>(id);
                if(bo != null)
                    Selector.Instance.Select(bo.gameObject);
            }
        }

        public override void UnExecute()
        {
            //先将场景中所有的物体取消选中状态
            Selector.Instance.ClearSelection();

            for (int i = 0; i < oldObjList.Count; i++)
            {
                string id = oldObjList[i];
                BaseObject bo = ObjectManager.Instance.FindObject<BaseObject>(id);
                if(bo != null)
                    Selector.Instance.Select(bo.gameObject);
            }
        }

        /// <summary>
        /// The "cmd" name lets a reader pick this class before calling FromJson; FromJson itself
        /// does not read it.
        /// </summary>
        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();

            writer.WriteObjectStart();

            writer.WritePropertyName("cmd");
            writer.Write(CmdName);

            writer.WritePropertyName("oldObjList");
            writer.WriteArrayStart();
            for(int i = 0; i < oldObjList.Count; i++)
            {
                writer.Write(oldObjList[i]);
            }
            writer.WriteArrayEnd();

            writer.WritePropertyName("newObjList");
            writer.WriteArrayStart();
            for (int i = 0; i < newObjList.Count; i++)
            {
                writer.Write(newObjList[i]);
            }
            writer.WriteArrayEnd();

            writer.WriteObjectEnd();

            return writer.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            // Both lists are cleared first so a reused instance does not keep old IDs; a missing
            // "oldObjList" or "newObjList" key makes the indexer throw.
            oldObjList.Clear();
            newObjList.Clear();

            JsonData oldObjJd = jsonData["oldObjList"];
            for(int i = 0; i < oldObjJd.Count; i++)
            {
                JsonData jd = oldObjJd[i];
                oldObjList.Add(jd.ToString());
            }

            JsonData newObjJd = jsonData["newObjList"];
            for (int i = 0; i < newObjJd.Count; i++)
            {
                JsonData jd = newObjJd[i];
                newObjList.Add(jd.ToString());
            }
        }

    }
}
