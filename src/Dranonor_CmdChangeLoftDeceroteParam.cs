/*
 * Swaps a loft's decorate parameters as an undoable command, keeping both the previous and the
 * requested parameter sets. Execute applies the new set and UnExecute applies the old one, each
 * followed by a rebuild of the loft found by ID. ToJson nests each set as its own JSON object,
 * filled by the parameter's serializer. FromJson creates fresh parameter instances and fills them
 * from those nested objects.
 */
using UnityEngine;
using LitJson;
namespace Dranonor
{
    class CmdChangeLoftDeceroteParam : BaseCommand
    {
        public static string CmdName = "ChangeLoftDeceroteParam";
   
        LoftDecorateParam oldParam;
        LoftDecorateParam newParam;
        string loftId;
        public CmdChangeLoftDeceroteParam()
        {
        }

        /// <summary>
        /// Reads the loft's current parameters as the undo state, so this command must be built
        /// before the new parameters are applied. If the loft is not found, both parameter fields
        /// stay unset.
        /// </summary>
        public CmdChangeLoftDeceroteParam(string id, LoftDecorateParam param)
        {
            loftId = id;
            Loft pl = ObjectManager.Instance.FindObject<Loft>(loftId);
            if (pl == null)
            {
                Debug.LogError("not find Route " + id);
            }
            else
            {
                oldParam = pl.GetDecorateParam();
                newParam = param;
            }
        }

        /// <summary>
        /// Takes the old parameters from the caller instead of reading them from the loft. The loft
        /// is still looked up, and only a found loft leads to the fields being set.
        /// </summary>
        public CmdChangeLoftDeceroteParam(string id, LoftDecorateParam oParam, LoftDecorateParam nParam)
        {
            loftId = id;
            Loft pl = ObjectManager.Instance.FindObject<Loft>(loftId);
            if (pl == null)
            {
                Debug.LogError("not find Route " + id);
            }
            else
            {
                oldParam = oParam;
                newParam = nParam;
            }
        }

        public override void Execute()
        {
            Loft pl = ObjectManager.Instance.FindObject<Loft>(loftId);
            pl.SetDecorateParam(this.newParam);
            pl.Build();
        }

        public override void UnExecute()
        {
            Loft pl = ObjectManager.Instance.FindObject<Loft>(loftId);
            pl.SetDecorateParam(this.oldParam);
            pl.Build();
        }

        public override string ToJson()
        {
            JsonWriter write = new JsonWriter();

            write.WriteObjectStart();

            write.WritePropertyName("id");
            write.Write(loftId);

            write.WritePropertyName("oldDCP");
            // SerializeToJson runs between an object start and an object end written here, so its
            // output becomes the value of oldDCP. The same pattern is used for newDCP.
            write.WriteObjectStart();
            oldParam.SerializeToJson(write);
            write.WriteObjectEnd();

            write.WritePropertyName("newDCP");
            write.WriteObjectStart();
            newParam.SerializeToJson(write);
            write.WriteObjectEnd();
            
            write.WritePropertyName("cmd");
            write.Write(CmdName);

            write.WriteObjectEnd();

            return write.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);
            loftId = jsonData["id"].ToString();
            JsonData oObj = jsonData["oldDCP"];
            // Fresh instances are created and then filled from the nested objects that ToJson
            // wrote under oldDCP and newDCP.
            oldParam = new LoftDecorateParam();
            newParam = new LoftDecorateParam();
            oldParam.DeseriallizeFromJson(oObj);
            newParam.DeseriallizeFromJson(jsonData["newDCP"]);
        }
    }
}
