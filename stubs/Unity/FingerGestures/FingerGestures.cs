// Stand-in for FingerGestures: the gesture and finger event objects the game's handlers receive; no touch screen here, so they keep the state they are given and only the game and tests raise them.
using System.Collections.Generic;
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
    public enum SwipeDirection { Right, Left, Up, Down }

    public delegate bool GlobalTouchFilterDelegate(int fingerIndex, Vector2 position);

    /// <summary>Asked before a touch is handled; false drops the touch.</summary>
    public static GlobalTouchFilterDelegate GlobalTouchFilter { get; set; }

    public class Finger
    {
        public int Index { get; set; }
        public Vector2 Position { get; set; }
        public Vector2 StartPosition { get; set; }
    }

    public interface IFingerList
    {
        Finger this[int index] { get; }
        int Count { get; }
    }

    public class FingerList : List<Finger>, IFingerList { }
}

public enum ContinuousGesturePhase { None, Started, Updated, Ended }

public abstract class Gesture
{
    public Vector2 Position { get; set; }
    public Vector2 StartPosition { get; set; }
    public GameObject Selection { get; set; }
    public GameObject StartSelection { get; set; }
    public FingerGestures.IFingerList Fingers { get; set; } = new FingerGestures.FingerList();
}

public abstract class DiscreteGesture : Gesture { }

public abstract class ContinuousGesture : Gesture
{
    public ContinuousGesturePhase Phase { get; set; }
}

public class TapGesture : DiscreteGesture { }

public class LongPressGesture : DiscreteGesture { }

public class SwipeGesture : DiscreteGesture
{
    public FingerGestures.SwipeDirection Direction { get; set; }
}

public class DragGesture : ContinuousGesture
{
    public Vector2 DeltaMove { get; set; }
}

public abstract class FingerEvent
{
    public Vector2 Position { get; set; }
}

public class FingerDownEvent : FingerEvent { }

public class FingerUpEvent : FingerEvent { }
