/*
 * Holds export configuration as public static fields: behaviour flags, config key names, default
 * wall pictures and sizes, and JSON text for the default config, wall scheme and export scheme
 * files. The fields are mutable, so any code can change a setting before an export reads it.
 */
namespace Dranonor.Export
{
    public class Setting
    {
        /// <summary>
        /// 检查shapedata中重复的使用，false，则会有error被抛Ignore_Repeet
        /// </summary>
        public static bool IGNORE_REPEET_IN_SHAPEDATA = true;
        /// <summary>
        /// 检查shapedata中丢失的使用，false，则会有error被抛IgnoreMissInnerType。
        /// </summary>
        public static bool IGNORE_MISSINNERTYPE_IN_SHAPEDATA = true;
        /// <summary>
        /// 通过名字匹配制定好的导出方案key键值。
        /// </summary>
        public static string DECALPICPATH_KEY = "decalPicPath";
        public static string DEFAULTWALLPICSCHEME_KEY = "defaultWallPicScheme";
        /// <summary>
        /// Same text as DEFAULTSCHEMENAME, so the default config file gives one scheme name for
        /// both entries.
        /// </summary>
        public static string DEFAULTWALLPICSCHEMENAME = "默认方案";

        /// <summary>
        /// 自动命名的时候，是否在group为第一组的时候，加上数字前缀
        /// </summary>
        public static bool ADDZEROTOAUTONAMEFROMGROUP = true;
        ///<summary>
        ///导出到同一页检查，一个room中的所有entrance是否都有position在该page，以此判断其他关联的是否要导出
        ///</summary>
        public static bool ROOMNOTONLYINONEPAGE = true;
        ///<summary>
        ///是否从1开始。
        ///</summary>
        public static bool AUTONAMESTARTFROMONE = true;
  
        /// <summary>
        /// section的分割标记
        /// </summary>
        public static char SEPARATOR = '\\';
        //-------------------配置文件中字段名称--------------------------------------------------------
        /// <summary>
        /// 导出方案的名称
        /// </summary>
        public static string DEFAULTSCHEME_KEY = "defaultScheme";
        /// <summary>
        /// 导出方案的名称
        /// </summary>
        public static string DEFAULTSCHEMENAME = "默认方案";
        //================默认文件格式============================
        public static string DEFAULTWALLSIDEPIC = "WallEdge";
        public static string DEFAULTWALLSHADOWEPIC = "默认墙阴影图片.tga";
        public static string DEFAULTWALLTOPPIC = "默认墙顶图片.bmp";
        public static string DEFAULTWALLRIGHTSIDEPIC = "默认左墙面图片.bmp";
        public static string DEFAULTWALLLEFTSIDEPIC = "默认右墙面图片.bmp";
        /// <summary>
        /// Wall height and thickness are floats here, while the wall scheme text below stores the
        /// height as the string 3000.
        /// </summary>
        public static float DEFAULTWALLHEIGHT = 3.0f;
        public static float DEFAULTWALLTHICKNESS = 0.1f;
        //默认设置文件内容
        public static string DEFAULTCONFIGFILECONTENT = "{" + "\""
    + DEFAULTSCHEME_KEY + "\":\"" + DEFAULTSCHEMENAME + "\""
    + ",\""
    + DEFAULTWALLPICSCHEME_KEY + "\":\"" + DEFAULTWALLPICSCHEMENAME + "\"" + "}";
        /// <summary>
        /// Static initializers run in text order, so this and the config text above must stay below
        /// the fields they read. The config text yields
        /// {"defaultScheme":"默认方案","defaultWallPicScheme":"默认方案"}. Moved higher, a field would
        /// still be null and would concatenate as empty text.
        /// </summary>
        public static string DEFAULTWALLSCHEMEFILECONTENT = "{" + "\""
+ "墙体图片\":\"" + "默认墙体图片.bmp" + "\""
+ ",\""
+ "墙阴影图片\":\"" + DEFAULTWALLSHADOWEPIC + "\""
+ ",\""
+ "墙顶图片\":\"" + DEFAULTWALLTOPPIC + "\""
+ ",\""
+ "左边墙面图片\":\"" + DEFAULTWALLRIGHTSIDEPIC + "\"" + ",\""
+ "右边墙面图片\":\"" + DEFAULTWALLLEFTSIDEPIC + "\"" + ",\""
+ "墙高\":\"" + "3000" + "\"" + "}";
        /// <summary>
        /// Every key maps to itself: "编号":"编号" and so on through "_内部类型_".
        /// </summary>
        public static string DEFAULTEXPORTSCHEMEFILECONTENT = "{" + "\""
+ "编号\":\"" + "编号" + "\""
+ ",\""
   + "所属\":\"" + "所属" + "\""
+ ",\""
   + "产品库\":\"" + "产品库" + "\""
+ ",\""
    + "_内部类型_\":\"" + "_内部类型_" + "\"}";
        /// <summary>
        /// 如果设置成false，那么就不会导出房间地板图片等信息，将彻底舍弃
        /// </summary>
        public static bool EXPORTCUSTOMROOMANDFLOOR = false;
        public static bool COMPATOLDFORMAT = false;
        public static bool CHECK = false;
        public static bool JUDGEBYGROUPSCOPE = false;

        /// <summary>
        /// 传入导出方案的时候，默认导出方案的名字
        /// </summary>
        public static string DEFAULTEXPORTSCHEME;
    }
}
