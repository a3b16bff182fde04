// Stand-in for the FingerGestures plug-in's gesture events (Gesture, TapGesture, LongPressGesture, DragGesture).
using UnityEngine;

public class Gesture
{
    public Vector2 Position { get; internal set; }
}

public class TapGesture : Gesture
{
}

public class LongPressGesture : Gesture
{
}

public class DragGesture : Gesture
{
    public Vector2 DeltaMove { get; internal set; }
}
