using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drag handle that turns a builder part: while dragged, onRotate gets the signed angle in degrees
/// (counter-clockwise positive) that the pointer turned about the pivot since the last drag event.
/// </summary>
public class RotationHandle : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Transform pivot;
    public event Action<float> onRotate;

    public bool isRotating { get; private set; }

    private Vector2 prevPointerPos;

    public void OnBeginDrag(PointerEventData eventData)
    {
        isRotating = true;
        prevPointerPos = pointerPosWorld(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 pointerPos = pointerPosWorld(eventData);
        Vector2 center = pivot.position;
        float angle = Vector2.SignedAngle(prevPointerPos - center, pointerPos - center);
        prevPointerPos = pointerPos;

        if (onRotate != null)
            onRotate(angle);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isRotating = false;
    }

    Vector2 pointerPosWorld(PointerEventData eventData)
    {
        return Camera.main.ScreenToWorldPoint(eventData.position);
    }
}
