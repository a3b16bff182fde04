namespace Dranonor
{
    // The "type" names of BundleLib.json entries (parsed ignoring case); Wall is 0, the wall material
    // that BundleLibrary.InitTexture tests for; Count ends the list (RmkApp uses it for its view point).
    public enum BundleType
    {
        Wall,
        Floor,
        WallPrefab,
        Door,
        Window,
        Placement,
        Shape,
        Building,
        Route,
        PipeLine,
        LeakWaterLine,
        Test3D,
        WayPoint,
        PosPoint,
        Custom,
        VideoProbe,
        DataPoint,
        /// <summary>
        /// Count comes after the last real type; the values follow declaration order, so inserting
        /// a type shifts every later value and Count.
        /// </summary>
        Count,
        // the wall material's other name (StraightManualWall tests wall textures for it)
        Material = Wall,
    }

    // What BundleLibrary reports to a bundle's callbacks.
    public enum BundleState
    {
        Progress,
        Complete,
        Error,
        Expires,
    }

    // BundleObj.contentType: how a bundle's file is read (BundleLibrary.AddBundleRequest).
    public static class BundleContentType
    {
        public const int Prefab = 0;
        /// <summary>
        /// This shares the value 0 with Prefab, so contentType alone cannot tell a plain prefab
        /// from a parameterized one.
        /// </summary>
        public const int ParameterizedPrefab = 0; // doors/windows: a .bundle prefab (DoorOrWindow instantiates bundleObj.prefab)
        public const int tex_2d = 2;
    }

    public static class ZZBundle
    {
        public static class ZZBundleType
        {
            public const int Texture = BundleContentType.tex_2d;
        }
    }
}
