/*
 * Undoable command that switches a pipeline's cross-section type and rebuilds it. It stores both
 * old and new types, so Execute and UnExecute swap between them, and ToJson and FromJson
 * round-trip them by enum name.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
    class CmdChangePipeLineSection : BaseCommand
    {
        LoftSection.SectionType oldSection;
        LoftSection.SectionType newSection;
        string id;

        public static string CmdName = "ChangePipeLineSection";
        public CmdChangePipeLineSection()
        {
        }
        /// <summary>
        /// The old section is read from the pipeline when the command is created, so it must be
        /// constructed before the change is applied.
        /// </summary>
        public CmdChangePipeLineSection(PipeLine pl, LoftSection.SectionType type)
        {
            this.id = pl.ID;
            this.oldSection = pl.SectionType;
            this.newSection = type;
        }

        public override void Execute()
        {
            PipeLine pl = ObjectManager.Instance.FindObject<PipeLine>(id);
            pl.SectionType = this.newSection;
            pl.Build();
        }

        public override void UnExecute()
        {
            PipeLine pl = ObjectManager.Instance.FindObject<PipeLine>(id);
            pl.SectionType = this.oldSection;
            pl.Build();
        }

        public override string ToJson()
        {
            LitJson.JsonWriter jWriter = new LitJson.JsonWriter();
            
            jWriter.WriteObjectStart();

            jWriter.WritePropertyName("id");
            jWriter.Write(this.id);
            jWriter.WritePropertyName("oldSec");
            jWriter.Write(this.oldSection.ToString());
            jWriter.WritePropertyName("newSec");
            jWriter.Write(this.newSection.ToString());
            jWriter.WritePropertyName("cmd");
            jWriter.Write(CmdName);

            jWriter.WriteObjectEnd();

            return jWriter.ToString(); ;
        }

        public override void FromJson(LitJson.JsonData jsonData)
        {
            base.FromJson(jsonData);
            // All three keys are required; Enum.Parse throws on a name that is not a SectionType
            // member.
            this.id = jsonData["id"].ToString();
            this.oldSection = (LoftSection.SectionType)System.Enum.Parse(typeof(LoftSection.SectionType), jsonData["oldSec"].ToString());
            this.newSection = (LoftSection.SectionType)System.Enum.Parse(typeof(LoftSection.SectionType), jsonData["newSec"].ToString());
        }
    }

    


}
