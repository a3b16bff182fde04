/*
 * Loads the default textures, prefabs and sprites from Resources and builds the default materials,
 * storing each one in a static field for other code to share. Nothing is set until
 * initialiseResources runs, so it must be called before any field is read. Resources.Load returns
 * null for a missing path, so a missing asset leaves its field null, and the failure only appears
 * when that field is first used.
 */
using UnityEngine;
namespace Dranonor
{
    public class DefaultResources
    {
        public static Material SeletedMatieral;
        public static Texture2D WallLoadingTexture;

        public static Material WallLoadingMaterial;
        public static Texture2D WallLightTexture;
        public static Texture2D WallDefaultTexture;
        public static Texture2D WallEdgeTexture;
        public static Material WallBodyMaterial;
        public static Material WallEdgeMaterial;

        public static GameObject DoorOrWinDoubleIconPrefab;
        public static GameObject DoorOrWinSingleIconPrefab;
        public static GameObject WallCornerPrefab;
        public static Material FloorMaterial;
        public static Material FloorTransMaterial;
        public static Texture2D FloorTexture;
        public static Texture2D RoofTexture;
        public static Texture2D CeilingTexture;
        public static GameObject ArrowPrefab;
        public static GameObject AnchorPrefab;
        public static GameObject AxisPrefab;
        public static Texture2D RouteDefaultTex;
        public static Material RouteDefaultMat;
        public static Material PipeLineDefaultMat;
        public static GameObject Text3DPrefab;
        public static Material Text3DSelectedMat;
        public static GameObject WallTextPrefab;
        public static Texture2D LeakWaterLineTex;
        public static Sprite[] MonitorIconSprites;
        public static void initialiseResources()
        {
            // Color.green is fully opaque, so this material looks solid even though it uses a
            // transparent shader.
            SeletedMatieral = new Material(Shader.Find("Transparent/Diffuse"));
            SeletedMatieral.color = Color.green;
            WallLoadingTexture = Resources.Load<Texture2D>("Textures/Wall_Loading");
            WallLoadingMaterial = new Material(Shader.Find("Diffuse"));
            WallLightTexture = Resources.Load<Texture2D>("Textures/Lighting");
            WallDefaultTexture = Resources.Load<Texture2D>("Textures/RoomWall");
            WallEdgeTexture = Resources.Load<Texture2D>("Textures/WallEdge");
            // The wall body shader is loaded from Resources rather than found by name. The
            // material below sets _MainTex, _LightMap and _Color on it, so these values only take
            // effect if the shader declares those properties.
            Shader shader = Resources.Load("Shaders/NoLighting", typeof(Shader)) as Shader;
            // The body and edge materials share one mid grey tint so that both parts of a wall
            // match.
            Color wallColor = new Color(0.6f, 0.6f, 0.6f);
            WallBodyMaterial = new Material(shader);
            WallBodyMaterial.SetTexture("_MainTex", WallDefaultTexture);
            WallBodyMaterial.SetTexture("_LightMap", WallLightTexture);
            WallBodyMaterial.SetColor("_Color", wallColor);
            WallEdgeMaterial = new Material(Shader.Find("Diffuse"));
            WallEdgeMaterial.mainTexture = WallEdgeTexture;
            WallEdgeMaterial.SetColor("_Color", wallColor);

            DoorOrWinDoubleIconPrefab = Resources.Load<GameObject>("Prefabs/DoorIconDouble");
            DoorOrWinSingleIconPrefab = Resources.Load<GameObject>("Prefabs/DoorIconSingle");
            WallCornerPrefab = Resources.Load<GameObject>("Prefabs/WallCorner");

            ArrowPrefab = Resources.Load<GameObject>("Prefabs/Arrow");
            AnchorPrefab = Resources.Load<GameObject>("Prefabs/Anchor");

            RouteDefaultTex = Resources.Load<Texture2D>("Textures/RouteArrow/Arrow");
            // Only the material is created here; the route texture stays in RouteDefaultTex and is
            // not assigned to it.
            RouteDefaultMat = new Material(Shader.Find("Transparent/Diffuse"));

            PipeLineDefaultMat = new Material(Shader.Find("Diffuse"));

            // The floor, roof and ceiling textures are loaded separately and are not assigned to
            // either floor material here.
            FloorMaterial = new Material(Shader.Find("Diffuse"));
            FloorTransMaterial = new Material(Shader.Find("Transparent/Diffuse"));
            FloorTexture = Resources.Load<Texture2D>("Textures/FloorDefault");
            RoofTexture = Resources.Load<Texture2D>("Textures/RoofDefault");
            CeilingTexture = Resources.Load<Texture2D>("Textures/CeilingDefault");


            Text3DPrefab = Resources.Load<GameObject>("Prefabs/Text3DPrefab");
            Text3DSelectedMat = new Material(Shader.Find("Transparent/Diffuse"));
            // An alpha of 0.3 with the transparent shader draws the selected text highlight mostly
            // see-through.
            Text3DSelectedMat.SetColor("_Color", new Color(0.25f, 1.0f, 0.5f, 0.3f));

            WallTextPrefab = Resources.Load<GameObject>("Prefabs/WallText");



            LeakWaterLineTex = Resources.Load<Texture2D>("Textures/Water_diffsue_01");

            // LoadAll collects every sprite under that path, including each sub-sprite of a sliced
            // sheet, into one array.
            MonitorIconSprites = Resources.LoadAll<Sprite>("UGUI/Monitor/icon");
        }
    }
}
