// Stand-in for the FingerGestures plug-in's recognizers: components that read the first touch (or the left mouse
// button) each frame and raise OnGesture for taps, long presses and drags anywhere on the screen.
using System;
using UnityEngine;

public abstract class GestureRecognizer : MonoBehaviour
{
    private bool wasDown;

    protected Vector2 StartPosition { get; private set; }

    protected Vector2 LastPosition { get; private set; }

    protected float HeldTime { get; private set; }

    protected float Moved(Vector2 position)
    {
        return Vector2.Distance(StartPosition, position);
    }

    private void Update()
    {
        bool down;
        Vector2 position;
        // Only the first touch is read, or the left mouse button when there is no touch, anywhere
        // on screen; the plug-in's recognizers can also require several fingers, which this stub
        // never does.
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            position = touch.position;
            down = touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
        }
        else
        {
            position = Input.mousePosition;
            down = Input.GetMouseButton(0);
        }
        if (down && !wasDown)
        {
            StartPosition = position;
            LastPosition = position;
            HeldTime = 0f;
            Pressed(position);
        }
        else if (down)
        {
            HeldTime += Time.deltaTime;
            Held(position);
            LastPosition = position;
        }
        else if (wasDown)
        {
            Released(position);
        }
        wasDown = down;
    }

    protected virtual void Pressed(Vector2 position)
    {
    }

    protected abstract void Held(Vector2 position);

    protected abstract void Released(Vector2 position);
}

public abstract class GestureRecognizerTS<T> : GestureRecognizer where T : Gesture, new()
{
    public event Action<T> OnGesture;

    protected void Raise(T gesture)
    {
        if (OnGesture != null)
        {
            OnGesture(gesture);
        }
    }
}

/// <summary>
/// Each release within tolerance raises one TapGesture; taps in a row are not counted, as the
/// plug-in's RequiredTaps counts them.
/// </summary>
public class TapRecognizer : GestureRecognizerTS<TapGesture>
{
    public float MoveTolerance = 10f;
    public float MaxDuration = 0.5f;
    private bool failed;

    protected override void Pressed(Vector2 position)
    {
        failed = false;
    }

    protected override void Held(Vector2 position)
    {
        failed |= Moved(position) > MoveTolerance || HeldTime > MaxDuration;
    }

    protected override void Released(Vector2 position)
    {
        if (!failed && Moved(position) <= MoveTolerance)
        {
            Raise(new TapGesture { Position = position });
        }
    }
}

public class LongPressRecognizer : GestureRecognizerTS<LongPressGesture>
{
    public float MoveTolerance = 10f;
    public float Duration = 1f;
    private bool done;

    protected override void Pressed(Vector2 position)
    {
        done = false;
    }

    protected override void Held(Vector2 position)
    {
        done |= Moved(position) > MoveTolerance;
        if (!done && HeldTime >= Duration)
        {
            done = true;
            Raise(new LongPressGesture { Position = position });
        }
    }

    protected override void Released(Vector2 position)
    {
    }
}

// Raised when the move passes MoveTolerance (DeltaMove from the start), on each further move (DeltaMove since the
// last frame) and on release (DeltaMove zero).
public class DragRecognizer : GestureRecognizerTS<DragGesture>
{
    public float MoveTolerance = 5f;
    private bool dragging;

    protected override void Pressed(Vector2 position)
    {
        dragging = false;
    }

    protected override void Held(Vector2 position)
    {
        if (!dragging && Moved(position) > MoveTolerance)
        {
            dragging = true;
            Raise(new DragGesture { Position = position, DeltaMove = position - StartPosition });
        }
        else if (dragging && position != LastPosition)
        {
            Raise(new DragGesture { Position = position, DeltaMove = position - LastPosition });
        }
    }

    protected override void Released(Vector2 position)
    {
        if (dragging)
        {
            dragging = false;
            Raise(new DragGesture { Position = position, DeltaMove = Vector2.zero });
        }
    }
}
