/*
 * Declares the event names as static strings, each equal to its own field name, so senders and
 * listeners match events by comparing the same text.
 */
namespace Dranonor
{
    public class EventType
    {
        // Represents the type of the events arisen in the virtual environment.

        public static string ClickObject = "ClickObject";

        /// <summary>
        /// These fields are static but neither readonly nor const, so any code can reassign one,
        /// and every later comparison against it changes too.
        /// </summary>
        public static string DbClickObject = "DbClickObject";

        public static string RightClickObject = "RightClickObject";

        public static string RightDbClickObject = "RightDbClickObject";

        public static string LeftClickObject = "LeftClickObject";

        public static string LeftDbClickObject = "LeftDbClickObject";

        public static string RightClick = "RightClick";

        public static string LeftClick = "LeftClick";

        public static string RightDbClick = "RightDbClick";

        public static string LeftDbClick = "LeftDbClick";

        public static string AddToSelection = "AddToSelection";

        public static string RemoveFromSelection = "RemoveFromSelection";

        public static string RemoveLastFromSelection = "RemoveLastFromSelection";

        public static string CreateObject = "CreateObject";
        public static string CreateObjectMoveTo = "CreateObjectMoveTo";
        public static string DestroyObject = "DestroyObject";

        public static string VideoProbeDetective = "VideoProbeDetective";

        public static string VideoProbeEmpty = "VideoProbeEmpty";

        public static string DeployObjects = "DeployObjects";

        /// <summary>
        /// Hovering over objects and hovering over placemarks have separate enter and leave names,
        /// so each kind needs its own pair of handlers.
        /// </summary>
        public static string OnMouseEnterObject = "OnMouseEnterObject";

        public static string OnMouseLeaveObject = "OnMouseLeaveObject";

        public static string OnMouseEnterPlacemark = "OnMouseEnterPlacemark";

        public static string OnMouseLeavePlacemark = "OnMouseLeavePlacemark";

        public static string FromOutsideToInside = "FromOutsideToInside";

        public static string FromInsideToOutside = "FromInsideToOutside";
        public static string ChangeFloorPlan = "ChangeFloorPlan";


    }
}
