/*
 * Collects the fixed key names used when building and reading exported scene data, and the keys of
 * the version block that tags an export. ExportDataKeys holds only static members and is used by
 * name, as in ExportDataKeys.NAME. Util.SetExendValue files extra values under EXTEND, and
 * AddVersionInfo files the version block under VERSIONINFO using the three keys in Version.Export.
 */
namespace Dranonor.Export
{
    public struct ExportDataKeys
    {
        /// <summary>
        /// These first five are static fields, not const, so they are read at run time and cannot
        /// serve as switch case labels, unlike the const keys below.
        /// </summary>
        public static string ID = "_ID_";
        public static string NAME = "_NAME_";
        public static string SHAPETYPE = "_PRODUCT_";
        public static string SHAPECLASS = "CLSID";
        public static string BELONGTO = "_PARENT_";
        public const string ISCLOSESHOWINLINE = "close";

        public const string SECTION_NAME = "name";
        public const string SECTIONMARK = "section";
        public const string PARENTNAME = "parentName";
        public const string PICKENABLE = "pickEnabled";

        public const string NONAME = "未命名";
        public const string PLSCALE = "scaleList";
        public const string ANGLE = "_ANGLE_";
        /// <summary>
        /// Key of a nested dictionary: Util.SetExendValue keeps an object's extra values together
        /// inside one entry under this key instead of at the top level.
        /// </summary>
        public const string EXTEND = "_EXTEND_";
        /// <summary>
        /// 墙顶端面点坐标;
        /// </summary>
        public const string POINTLIST = "pointList";
        /// <summary>
        /// 标识拉伸是否为人为拉伸;
        /// </summary>
        public const string MANULA = "_MANUAL_";
        /// <summary>
        /// 标识初始位移的delta坐标;
        /// </summary>
        public const string OFFSET = "_OFFSET_";
        /// <summary>
        /// 覆盖层默认的显示隐藏;
        /// </summary>
        public const string DEFAULTSHOW = "defaultShow";
        /// <summary>
        /// 自动命名的分隔符
        /// </summary>
        public const string AUTONAMESEPARATOR = "-";
        /// <summary>
        /// 自动命名的数字前缀，如"00",那么自动命名1,2,3,...,9,10,11,12,...,99,100中前9项会加上前缀00。
        /// </summary>
        public const string AUTONAMENUMPREFIX = "0";

        /// <summary>
        /// Being const, this flag is fixed at compile time. Setting.ADDZEROTOAUTONAMEFROMGROUP, by
        /// contrast, is a static field that can change while running.
        /// </summary>
        public const bool ADDAUTONAMENUMPREFIX = true;

        /// <summary>
        /// 标识色块的点列表;
        /// </summary>
        public const string COLORPOLYGONPOINTLIST = "COLORPOLYGONPOINTLIST";
        /// <summary>
        /// 智能色块的子对象列表;
        /// </summary>
        public const string COLORPOLYGONCHILDREN = "COLORPOLYGONCHILDREN";

        /// <summary>
        /// 智能色块中标识色块上所生成彩色字的坐标
        /// </summary>
        public const string COLORPOLYGONTEXTPOS = "COLORPOLYGONTEXTPOS";

        /// <summary>
        /// 用于标识色块的颜色，除此之外，还有Diffuse,_Color字段来标识色块的颜色
        /// </summary>
        public const string POLYGONCOLOR = "POLYGONCOLOR";

        /// <summary>
        /// 用于屋顶，房间 ;
        /// </summary>
        public const string CUSTOMROOMPOINTLIST = "_ROOMPOINTLIST_";
        /// <summary>
        /// Project中的字段 需转
        /// </summary>
        public const string CUSTOMROOMCEILINGPOINTLIST = "_ROOMCEILINGPOINTLIST_";
        /// <summary>
        /// Key text is matched exactly, and its style varies: underscore-wrapped, upper case and
        /// camelCase names sit side by side. A key's text therefore cannot be worked out from its
        /// constant's name.
        /// </summary>
        public const string CUSTOMROOMROOFPOINTLIST = "roofPointList";

