/*
 * Keeps a flat polygon's corner list and rebuilds its MeshFilter's mesh from it. GenerateMesh
 * triangulates the corners, and GetControlPoints gives one move point per corner, carrying its
 * index. SetControlPoint applies an edited point by that index (replace, insert after, or remove)
 * and then regenerates, so points must be fetched again after each change.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A flat shape whose corners, in local space, are its control points.
/// </summary>
public class PolygonShape : CommonShape
{
    public List<Vector3> corners = new List<Vector3>();

    public override void GenerateMesh()
    {
        List<Vector3> result = null;
        var tris = new List<int>();
        // If triangulation fails, as it does for two corners, the previous mesh stays as it was.
        if (!new Triangulate().Process(corners, ref result, ref tris))
        {
            return;
        }
        var uvs = new Vector2[corners.Count];
        for (int i = 0; i < uvs.Length; i++)
        {
            uvs[i] = new Vector2(corners[i].x, corners[i].y);
        }
        GetComponent<MeshFilter>().sharedMesh = new Mesh() { vertices = corners.ToArray(), uv = uvs, triangles = tris.ToArray() };
    }

    public override List<ControlPoint> GetControlPoints()
    {
        var points = new List<ControlPoint>();
        for (int i = 0; i < corners.Count; i++)
        {
            points.Add(new ControlPoint(i, corners[i], transform, ControlPointType.move));
        }
        return points;
    }

    public override void SetControlPoint(ControlPoint controlPoint)
    {
        switch (controlPoint.type)
        {
            case ControlPointType.move:
                corners[controlPoint.id] = controlPoint.changedPosition;
                break;
            case ControlPointType.add:
                corners.Insert(controlPoint.id + 1, controlPoint.changedPosition);
                break;
            case ControlPointType.delete:
                corners.RemoveAt(controlPoint.id);
                break;
        }
        GenerateMesh();
    }
}
