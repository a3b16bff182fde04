/*
 * Undoable switch of the global BuildingState.Enabled flag. The constructor records the current
 * value as the old one, Execute applies the new value and UnExecute restores the old one. ToJson
 * writes both values as strings, and FromJson accepts either that old/new pair or a lone "enable"
 * field.
 */
using UnityEngine;

using LitJson;

namespace Dranonor
{
public class CmdEnableBuildingLevel : BaseCommand {

    bool oldEnabled = false;
    bool newEnabled = false;


    public static string CmdName = "EnableBuildingLevel";

    public CmdEnableBuildingLevel()
	{
	}

    public CmdEnableBuildingLevel (bool enable)
    {
        // The old value is captured when the command is created, not when it executes.
        oldEnabled = BuildingState.Enabled;
        newEnabled = enable;
    }


	public override void Execute()
	{
        BuildingState.Enabled = newEnabled;
	}

    public override void UnExecute()
    {
        BuildingState.Enabled = oldEnabled;
    }



    public override string ToJson()
    {
        JsonWriter writer = new JsonWriter();
        writer.WriteObjectStart();

        writer.WritePropertyName("cmd");
        writer.Write(CmdName);

        writer.WritePropertyName("old");
        // The value is written as a "True"/"False" string, which bool.Parse in FromJson reads
        // back.
        writer.Write(oldEnabled.ToString());

        writer.WritePropertyName("new");
        writer.Write(newEnabled.ToString());

        writer.WriteObjectEnd();

        return writer.ToString();
    }


    public override void FromJson(JsonData jsonData)
    {
        base.FromJson(jsonData);

        // the code from client

        if ( !jsonData.ContainsKey("enable"))
        {
            oldEnabled = bool.Parse(jsonData["old"].ToString());
            newEnabled = bool.Parse(jsonData["new"].ToString());
        }
        else
        {
            //init from file ,  don't support undo
            newEnabled = bool.Parse(jsonData["enable"].ToString());
            // When only "enable" is given, undo sets the flag to false.
            oldEnabled = false;            
        }
    }
}
}
