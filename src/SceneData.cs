namespace Dranonor
{
    /// <summary>
    /// 场景数据
    /// </summary>
    public class SceneData
    {
        //json数据
        public static string jsonString;
        //场景用户id
        public static string sceneUserId;
        //场景id
        public static string sceneId;
        //会话
        public static string userSession;
        //移动端显示提示
        public static bool  showMobileGuide;
        //是否返回欢迎界面
        public static bool isBacktoWelcome;
    }
}
