/*
 * Holds the current editing settings in static fields that other code reads when building walls,
 * floors, routes and lofts. Reset clears the four bundle IDs to empty strings and leaves the
 * section type and the wall size values unchanged.
 */
using UnityEngine;
namespace Dranonor
{
    public class Brush
    {
        public static string WALL_PREFAB_BUNDLEID;
        public static string WALL_MAT_BUNDLEID;
        public static string FLOOR_MAT_BUNDLEID;
        public static string ROUTE_MAT_BUNDLEID;
        public static LoftSection.SectionType LOFT_SECTIONTYPE;

        public static float MANUALWALL_HEIGHT = Wall.DefaultHeight;
        public static float MANUALWALL_THICK = Wall.DefaultThick;
        public static float PREFABWALL_HEIGHTRATIO = 1f;
        public static float PREFABWALL_THICKRATIO = 1f;

        public static void Reset()
        {
            WALL_PREFAB_BUNDLEID = string.Empty;
            WALL_MAT_BUNDLEID = string.Empty;
            FLOOR_MAT_BUNDLEID = string.Empty;
            ROUTE_MAT_BUNDLEID = string.Empty;
        }
    }
}
