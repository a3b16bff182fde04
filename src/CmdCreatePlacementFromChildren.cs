/*
 * Splits named child transforms out of placements into placements of their own. For each object
 * found by the base command and each name in childNameList, every descendant transform with that
 * name is moved under a new holder GameObject, and that holder is registered as a new Placement
 * under the original's parent. The new placements share the original's bundle data and are handed
 * to the base class's SaveToBuffer together.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
    //外部命令
    public class CmdCreatePlacementFromChildren : ObjectCommand
    {
        /// <summary>
        /// Filled only by FromJson from the "childNameList" array; an empty list creates nothing.
        /// </summary>
        private List<string> childNameList = new List<string>();

        public CmdCreatePlacementFromChildren()
        {
        }

        public override void Execute()
        {
            List<BaseObject> listObj = FindObjects();
            List<BaseObject> listNewObj = new List<BaseObject>();
            ObjectManager pm = ObjectManager.Instance;

            for (int i = 0; i < listObj.Count; i++)
            {
                for (int j = 0; j < childNameList.Count; ++j)
                {
                    string objName = childNameList[j];

                    BaseObject tmpObj = listObj[i];
                    Placement tmpPlacement = tmpObj as Placement;

                    // Non-placement objects are skipped. The check sits inside the name loop, so
                    // it repeats once per name.
                    if (tmpPlacement == null)
                    {
                        continue;
                    }

                    // GetComponentsInChildren includes the root's own transform, so a name equal
                    // to the placement's own name also matches.
                    Transform[] transforms = tmpObj.gameObject.GetComponentsInChildren<Transform>();
                    foreach (var item in transforms)
                    {

                        if (objName == item.name)
                        {
                            string tmpId = pm.GenObjectID();
                            // The matched child is reparented under a holder named after it and
                            // renamed "RealObject". Transform.parent assignment keeps the child's
                            // world pose. A second name in the list therefore cannot match a child
                            // already renamed here.
                            GameObject objPlaceHolder = new GameObject(item.name);
                            item.parent = objPlaceHolder.transform;
                            item.name = "RealObject";

                            Placement newUnit = pm.CreateObjectFrom<Placement>(tmpId, tmpObj.ParentObject, objPlaceHolder);
                            // Name and user ID are "<original UserID>_<child name>"; for example,
                            // "A1" and "Door" give "A1_Door".
                            string newName = tmpObj.UserID + "_" + objName;
                            newUnit.name = newName;
                            newUnit.cachedRenderers = newUnit.GetComponentsInChildren<Renderer>(true);
                            newUnit.BundleObj = tmpPlacement.BundleObj;
                            newUnit.BundleId = tmpPlacement.BundleId;
                            newUnit.UserID = newName;
                            listNewObj.Add(newUnit);
                        }
                    }

                    // The original's renderer cache is refreshed because matched children have
                    // been moved out of its hierarchy.
                    tmpPlacement.cachedRenderers = tmpPlacement.GetComponentsInChildren<Renderer>(true);
                }
            }

            if (listNewObj.Count > 0)
            {
                SaveToBuffer(toBuffer, listNewObj);
            }
        }

        public override void UnExecute()
        {
        }

        /// <summary>
        /// Writes an empty object; neither the target objects nor the child names are included.
        /// </summary>
        public override string ToJson()
        {
            LitJson.JsonWriter writer = new LitJson.JsonWriter();
            writer.WriteObjectStart();
            writer.WriteObjectEnd();
            return writer.ToString();
        }

        public override void FromJson(LitJson.JsonData jsonData)
        {
            base.FromJson(jsonData);
            if (jsonData.ContainsKey("childNameList"))
            {
                LitJson.JsonData array = jsonData["childNameList"];
                for (int i = 0; i < array.Count; i++)
                {
                    string name = array[i].ToString();
                    childNameList.Add(name);
                }
            }
        }
    }
}
