/*
 * Moves a camera look-at target and zooms a Cinemachine virtual camera from touch input. In Start,
 * gesture recognizers from DigitalRubyShared are registered with the shared FingersScript. A
 * one-finger pan shifts lookAtTarget, and a pinch changes the virtual camera's orthographic size.
 * Separately, as an EventSystems drag handler, OnDrag moves lookAtTarget by the pointer's movement
 * in world space. Tap and double-tap are registered so that the single tap waits for the double
 * tap to fail.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Cinemachine;

public class TapToPlace : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    private DigitalRubyShared.TapGestureRecognizer tapGesture;
    private DigitalRubyShared.TapGestureRecognizer doubleTapGesture;
    private DigitalRubyShared.SwipeGestureRecognizer swipeGesture;
    private DigitalRubyShared.PanGestureRecognizer panGesture;
    private DigitalRubyShared.ScaleGestureRecognizer scaleGesture;
    private DigitalRubyShared.RotateGestureRecognizer rotateGesture;
    private DigitalRubyShared.LongPressGestureRecognizer longPressGesture;


    private float startCameraSize;

    public GameObject tapTarget;
    public GameObject lookAtTarget;
    public CinemachineVirtualCamera ccamera;
    


    void    Start ()
    {
        // The double tap is created first because CreateTapGesture reads doubleTapGesture to make
        // the single tap wait on it. In the other order that reference would still be null.
        CreateDoubleTapGesture();
        CreateTapGesture();
        CreatePanGesture();
        CreateScaleGesture();
    }

    private void OnDestroy()
    {
        // Recognizers live on the shared FingersScript instance, so these are unregistered when
        // this object is destroyed.
        DigitalRubyShared.FingersScript.Instance.RemoveGesture(tapGesture);
        DigitalRubyShared.FingersScript.Instance.RemoveGesture(scaleGesture);
    }

    void    Update ()
    {
    }

    #region Create Gestures

    void    CreateTapGesture()
    {
        tapGesture = new DigitalRubyShared.TapGestureRecognizer();
        tapGesture.StateUpdated += TapGestureCallback;
        // A single tap completes only after the double-tap recognizer fails, so a double tap does
        // not also count as a single tap.
        tapGesture.RequireGestureRecognizerToFail = doubleTapGesture;
        DigitalRubyShared.FingersScript.Instance.AddGesture(tapGesture);
    }

    void    TapGestureCallback(DigitalRubyShared.GestureRecognizer gesture)
    {
        if (gesture.State == DigitalRubyShared.GestureRecognizerState.Ended)
        {

        }
    }

    void    DoubleTapGestureCallback(DigitalRubyShared.GestureRecognizer gesture)
    {
        if (gesture.State == DigitalRubyShared.GestureRecognizerState.Ended)
        {
            
        }
    }

    void    CreateDoubleTapGesture()
    {
        doubleTapGesture = new DigitalRubyShared.TapGestureRecognizer();
        // Two taps are required, which is what distinguishes this recognizer from tapGesture.
        doubleTapGesture.NumberOfTapsRequired = 2;
        doubleTapGesture.StateUpdated += DoubleTapGestureCallback;
        DigitalRubyShared.FingersScript.Instance.AddGesture(doubleTapGesture);
    }

    void    PanGestureCallback(DigitalRubyShared.GestureRecognizer gesture)
    {
        if (gesture.State == DigitalRubyShared.GestureRecognizerState.Executing)
        {
            BeginDrag(gesture.FocusX, gesture.FocusY);
            // Deltas are negated and divided by 25. For example, a 50-pixel move right shifts the
            // target 2 units left, opposite the finger.
            Vector3 delta = new Vector3(-panGesture.DeltaX, -panGesture.DeltaY, 0.0f) / 25.0f;
            lookAtTarget.transform.position += delta;
        }
    }

    void    CreatePanGesture()
    {
        panGesture = new DigitalRubyShared.PanGestureRecognizer();
        panGesture.MinimumNumberOfTouchesToTrack = 1;
        panGesture.MaximumNumberOfTouchesToTrack = 1;
        panGesture.StateUpdated += PanGestureCallback;
        DigitalRubyShared.FingersScript.Instance.AddGesture(panGesture);
    }

    void    ScaleGestureCallback(DigitalRubyShared.GestureRecognizer gesture)
    {
        if (gesture.State == DigitalRubyShared.GestureRecognizerState.Executing)
        {
            Debug.Log("Scaled: {0}, Focus: {1}, {2}" + scaleGesture.ScaleMultiplier);
            // Lerp with 0.5 averages the pinch factor with 1, halving its effect. A multiplier of
            // 1.2 gives a divisor of 1.1, so size 10 becomes about 9.09. The result is always kept
            // between 5 and 30.
            ccamera.m_Lens.OrthographicSize = Mathf.Clamp(ccamera.m_Lens.OrthographicSize / Mathf.Lerp(scaleGesture.ScaleMultiplier, 1.0f, 0.5f), 5.0f, 30.0f);
        }
    }

    void    CreateScaleGesture()
    {
        scaleGesture = new DigitalRubyShared.ScaleGestureRecognizer();
        panGesture.MinimumNumberOfTouchesToTrack = 1;
        panGesture.MaximumNumberOfTouchesToTrack = 2;
        scaleGesture.StateUpdated += ScaleGestureCallback;
        DigitalRubyShared.FingersScript.Instance.AddGesture(scaleGesture);
    }

    void    SwipeGestureCallback(DigitalRubyShared.GestureRecognizer gesture)
    {
        if (gesture.State == DigitalRubyShared.GestureRecognizerState.Ended)
        {
        }
    }

    void    CreateSwipeGesture()
    {
        swipeGesture = new DigitalRubyShared.SwipeGestureRecognizer();
        // Accepts swipes in any direction and reports them through SwipeGestureCallback.
        swipeGesture.Direction = DigitalRubyShared.SwipeGestureRecognizerDirection.Any;
        swipeGesture.StateUpdated += SwipeGestureCallback;
        swipeGesture.DirectionThreshold = 1.0f;
        DigitalRubyShared.FingersScript.Instance.AddGesture(swipeGesture);
    }

    void    LongPressGestureCallback(DigitalRubyShared.GestureRecognizer gesture)
    {
        // Separates the held phase (Began or Executing) from the release (Ended).
        if (gesture.State == DigitalRubyShared.GestureRecognizerState.Began || gesture.State == DigitalRubyShared.GestureRecognizerState.Executing)
        {
        }
        else if (gesture.State == DigitalRubyShared.GestureRecognizerState.Ended)
        {
        }
    }

    void    CreateLongPressGesture()
    {
        longPressGesture = new DigitalRubyShared.LongPressGestureRecognizer();
        // Tracks a single finger only.
        longPressGesture.MaximumNumberOfTouchesToTrack = 1;
        longPressGesture.StateUpdated += LongPressGestureCallback;
        DigitalRubyShared.FingersScript.Instance.AddGesture(longPressGesture);
    }

    #endregion

    void    BeginDrag(float screenX, float screenY)
    {
    }
    
    void    DragTo(float screenX, float screenY)
    {
    }
    
    void    EndDrag(float velocityXScreen, float velocityYScreen)
    {
    }
    
    
    void    HandleSwipe(float endX, float endY)
    {
    }

    public  void    OnDrag(PointerEventData eventData)
    {
        // The previous position is rebuilt as the current position minus this event's delta. Both
        // points are converted with Camera.main, so the movement is measured in world units rather
        // than pixels.
        Vector2 previousPos = Camera.main.ScreenToWorldPoint(eventData.position - eventData.delta);
        Vector2 newPos = Camera.main.ScreenToWorldPoint(eventData.position);
        Vector2 delta = newPos - previousPos;
        // Subtracting moves the target against the drag: a drag of 1 world unit right moves it 1
        // unit left.
        lookAtTarget.transform.position -= (Vector3)delta;
    }
    
    public  void    OnBeginDrag(PointerEventData eventData)
    {
    }
    
    public  void    OnEndDrag(PointerEventData eventData)
    {
    }
}
