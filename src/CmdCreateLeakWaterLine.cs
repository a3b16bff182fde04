/*
 * Records the creation of a leak water line so that it can be run, undone and stored as JSON.
 * Execute builds a LeakWaterLine under an ID made at construction and finds the parent by its
 * stored ID. UnExecute destroys the object with that same ID, so undo and redo reuse one ID.
 * ToJson writes the ID, parent ID, path points and colour. FromJson reads them back and takes the
 * texture from DefaultResources.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
    class CmdCreateLeakWaterLine : BaseCommand
    {
        public static string CmdName = "CreateLeakWaterLine";

        private LoftSection.SectionType mSectionType;
        /// <summary>
        /// Holds the list passed to a constructor, not a copy, so later changes the caller makes to
        /// that list show up in Execute and ToJson; FromJson clears and refills it.
        /// </summary>
        private List<Vector3> plPath;
        private Color plColor;
        private Texture2D tex;
        private string mID;
        private string mParentID;
        private LeakWaterLine mCreatedPipeLine;
        public CmdCreateLeakWaterLine()
            : base()
        {
            // FromJson clears this list before refilling it, so the parameterless constructor must
            // create it.
            plPath = new List<Vector3>();
        }
        public CmdCreateLeakWaterLine(LoftSection.SectionType sectionType, List<Vector3> path,Color color)
        {
            mID = ObjectManager.Instance.GenObjectID();
            mSectionType = sectionType;
            plPath = path;
            plColor = color;
        }

        public CmdCreateLeakWaterLine(List<Vector3> path, Color color,Texture2D texture2D, BaseObject parent)
        {
            mID = ObjectManager.Instance.GenObjectID();
            plPath = path;
            plColor = color;
            mParentID = parent.ID;
            tex = texture2D;
        }

        public LeakWaterLine GetResult()
        {
            return mCreatedPipeLine;
        }

        public override void Execute()
        {
            // mParentID stays null when the section-type constructor was used, because that
            // constructor sets no parent.
            BaseObject parent = ObjectManager.Instance.FindObject(mParentID);
            LeakWaterLine mPipeLine = LeakWaterLine.Create(mID, plPath, plColor, tex, parent);

            mPipeLine.Build();
            mCreatedPipeLine = mPipeLine;
        }

        public override void UnExecute()
        {
            ObjectManager.Instance.DestroyObject(mID);
            mCreatedPipeLine = null;
        }


        public override string ToJson()
        {
            LitJson.JsonWriter writer = new LitJson.JsonWriter();
            writer.WriteObjectStart();
            {
                writer.WritePropertyName("id");
                writer.Write(mID);

                writer.WritePropertyName("pID");
                writer.Write(mParentID);
                
                writer.WritePropertyName("path");
                {
                    writer.WriteArrayStart();
                    for (int i = 0; i < plPath.Count; i++)
                    {
                        writer.Write(StringConverter.ToString(plPath[i]));
                    }
                    writer.WriteArrayEnd();
                }

                writer.WritePropertyName("color");
                writer.Write(StringConverter.ToString(plColor));

                writer.WritePropertyName("cmd");
                writer.Write(CmdName);
            }
            writer.WriteObjectEnd();

            return writer.ToString();
        }

        public override void FromJson(LitJson.JsonData jsonData)
        {
            plPath.Clear();
            base.FromJson(jsonData);

            mID = jsonData["id"].ToString();
            mParentID = jsonData["pID"] != null ? jsonData["pID"].ToString() : null;

             LitJson.JsonData pathArray = jsonData["path"];
             for (int i = 0; i < pathArray.Count; i++)
             {
                 plPath.Add(StringConverter.ParseVector3(pathArray[i].ToString()));
             }
            
             plColor = StringConverter.ParseColor(jsonData["color"].ToString());
             // The texture is not written by ToJson, so every command read back from JSON builds
             // with this default texture.
             tex = DefaultResources.LeakWaterLineTex;
        }

    }
}