        /// <summary>
        /// 用于地板;
        /// </summary>
        public const string CUSTOMFLOORPOINTLIST = "_FLOORPOINTLIST_";
        /// <summary>
        /// 房间 房顶投影中心点;
        /// </summary>
        public const string ROOMCENTERPOINT = "_CUSTOMROOMCENTER_";
        public const string FLOORCENTERPOINT = "FLOORCENTERPOINT";
        /// <summary>
        /// 房间中房顶相对于地面中心的偏移;
        /// </summary>
        public const string ROOMCEILINGCENTEROFFSETROOMCENTER = "_ROOMCEILINGCENTEROFFSETROOMCENTER_";
        /// <summary>
        /// 嵌入平台;
        /// </summary>
        public const string EMBEDTHICKNESS = "_EMBEDTHICKNESS_";
        /// <summary>
        /// 贴花 Decal;
        /// </summary>
        public const string PLANEPIC = "PLANEPIC";
        public const string PLANESIZE = "PLANESIZE";
        public const string DECALTYPE = "DECALTYPE";
        public const string ORIENTATAION = "ORIENTATAION";
        public const string DECALPICPATH = "DECALPICPATH";
        // 灯光 Light
        public const string FLOORLIGHTIMG = "FLOORLIGHTIMG";
        public const string CEILINGLIGHTIMG = "CEILINGLIGHTIMG";
        public const string LIGHTPIC = "LIGHTPIC";

        // 自定义房间
        /// <summary>
        /// 自定义房间的地面贴图
        /// </summary>
        public const string CUSTOMROOMFLOORIMAGE = "CUSTOMROOMFLOORIMAGE";
        public const string CUSTOMROOMCEILINGIMAGE = "CUSTOMROOMCEILINGIMAGE";

        public const string CUSTOMROOMROOFIMAGE = "roofImage";
        /// <summary>
        /// MSG新接口中 div_ball 中地面图片;
        /// </summary>
        public const string CUSTOMFLOORIMAGE = "CUSTOMFLOORIMAGE";
        /// <summary>
        /// 用户自绘的房间图片尺寸;
        /// </summary>
        public const string CUSTOMROOMFLOORIMAGESIZE = "CUSTOMROOMFLOORIMAGESIZE";
        public const string CUSTOMROOMCEILINGIMAGESIZE = "CUSTOMROOMCEILINGIMAGESIZE";
        public const string CUSTOMFLOORIMAGESIZE = "CUSTOMFLOORIMAGESIZE";
        /// <summary>
        /// The stored key is "diffuse", so exported data holds no entry literally named COLOR.
        /// </summary>
        public const string COLOR = "diffuse";
        public const string MAT_IMAGE = "image";
        /// <summary>
        /// 材质信息
        /// </summary>
        public const string MAT_SCENE_BLEND = "sceneBlend";
        public const string MATERIAL = "MATERIAL_JSON";

        /// <summary>
        /// 版本信息导出
        /// </summary>
        public const string VERSIONINFO = "VERSIONINFO";

        /// <summary>
        /// 定位房间。Excel导出专用
        /// </summary>
        public const string LOACTION_ROOM = "locationRoom";

    }
    /// <summary>
    /// Reached as Version.Export.JSONDATA. Inside Dranonor.Export this class is found before
    /// System.Version, because types of the enclosing namespace are looked up before using
    /// directives.
    /// </summary>
    public class Version
    {
        /// <summary>
        /// Export here is a nested struct of constants, separate from the Dranonor.Export namespace
        /// it sits in.
        /// </summary>
        public struct Export
        {
            public const string JSONDATA = "版本";
            public const string DATATYEP = "数据来源";
            public const string DATAVERSION = "来源版本";
        }
    }
}
