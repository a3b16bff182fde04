using System.Linq;
using Dranonor.Player;
using LitJson;
using UnityEngine;
using Xunit;

namespace Dranonor.Tests
{
    public class CommandPanelTests
    {
        const string Param = "page SetSceneParam {\"id\":\"S1\",\"name\":\"demo\",\"userid\":\"user01\",\"stype\":\"mmd\",\"hostIP\":\"127.0.0.1\",\"language\":\"cn\"}";
        const string Scene = "page EditScene {\"version\":\"0.3.3\",\"baseObjIdx\":\"10\",\"simplify\":\"true\",\"bIdList\":[],\"objects\":{\"W1\":{\"name\":\"World\",\"plan\":{\"P1\":{\"name\":\"FloorPlan\"}}}}}";
        const string WhiteWall = "81FDB96B43D441C5B3C650BFA2B76CD4";

        static Session Editor(params string[] lines)
        {
            Session s = Play.Start();
            s.Do(Param, Scene, "wait 3");
            s.Do(lines);
            return s;
        }

        static string Cmd(string json) => "cmd " + json.Replace('\'', '"');
        static string Walls => Cmd("[" + string.Join(",", new[] { "c1,c2,0 0 0,6 0 0,w1", "c2,c3,6 0 0,6 0 6,w2", "c3,c4,6 0 6,0 0 6,w3", "c4,c1,0 0 6,0 0 0,w4" }.Select(w => w.Split(',')).Select(w =>
            "{'cmd':'CreateWall','sID':'" + w[0] + "','eID':'" + w[1] + "','sPos':'" + w[2] + "','ePos':'" + w[3] + "','pID':'P1','id':'" + w[4] + "','fit':true,'dcP':{'tp':'StraightManualWall','lbID':'" + WhiteWall + "','rbID':'" + WhiteWall + "'}}")) + "]");

        [Fact]
        public void J20RoomsRoundTrip()
        {
            using (Session s = Editor(Walls, "wait 1",
                Cmd("{'cmd':'CreateRoom','id':'r1','pID':'P1','texID':'D4A21F3E0B5C4D8E9F1A2B3C4D5E6F01','tileW':'1','tileH':'1','name':'Hall','data':{'build':'1','pts':['0,0,0','3,0,0','3,0,3','0,0,3'],'corners':[]}}"), "wait 1"))
            {
                CommandManager.Instance.Execute(new CmdGenerateAllRooms(FloorPlan.current));
                s.Do("frames 2");
                CmdGenerateAllRooms generate = new CmdGenerateAllRooms(FloorPlan.current);
                CommandManager.Instance.Execute(generate);
                string json = generate.ToJson();
                System.Console.WriteLine(json);
                CommandManager.Instance.Undo();
                s.Do("frames 2", "cmd " + json, "frames 3");
                foreach (string l in s.Output) System.Console.WriteLine(l);
                Assert.Null(ObjectManager.Instance.FindObject<Room>("r1"));
            }
        }
    }
}
