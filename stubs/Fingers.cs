// Stand-in for the Fingers touch-gesture library (namespace DigitalRubyShared). Not Fingers: recognizers
// carry the state and movement the host gives them (SetState), and FingersScript keeps the registered ones.
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRubyShared
{
    public enum GestureRecognizerState { Possible, Began, Executing, Ended, Failed }
    public enum SwipeGestureRecognizerDirection { Any, Left, Right, Up, Down }

    public delegate void GestureRecognizerStateUpdatedDelegate(GestureRecognizer gesture);

    public class GestureRecognizer
    {
        /// <summary>
        /// State changes here only through SetState, and RequireGestureRecognizerToFail, the touch
        /// counts, Direction and DirectionThreshold are stored but never checked, whereas Fingers
        /// derives the state from tracked touches under those settings.
        /// </summary>
        public GestureRecognizerState State { get; private set; }
        public event GestureRecognizerStateUpdatedDelegate StateUpdated;
        public float FocusX { get; set; }
        public float FocusY { get; set; }
        public float DeltaX { get; set; }
        public float DeltaY { get; set; }
        public GestureRecognizer RequireGestureRecognizerToFail { get; set; }
        public int MinimumNumberOfTouchesToTrack { get; set; } = 1;
        public int MaximumNumberOfTouchesToTrack { get; set; } = 1;

        // The host's part: the touches moved the gesture into state.
        public void SetState(GestureRecognizerState state)
        {
            State = state;
            StateUpdated?.Invoke(this);
        }
    }

    public class TapGestureRecognizer : GestureRecognizer { public int NumberOfTapsRequired { get; set; } = 1; }
    public class PanGestureRecognizer : GestureRecognizer { }
    public class RotateGestureRecognizer : GestureRecognizer { }
    public class LongPressGestureRecognizer : GestureRecognizer { }
    public class ScaleGestureRecognizer : GestureRecognizer { public float ScaleMultiplier { get; set; } = 1; }
    public class SwipeGestureRecognizer : GestureRecognizer
    {
        public SwipeGestureRecognizerDirection Direction { get; set; }
        public float DirectionThreshold { get; set; }
    }

    public class FingersScript : MonoBehaviour
    {
        static FingersScript instance;
        public readonly List<GestureRecognizer> Gestures = new List<GestureRecognizer>();
        public static FingersScript Instance => instance != null ? instance : (instance = new GameObject("FingersScript").AddComponent<FingersScript>());
        public bool AddGesture(GestureRecognizer gesture)
        {
            if (gesture == null || Gestures.Contains(gesture)) return false;
            Gestures.Add(gesture);
            return true;
        }
        public bool RemoveGesture(GestureRecognizer gesture) => Gestures.Remove(gesture);
    }
}
