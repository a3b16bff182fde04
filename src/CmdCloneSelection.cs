/*
 * Duplicates every selected object and can remove the duplicates again. The constructor sorts the
 * selection: buildings and placement groups get their own nested clone commands, while every other
 * object has its ID recorded with a freshly generated clone ID. Execute clones the plain objects
 * first, then runs the group and building commands, and collects every new object in resultList,
 * which callers read through GetResultList. UnExecute destroys the plain clones by their
 * pre-generated IDs and undoes the nested commands. ToJson and FromJson carry both ID lists and
 * the nested commands' JSON.
 */
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    /// <summary>
    /// 批量复制所有被选中的对象
    /// </summary>
    class CmdCloneSelection : BaseCommand
    {
        /// <summary>
        /// sourceIdList and cloneIdList are parallel: the clone of sourceIdList[i] is created under
        /// cloneIdList[i].
        /// </summary>
        private List<string> sourceIdList = new List<string>();

        private List<string> cloneIdList = new List<string>();

        private List<CmdCloneGroup> groupCloneCmds = new List<CmdCloneGroup>();

        private List<CmdCloneBuilding> buildCloneCmds = new List<CmdCloneBuilding>();

        private List<BaseObject> resultList = new List<BaseObject>();

        public CmdCloneSelection()
        {
            for (int i = 0; i < Selector.Instance.SelectedList.Count; ++i)
            {
                BaseObject bo = Selector.Instance.SelectedList[i].GetComponent<BaseObject>();

                // Tags are checked before the general case; an object tagged Building is cast to
                // Building, and one tagged PlacementGroup to PlacementGroup.
                if (bo.CompareTag("Building"))
                {
                    buildCloneCmds.Add(new CmdCloneBuilding(bo as Building));
                }
                else if (bo.CompareTag("PlacementGroup"))
                {
                    groupCloneCmds.Add(new CmdCloneGroup(bo as PlacementGroup));
                }
                else
                {
                    sourceIdList.Add(bo.ID);
                    // Clone IDs are generated once here, so every redo recreates the clones under
                    // the same IDs and UnExecute can destroy them by ID.
                    cloneIdList.Add(ObjectManager.Instance.GenObjectID());
                }
            }
        }

        public static string CmdName = "CloneSelection";

        /// <summary>
        /// Returns the live list, which the next Execute or UnExecute clears; copy it if the
        /// objects are needed after that.
        /// </summary>
        public List<BaseObject> GetResultList()
        {
            return resultList;
        }

        public override void Execute()
        {
            resultList.Clear();

            for (int i = 0; i < sourceIdList.Count; ++i)
            {
                string sourceId = sourceIdList[i];
                string cloneId = cloneIdList[i];


                BaseObject sourceBo = ObjectManager.Instance.FindObject<BaseObject>(sourceId);
                //复制一个新的对象
                BaseObject cloneBo = sourceBo.Clone(cloneId);

                // The clone's parent is whatever ObjectManager holds under the source parent's ID;
                // the source must still exist and have a ParentObject, since both results are used
                // without null checks.
                BaseObject parentObj = ObjectManager.Instance.FindObject<BaseObject>(sourceBo.ParentObject.ID);
                cloneBo.ParentObject = parentObj;

                cloneBo.Build();

                resultList.Add(cloneBo);
            }

            // resultList order is plain clones, then groups, then buildings, not the order of the
            // original selection.
            for (int i = 0; i < groupCloneCmds.Count; ++i)
            {
                groupCloneCmds[i].Execute();
                resultList.Add(groupCloneCmds[i].GetResult());
            }

            for (int i = 0; i < buildCloneCmds.Count; ++i)
            {
                buildCloneCmds[i].Execute();
                resultList.Add(buildCloneCmds[i].GetResult());
            }
        }

        public override void UnExecute()
        {
            resultList.Clear();

            // Only the plain clones are destroyed here; groups and buildings are removed by their
            // own nested commands.
            for (int i = 0; i < cloneIdList.Count; ++i)
            {
                string cloneId = cloneIdList[i];
                ObjectManager.Instance.DestroyObject(cloneId);
            }

            for (int i = 0; i < groupCloneCmds.Count; ++i)
            {
                groupCloneCmds[i].UnExecute();
            }

            for (int i = 0; i < buildCloneCmds.Count; ++i)
            {
                buildCloneCmds[i].UnExecute();
            }
        }

        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();

            writer.WriteObjectStart();

            writer.WritePropertyName("cmd");
            writer.Write(CmdName);

            writer.WritePropertyName("sourceIdList");
            writer.WriteArrayStart();
            for (int i = 0; i < sourceIdList.Count; i++)
            {
                writer.Write(sourceIdList[i]);
            }
            writer.WriteArrayEnd();

            writer.WritePropertyName("cloneIdList");
            writer.WriteArrayStart();
            for (int i = 0; i < cloneIdList.Count; i++)
            {
                writer.Write(cloneIdList[i]);
            }
            writer.WriteArrayEnd();

            writer.WritePropertyName("groupCloneCmds");
            writer.WriteArrayStart();
            for (int i = 0; i < groupCloneCmds.Count; i++)
            {
                // Each nested command is written as a JSON string inside the array, which is why
                // FromJson parses each element again with JsonMapper.ToObject.
                writer.Write(groupCloneCmds[i].ToJson());
            }
            writer.WriteArrayEnd();

            writer.WritePropertyName("buildCloneCmds");
            writer.WriteArrayStart();
            for (int i = 0; i < buildCloneCmds.Count; i++)
            {
                writer.Write(buildCloneCmds[i].ToJson());
            }
            writer.WriteArrayEnd();

            writer.WriteObjectEnd();

            return writer.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            sourceIdList.Clear();
            cloneIdList.Clear();
            groupCloneCmds.Clear();
            buildCloneCmds.Clear();

            JsonData sourceIdJd = jsonData["sourceIdList"];
            for (int i = 0; i < sourceIdJd.Count; i++)
            {
                JsonData jd = sourceIdJd[i];
                sourceIdList.Add(jd.ToString());
            }

            JsonData cloneIdJd = jsonData["cloneIdList"];
            for (int i = 0; i < cloneIdJd.Count; i++)
            {
                JsonData jd = cloneIdJd[i];
                cloneIdList.Add(jd.ToString());
            }

            JsonData groupCmdJd = jsonData["groupCloneCmds"];
            for (int i = 0; i < groupCmdJd.Count; i++)
            {
                JsonData jd = JsonMapper.ToObject(groupCmdJd[i].ToString());
                // Nested commands are rebuilt with their parameterless constructors and then
                // filled from their JSON.
                CmdCloneGroup cmd = new CmdCloneGroup();
                cmd.FromJson(jd);
                groupCloneCmds.Add(cmd);
            }

            JsonData buildingCmdJd = jsonData["buildCloneCmds"];
            for (int i = 0; i < buildingCmdJd.Count; i++)
            {
                JsonData jd = JsonMapper.ToObject(buildingCmdJd[i].ToString());
                CmdCloneBuilding cmd = new CmdCloneBuilding();
                cmd.FromJson(jd);
                buildCloneCmds.Add(cmd);
            }
        }
    }
}
