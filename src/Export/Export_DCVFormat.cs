/*
 * Serializes the current world, or only its buildings, to JSON text tagged with a version block.
 * It can also write that text to a time-named file under the project data folder. Each export
 * works on a World built from World.current, not on World.current itself.
 */
using System;
using LitJson;
using UnityEngine;
using Dranonor;
using System.IO;

namespace Dranonor.Export
{
    class ExportToDCV
    {
        public static void ExportToFile()
        {
            string str = ExportToString();
            if (!Directory.Exists(Application.dataPath + "/Export/"))
            {
                Directory.CreateDirectory(Application.dataPath + "/Export/");
            }
            // File names carry the local time to the second, so two exports within one second
            // share a name and the StreamWriter overwrites the earlier file.
            string time = System.DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".json";
            StreamWriter txtFile = new StreamWriter(Application.dataPath + "/Export/" + time);
            txtFile.WriteLine(str);
            txtFile.Close();

        }

        public static string ExportToString()
        {

            World worldcopy = new World(Dranonor.World.current);

            JsonData data = new JsonData();
            // World.Export fills data in place. The version block is added afterwards under
            // VERSIONINFO, so any world entry with that key would be replaced.
            worldcopy.Export(ref data);
            AddVersionInfo(ref data);

            return data.ToJson();
        }
        public static string ExportOnlyBuildingsToString()
        {

            World worldcopy = new World(Dranonor.World.current);

            JsonData data = new JsonData();
            worldcopy.ExportOnlyBuildings(ref data);
            AddVersionInfo(ref data);

            return data.ToJson();
        }
        public static void ExportOnlyBuildingsToFile()
        {

            string content = ExportOnlyBuildingsToString();
            if (!Directory.Exists(Application.dataPath + "/Export/"))
            {
                Directory.CreateDirectory(Application.dataPath + "/Export/");
            }
            string time = System.DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".json";
            StreamWriter txtFile = new StreamWriter(Application.dataPath + "/Export/" + time);
            txtFile.WriteLine(content);
            txtFile.Close();
        }

        public static void AddVersionInfo(ref JsonData data)
        {
            JsonData version_info = new JsonData();

            // These values are fixed strings, identical in every export.
            version_info[Version.Export.JSONDATA] = "3.0";
            version_info[Version.Export.DATATYEP] = "UBUILDER";
            version_info[Version.Export.DATAVERSION] = "1.0";
            data[ExportDataKeys.VERSIONINFO] = version_info;
        }

    }
}
