namespace Dranonor
{
    // How a placemark is shown: on the screen over its object, in the world, or on a plane.
    public enum PlacemarkType
    {
        Screen,
        World,
        Plane,
    }

    // How a world placemark turns toward the camera (Placemark.cs).
    public enum TrackType
    {
        /// <summary>
        /// Members take the values 0 to 4 in declared order, so reordering changes each member's
        /// integer value.
        /// </summary>
        ORIENTED_NOT,
        ORIENTED_ALL,
        AXIS,
        ORIENTED_X,
        POINT_PARALLEL,
    }
}
