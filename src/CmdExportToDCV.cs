/*
 * Four commands that hand off to Export.ExportToDCV: one exports the whole scene and one only the
 * buildings, each either to a local file or to a string kept for GetResult. None of them override
 * UnExecute or FromJson, and each ToJson writes only the command name.
 */
using UnityEngine;

namespace Dranonor
{
	class CmdExportToDCVToLocalFile : ObjectCommand
	{
		public static string CmdName = "ExportToDCVToLocalFile";

		
		public CmdExportToDCVToLocalFile()
		{
		}

		public override void Execute()
		{
			Export.ExportToDCV.ExportToFile();
		}

		public override string ToJson()
		{
			LitJson.JsonWriter jsonWriter = new LitJson.JsonWriter();
			jsonWriter.WriteObjectStart();
			jsonWriter.WritePropertyName("cmd");
			jsonWriter.Write(CmdName);
			jsonWriter.WriteObjectEnd();
			return jsonWriter.ToString();
		}
	}


	class CmdExportToDCV : ObjectCommand
	{
		public static string CmdName = "ExportToDCV";
        /// <summary>
        /// Null until Execute runs. Execute overwrites it on every call.
        /// </summary>
        private string result;

		public CmdExportToDCV()
		{
		}

		public override void Execute()
		{
            result = Export.ExportToDCV.ExportToString();
		}

		/// <summary>
		/// Returns the string from the most recent Execute.
		/// </summary>
		public string GetResult()
		{
			return result;
		}
		public override string ToJson()
		{
			LitJson.JsonWriter jsonWriter = new LitJson.JsonWriter();
			jsonWriter.WriteObjectStart();
			jsonWriter.WritePropertyName("cmd");
			jsonWriter.Write(CmdName);
			jsonWriter.WriteObjectEnd();
			return jsonWriter.ToString();
		}
	}



    /// <summary>
    /// Works like CmdExportToDCV but calls ExportOnlyBuildingsToString.
    /// </summary>
    class CmdExportOnlyBuildingsToDCV : ObjectCommand
    {
        public static string CmdName = "ExportOnlyBuildingsToDCV";
        private string result;

        public CmdExportOnlyBuildingsToDCV()
        {
        }

        public override void Execute()
        {
            result = Export.ExportToDCV.ExportOnlyBuildingsToString();
        }

        public string GetResult()
        {
            return result;
        }
        public override string ToJson()
        {
            LitJson.JsonWriter jsonWriter = new LitJson.JsonWriter();
            jsonWriter.WriteObjectStart();
            jsonWriter.WritePropertyName("cmd");
            jsonWriter.Write(CmdName);
            jsonWriter.WriteObjectEnd();
            return jsonWriter.ToString();
        }
    }

    /// <summary>
    /// Works like CmdExportToDCVToLocalFile but calls ExportOnlyBuildingsToFile.
    /// </summary>
    class CmdExportOnlyBuildingsToDCVToLocalFile : ObjectCommand
    {
        public static string CmdName = "ExportOnlyBuildingsToDCVToLocalFile";

        public CmdExportOnlyBuildingsToDCVToLocalFile()
        {
        }

        public override void Execute()
        {
            Export.ExportToDCV.ExportOnlyBuildingsToFile();
        }

        public override string ToJson()
        {
            LitJson.JsonWriter jsonWriter = new LitJson.JsonWriter();
            jsonWriter.WriteObjectStart();
            jsonWriter.WritePropertyName("cmd");
            jsonWriter.Write(CmdName);
            jsonWriter.WriteObjectEnd();
            return jsonWriter.ToString();
        }
    }
}
