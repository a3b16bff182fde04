/*
 * Startup scene logic. If static SceneData already holds a scene string, it is split into JSON,
 * user ID, scene ID and an optional session, stored in SceneData and UserInfo, and MobileScene is
 * loaded. Otherwise OnGUI shows a test menu whose button loads a bundled test scene into
 * MobileScene.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
public class Welcome : MonoBehaviour {
    bool licenseKey = false;

    void Awake()
    {
        
    }

    //Start is called just before any of the Update methods is called the first time
    void Start ()
    {
        if (string.IsNullOrEmpty(SceneData.jsonString))
            return;
        LoadScene(SceneData.jsonString);
	}

    #region Test Mobile Menu


	[System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern void exitMOMODA();

    bool menu = true;
    string userCodeString = "123456";
    string inputLicenseCodeString = string.Empty;

    void OnGUI()
    {

        // The menu flag is cleared when either path starts loading, which stops all further GUI
        // work here.
        if (!menu)
            return;

        TestMobileMenu();

        // This is also checked on each GUI pass, in case SceneData is filled after Start.
        if (string.IsNullOrEmpty(SceneData.jsonString))
            return;
        LoadScene(SceneData.jsonString);
    }

    void TestMobileMenu()
    {
        float width = 200.0f;
        float height = 100.0f;
        // Centres a 400-wide button: x is half the screen width minus 200.
        float x = Screen.width * 0.5f - width;
        float y = Screen.height * 0.5f - height * 0.5f;

        GUI.Label(new Rect(x, y - 32.0f, width * 2.0f, 32.0f), "Mobile");
        if (GUI.Button(new Rect(x, y, width * 2.0f, height * 0.5f), "预览"))
        {
            menu = false;
            SceneData.jsonString = Resources.Load<TextAsset>("Scenes/TestSceneMobilemobule").text;

            Application.LoadLevel("MobileScene");
        }

        y += height * 0.5f;
    }

    void LoadScene(string sceneString)
    {
        menu = false;
        // The string is expected as json@userId#sceneId with an optional $session suffix, and each
        // split uses the last occurrence of its marker. For example, "{...}@u7#s3$abc" gives user
        // "u7", scene "s3" and session "abc". Without '$', the scene ID runs to the end of the
        // string.
        int sceneSplit = sceneString.LastIndexOf('@');
        int sceneIDSplit = sceneString.LastIndexOf('#');
        int userIDSplit = sceneString.LastIndexOf('$');

        string userSession = string.Empty;
        string sceneId = string.Empty;

        string json = sceneString.Substring(0, sceneSplit);
        string userId = sceneString.Substring(sceneSplit + 1, sceneIDSplit - sceneSplit - 1);
        SceneData.jsonString = json;
        SceneData.sceneUserId = userId;
        UserInfo.userID = userId;
        // A '$' that is absent (-1) or at index 0 is treated as no session.
        if (userIDSplit > 0)
        {
            sceneId = sceneString.Substring(sceneIDSplit + 1, userIDSplit - sceneIDSplit - 1);
            userSession = sceneString.Substring(userIDSplit + 1);
        }
        else
        {
            sceneId = sceneString.Substring(sceneIDSplit + 1);
        }
        SceneData.sceneId = sceneId;
        UserInfo.sceneID = sceneId;

        SceneData.userSession = userSession;
        Application.LoadLevel("MobileScene");
    }


    void OnDestroy()
    {
        // Unloads assets that are no longer referenced when this object is destroyed.
        Resources.UnloadUnusedAssets();
    }
    #endregion



}
}
