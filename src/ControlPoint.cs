/*
 * Holds one editable handle of a shape: a position in the parent's local space, a pending
 * position, and selection and trigger flags, with properties converting both positions to and from
 * world space.
 */
using UnityEngine;

public enum ControlPointType
{
    move,
    delete,
    add,
    select
} 

public class ControlPoint
{
    public int id;
    public Vector3 position;
    public Vector3 changedPosition;
    public bool triggered = false;
    public ControlPointType type;
    public Transform parent;
    public bool selected = false;

    public ControlPoint(int id, Vector3 localPosition, Transform parent, ControlPointType type)
    {
        this.id = id;
        this.position = localPosition;
        this.type = type;
        // The pending position starts equal to the current one, so an untouched point has no
        // pending move.
        changedPosition = position;
        triggered = false;
        this.parent = parent;
    }

    public Vector3 WorldPosition
    {
        get
        {
            // The Vector3 becomes a Vector4 with w of 0, so the matrix applies only rotation and
            // scale, and the parent's position is added separately for translation.
            return (Vector3)(parent.localToWorldMatrix * position) + parent.position;
        }
        set
        {
            position = (Vector3)(parent.worldToLocalMatrix * (value - parent.position));
        }
    }
    public Vector3 ChangedWorldPosition
    {
        get
        {
            return (Vector3)(parent.localToWorldMatrix * changedPosition) + parent.position;
        }
        set
        {
            changedPosition = (Vector3)(parent.worldToLocalMatrix * (value - parent.position));
        }
    }

    public void Trigger()
    {
        triggered = true;
    }
    public void MoveTo(Vector3 position)
    {
        changedPosition = position;
    }
}
