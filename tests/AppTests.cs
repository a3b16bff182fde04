using Xunit;

namespace Dranonor.Tests
{
    // J1-J6: the page and the apps, from the player's start.
    public class AppTests
    {
        const string Param = "page SetSceneParam {\"id\":\"S1\",\"name\":\"demo\",\"userid\":\"user01\",\"stype\":\"mmd\",\"hostIP\":\"127.0.0.1\",\"language\":\"cn\"}";

        [Fact]
        public void EditSceneWithASceneBootsTheEditorIntoSelectState()
        {
            using (var s = Play.Start())
            {
                s.Do(Param, "page EditScene {\"version\":\"0.3.3\",\"baseObjIdx\":\"10\",\"simplify\":\"true\",\"bIdList\":[],\"objects\":{\"W1\":{\"name\":\"World\",\"plan\":{\"P1\":{\"name\":\"FloorPlan\"}}}}}", "wait 5");
                Assert.Equal("EditScene", UnityEngine.Application.loadedLevelName);
                Assert.True(BaseApp.Instance.IsInited);
                Assert.True(StateManager.Instance.CompareCurState("SelectState"));
                Assert.NotNull(World.current);
            }
        }
    }
}
