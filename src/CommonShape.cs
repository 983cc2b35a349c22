/*
 * Base for editable flat shapes: a subclass builds its own mesh and exposes its ControlPoint list,
 * and Extrude turns that flat mesh into a volume through an ExtrudeVolume on the same GameObject,
 * adding one first if none exists.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class CommonShape : MonoBehaviour
{
    [HideInInspector]
    public bool lockXY = false;
    [HideInInspector]
    public bool lockZ = true;
    [HideInInspector]
    public bool hideEditor = false;
    [HideInInspector]
    public bool nodeDeletionMode;
    [HideInInspector]
    public bool nodeAdditionMode;
    [HideInInspector]
    public bool constantExtrusion = false;
	
    public abstract void GenerateMesh();
    public abstract List<ControlPoint> GetControlPoints();
    public abstract void SetControlPoint(ControlPoint controlPoint);

    private ExtrudeVolume _extruder;
    public ExtrudeVolume Extruder
    {
        get
        {
            // Unity's null check also treats a destroyed component as null, so the lookup runs
            // again and finds a component added later.
            if (_extruder == null)
            {
                _extruder = gameObject.GetComponent<ExtrudeVolume>();
            }
            return _extruder;
        }
    }

    public void Extrude()
    {
        if (Extruder == null)
        {
            gameObject.AddComponent<ExtrudeVolume>();
        }
        Extruder.Extrude();
    }
}
