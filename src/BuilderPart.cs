/*
 * Makes one monster part in the builder draggable, snappable and rotatable, together with every
 * part hanging from its sockets. Begin-drag only arms the drag. Update then moves the part and its
 * subtree by the mouse delta each frame and draws a preview line to the nearest empty socket. When
 * the mouse and all touches are released, Update snaps the snapper onto that socket and links the
 * two. The rotation handle turns the same subtree about the snapper, and it blocks dragging while
 * it rotates. Each link change asks BuilderManager to recompute the monster's stats, and each move
 * re-enables colliders so physics follows the new transforms.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

public class BuilderPart : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public ushort partNumber;
    /// <summary>
    /// Point that gets aligned onto a socket and serves as the rotation pivot; without it the part
    /// can never snap.
    /// </summary>
    public Transform snapper;

    public BuilderSocket[] sockets;
    public RotationHandle rotationHandle;

    /// <summary>
    /// Socket this part hangs from, kept paired with that socket's connectedPart.
    /// </summary>
    private BuilderSocket snappedToSocket;

    private bool isDragging = false;
    /// <summary>
    /// Movement is applied as a per-frame delta, so the offset between cursor and part at grab time
    /// is kept.
    /// </summary>
    private Vector2 prevDragPos;

    public void OnDrag(PointerEventData eventData)
    {
    }

    /// <summary>
    /// The drop is found by polling input in Update, so this handler stays empty.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
    }

    private void Start()
    {
        if (rotationHandle)
        {
            Transform pivot;
            if (snapper)
            {
                pivot = snapper.transform;
            }
            else
            {
                pivot = transform;
            }

            rotationHandle.pivot = pivot;
            // pivot.position is read on every callback, so rotation follows the snapper's current
            // place.
            rotationHandle.onRotate += (angle) =>
            {
                RotateRecursive(pivot.position,angle);
            };
        }
    }

    // UnityEngine OnMouseDrag weirdly doesn't produce the same results as IBeginDragHandler
    // (it only works after some drags), that's why IBeginDragHandler and update based dragging used instead:
    private void Update()
    {
        // A drag ends only once button 0 is up and no touch remains; the part then snaps.
        if (isDragging && !Input.GetMouseButton(0) && Input.touchCount == 0)
        {
            isDragging = false;
            snapAndConnect();
        }

        updateDragging();
    }

    private void updateDragging()
    {
        if (rotationHandle && rotationHandle.isRotating)
        {
            return;
        }


        if (isDragging)
        {
            Vector2 dragPos = mousePosWorld();

            // Example: prev (1,1) and now (1.5,0.8) move the part and its subtree by (0.5,-0.2).
            MoveRecursive(dragPos - prevDragPos);

            prevDragPos = dragPos;

            updateSnapPreview();
        }
    }

    // OnMouseDrag not used, because it doesn't produce the same results when the part gets away from the original spot 
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (rotationHandle && rotationHandle.isRotating) { return; }

        isDragging = true;

        prevDragPos = mousePosWorld();


        // Unsnapp
        if (snappedToSocket != null)
        {
            // Both sides of the link are cleared before stats are recomputed, so the detached
            // subtree no longer counts.
            snappedToSocket.connectedPart = null;
            snappedToSocket = null;
            BuilderManager.instance.RecomputeMonsterStats();
        }
    }

    void updateSnapPreview()
    {
        LineRenderer line =  this.GetComponent<LineRenderer>();
        if (line != null )
        {
            if (isDragging)
            {
                BuilderSocket closestEmptySocket = getClosestEmptySocket();
                if (closestEmptySocket!= null)
                {
                    line.positionCount = 2;
                    line.SetPosition(0, snapper.position);
                    line.SetPosition(1, closestEmptySocket.transform.position);

                    var color = line.startColor;
                    var dist = Vector2.Distance(closestEmptySocket.transform.position,snapper.position);
                    float normDist = dist/BuilderManager.instance.snapRange;
                    // Mathf.Lerp clamps t to 0..1, so alpha is 1 up to about 0.87 of snapRange and
                    // falls to 0.4 at the range or beyond.
                    color.a = Mathf.Clamp01( Mathf.Lerp(5, 0.4f,normDist)   );

                    line.startColor = color;
                    line.endColor = color;

                    // The end width is the start width times 1.4 when touching and 0.1 at
                    // snapRange, so the line swells as the part nears a socket.
                    var width = Mathf.Lerp(1.4f, 0.1f,normDist);

                    line.endWidth = line.startWidth * width;
                    line.enabled = true;
                }
                else
                {
                    line.enabled = false;
                }
            }
            else
            {
                line.enabled = false;
            }
        }
    }

    BuilderSocket getClosestSocket()
    {
        if (snapper == null) { return null; }

        return BuilderManager.instance.GetClosestSocket(snapper.position);
    }
    BuilderSocket getClosestEmptySocket()
    {
        if (snapper == null) { return null; }

        return BuilderManager.instance.GetClosestEmptySocket(snapper.position, this);
    }

    Vector2 rotationPivotWorld()
    {
        if (snapper)
            return snapper.position;
        else
        {
            return transform.position;
        }
    }

    void snapAndConnect()
    {
        if(snapper == null){return;}

        // Connect
        BuilderSocket closestEmptySocket = getClosestEmptySocket();
        if (closestEmptySocket != null)
        {
            // Moving the subtree by exactly this offset puts the snapper on the socket: snapper
            // (2,2) to socket (2.5,1) moves everything by (0.5,-1).
            Vector2 snapperOffet = closestEmptySocket.transform.position - snapper.position;

            MoveRecursive(snapperOffet);
            connectToSocket(closestEmptySocket);
        }

        updateSnapPreview();
    }

    /// <summary>
    /// Any previous socket is released first, so this part stays linked from one socket through
    /// this path; parentSocket must not be null.
    /// </summary>
    public void connectToSocket(BuilderSocket parentSocket)
    {
        if (snappedToSocket != null)
        {
            snappedToSocket.connectedPart = null;
        }

        // link to new
        parentSocket.connectedPart = this;
        snappedToSocket = parentSocket;
        BuilderManager.instance.RecomputeMonsterStats();
    }

    /// <summary>
    /// Lazy; socket emptiness is re-read each time this is enumerated.
    /// </summary>
    public IEnumerable<BuilderSocket> EmptySockets
    {
        get
        {
            foreach (var socket in sockets)
            {
                if (socket.Empty)
                {
                    yield return socket;
                }
            }
        }
    }

    /// <summary>
    /// True for this part and every part attached below it.
    /// </summary>
    public bool HoldsPart(BuilderPart part)
    {
        if (part == this) { return true; }
        foreach (var socket in sockets)
        {
            // Walks depth-first through connected parts, returning at the first match.
            if (socket != null && socket.connectedPart != null && socket.connectedPart.HoldsPart(part)) { return true; }
        }
        return false;
    }

    /// <summary>
    /// The same world pivot is passed down, so the whole subtree turns rigidly as one shape.
    /// </summary>
    void RotateRecursive(Vector2 pivot , float angle)
    {
        transform.RotateAround(pivot, Vector3.forward, angle);

        SyncTransforms();

        foreach (var socket in sockets)
        {
            if (socket != null && socket.connectedPart != null)
            {
                socket.connectedPart.RotateRecursive(pivot ,angle);
            }
        }

    }

    void MoveRecursive(Vector2 offset)
    {
        transform.position += (Vector3) offset;

        SyncTransforms();

        foreach (var socket in sockets)
        {
            if (socket != null && socket.connectedPart != null)
            {
                socket.connectedPart.MoveRecursive(offset);
            }
        }

    }

    Vector2 mousePosWorld()
    {
        // The Vector3 converts implicitly to Vector2, and z is dropped.
        return Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }

    public void SyncTransforms()
    {
        // Only enabled colliders are toggled, so disabled ones stay disabled.
        foreach (var col in GetComponentsInChildren<Collider2D>())
        {
            if (col.enabled)
            {
                // Toggling the collider syncs UnityEngine internal state with the position of the collider. 
                col.enabled = false;
                col.enabled = true;
            }
        }
    }
}
