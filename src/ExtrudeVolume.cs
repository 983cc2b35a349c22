/*
 * Turns a flat mesh into a closed solid by copying its vertices shifted by extrusionDirection and
 * joining the two copies with side walls. Extrude rewrites the MeshFilter's shared mesh in place,
 * so every object using that mesh changes, and a second call extrudes the already extruded result.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class ExtrudeVolume : MonoBehaviour {
    public Vector3 extrusionDirection = Vector3.forward;
    public List<Vector3> extrusionDirections;
    MeshFilter mf;
    public bool inverse = false;

    void Awake()
    {
        mf = GetComponent<MeshFilter>();
        // A missing or empty list gets two default entries; below, only its count is read, in
        // sizing the vertex and triangle arrays.
        if (extrusionDirections == null || extrusionDirections.Count == 0)
        {
            extrusionDirections = new List<Vector3>() {
            Vector3.forward,
            Vector3.forward + Vector3.up
        };
        }
    }

	// Use this for initialization
	void Start () {
    }

    /// <summary>
    /// Extends the current flat mesh to 3D using extrusionDirection as the extrusion direction.
    /// </summary>
    public void Extrude()
    {
        Mesh m = mf.sharedMesh;
        var verts = new Vector3[m.vertices.Length * (2 + extrusionDirections.Count - 1)];
        var uvs = new Vector2[verts.Length];
        var tris = new int[m.triangles.Length * 2 + m.vertices.Length * 2 * 3 * extrusionDirections.Count];
        for (int i = 0; i < m.vertices.Length; i++)
        {
            verts[i] = m.vertices[i];
            verts[i + m.vertices.Length] = m.vertices[i] + extrusionDirection;
            uvs[i] = uvs[i + m.uv.Length] = m.uv[i];
        }

        for (int i = 0; i < m.triangles.Length; i++)
        {
            tris[i] = m.triangles[i];
            // Back-cap triangles reverse their winding so they face the other way: for the first
            // triangle, i = 0, 1, 2 land at offsets 2, 1, 0 past the copied front triangles.
            tris[m.triangles.Length + (1 + i / 3) * 3 - i % 3 - 1] = m.triangles[i] + m.vertices.Length;
        }
        int j, index;
        // Each vertex j is joined to the next by a two-triangle quad, and the modulo wraps the
        // last vertex to 0, so with 4 vertices j = 3 pairs with 0.
        for (j = 0; j < m.vertices.Length; j++)
        {
            index = j * 6 + m.triangles.Length * 2;
            // inverse swaps the winding of both side triangles.
            if (inverse)
            {
                tris[index] = j % m.vertices.Length;
                tris[index + 1] = (j + 1) % m.vertices.Length;
                tris[index + 2] = (j + 1) % m.vertices.Length + m.vertices.Length;

                tris[index + 3] = j % m.vertices.Length;
                tris[index + 4] = (j + 1) % m.vertices.Length + m.vertices.Length;
                tris[index + 5] = j % m.vertices.Length + m.vertices.Length;
            }
            else
            {
                tris[index] = (j + 1) % m.vertices.Length;
                tris[index + 1] = j % m.vertices.Length;
                tris[index + 2] = (j + 1) % m.vertices.Length + m.vertices.Length;

                tris[index + 3] = j % m.vertices.Length;
                tris[index + 4] = j % m.vertices.Length + m.vertices.Length;
                tris[index + 5] = (j + 1) % m.vertices.Length + m.vertices.Length;
            }
        }

        m.vertices = verts;
        m.uv = uvs;
        m.triangles = tris;
        m.RecalculateNormals();
        m.RecalculateBounds();

    }
}
