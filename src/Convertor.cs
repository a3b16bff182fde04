/*
 * Turns a UDCB scene JSON string into the legacy scene JSON. A CWorld built from the parsed text
 * fills a dictionary with its convert data. That dictionary is placed under the world's ID in a
 * scene dictionary with version, base index and source fields, which is then serialized.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    // RoomMaker (UDCB) scene JSON to the editor's legacy scene JSON, which SceneLoader.DelayLoadJson reads.
    public static class Convertor
    {
        public static string Convert(string udcbJson)
        {
            CWorld world = new CWorld(null, JsonMapper.ToObject(udcbJson));
            Dictionary<string, IEnumerable> worldData = new Dictionary<string, IEnumerable>();
            world.GetConvertData(ref worldData);

            Dictionary<string, object> scene = new Dictionary<string, object>();
            scene.Add("version", "0.3.3"); // SceneLoader.CurVersion
            scene.Add("baseObjIdx", ObjectManager.Instance.GenBaseIdx);
            scene.Add("fileSource", "rmk");
            scene.Add("objects", new Dictionary<string, object> { { world.ID, worldData } });
            return Util.ToJson(scene);
        }
    }
}
