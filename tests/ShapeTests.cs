/*
 * Checks triangulation, PolygonShape's control points and extrusion on one concave five-corner
 * polygon notched at (2, 1, 0), which n - 2 = 3 triangles, or 9 indices, cover. Each test resets
 * the engine and adds the MeshFilter before the shape, since GenerateMesh writes to it. The
 * extrusion test reads the mesh as n front vertices then n back ones, with front, back and wall
 * triangles in that order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShapeTests
{
    static readonly Vector3[] concave = { new Vector3(0, 0, 0), new Vector3(4, 0, 0), new Vector3(4, 3, 0), new Vector3(2, 1, 0), new Vector3(0, 3, 0) };

    public ShapeTests()
    {
        Engine.Reset();
    }

    static PolygonShape Shape(params Vector3[] corners)
    {
        var shapeObject = new GameObject();
        shapeObject.AddComponent<MeshFilter>();
        var shape = shapeObject.AddComponent<PolygonShape>();
        shape.corners.AddRange(corners);
        shape.GenerateMesh();
        return shape;
    }

    /// <summary>
    /// Fails the test when Process returns false; otherwise returns the flat index list, three per
    /// triangle.
    /// </summary>
    static int[] Triangulated(IEnumerable<Vector3> contour)
    {
        List<Vector3> result = new List<Vector3>();
        var tris = new List<int>();
        Assert.True(new Triangulate().Process(contour.ToList(), ref result, ref tris));
        return tris.ToArray();
    }

    [Fact]
    public void TriangulateCoversAConcavePolygonInEitherWindingAndRefusesTwoPoints()
    {
        var tris = Triangulated(concave);
        Assert.Equal(3 * 3, tris.Length);
        Assert.All(tris, i => Assert.InRange(i, 0, concave.Length - 1));
        Assert.Equal(3 * 3, Triangulated(concave.Reverse()).Length);

        List<Vector3> result = null;
        List<int> none = null;
        // Two points make no triangle; Process is given null lists and must return false without
        // throwing.
        Assert.False(new Triangulate().Process(concave.Take(2).ToList(), ref result, ref none));
    }

    [Fact]
    public void ShapeMeshFollowsItsControlPoints()
    {
        var shape = Shape(concave);
        var mesh = shape.GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal(concave, mesh.vertices);
        Assert.Equal(concave.Length, mesh.uv.Length);
        Assert.Equal(Triangulated(concave), mesh.triangles);

        var point = shape.GetControlPoints()[1];
        Assert.Equal(ControlPointType.move, point.type);
        point.MoveTo(new Vector3(5, 0, 0));
        shape.SetControlPoint(point);
        Assert.Equal(new Vector3(5, 0, 0), shape.GetComponent<MeshFilter>().sharedMesh.vertices[1]);

        point = shape.GetControlPoints()[2];
        point.type = ControlPointType.add;
        point.MoveTo(new Vector3(3, 3, 0));
        shape.SetControlPoint(point);
        // Adding after index 2 inserts at 3, giving six corners and six vertices.
        Assert.Equal(new Vector3(3, 3, 0), shape.corners[3]);
        Assert.Equal(6, shape.GetComponent<MeshFilter>().sharedMesh.vertices.Length);

        point = shape.GetControlPoints()[4];
        point.type = ControlPointType.delete;
        shape.SetControlPoint(point);
        // After the insert, index 4 holds the old corner 3, (2, 1, 0); deleting it leaves five
        // corners and again 3 triangles.
        Assert.DoesNotContain(new Vector3(2, 1, 0), shape.GetComponent<MeshFilter>().sharedMesh.vertices);
        Assert.Equal(3 * 3, shape.GetComponent<MeshFilter>().sharedMesh.triangles.Length);
    }

    [Fact]
    public void ControlPointWorldPositionFollowsAMovedRotatedScaledParent()
    {
        var parent = new GameObject().transform;
        parent.position = new Vector3(1, 2, 3);
        // A 90° turn about z maps local (1, 0, 0) to (0, 1, 0); scaled by 2 and moved by (1, 2,
        // 3), it is (1, 4, 3).
        parent.rotation = Quaternion.AngleAxis(90, Vector3.forward);
        parent.localScale = new Vector3(2, 2, 2);
        var point = new ControlPoint(0, new Vector3(1, 0, 0), parent, ControlPointType.move);
        AssertNear(new Vector3(1, 4, 3), point.WorldPosition);

        // Back from world: (1, 2, 7) - (1, 2, 3) = (0, 0, 4), which the z turn leaves as is and
        // halving makes (0, 0, 2).
        point.WorldPosition = new Vector3(1, 2, 7);
        AssertNear(new Vector3(0, 0, 2), point.position);
    }

    [Fact]
    public void ExtrudeAddsABackFaceAndSideWallsThatInverseFlips()
    {
        var shape = Shape(concave);
        shape.Extrude();
        var inverted = Shape(concave);
        inverted.gameObject.AddComponent<ExtrudeVolume>().inverse = true;
        inverted.Extrude();

        int n = concave.Length, front = 3 * 3;
        var mesh = shape.GetComponent<MeshFilter>().sharedMesh;
        var invertedMesh = inverted.GetComponent<MeshFilter>().sharedMesh;
        for (int i = 0; i < n; i++)
        {
            Assert.Equal(concave[i] + Vector3.forward, mesh.vertices[n + i]);
        }
        for (int i = 0; i < front; i++)
        {
            // Back triangle i repeats front triangle i shifted by n with its order reversed: i / 3
            // * 3 + 2 - i % 3 maps positions 0, 1, 2 to 2, 1, 0.
            Assert.Equal(mesh.triangles[i / 3 * 3 + 2 - i % 3] + n, mesh.triangles[front + i]);
        }
        for (int j = 0; j < n; j++)
        {
            // Wall j joins front edge j to j + 1 (wrapping with % n) and the same back edge. Its
            // two triangles start at 2 * front + 6j, use only those four vertices, and face the
            // other way in the inverse mesh.
            var wall = new[] { j, (j + 1) % n, j + n, (j + 1) % n + n };
            for (int t = 2 * front + 6 * j; t < 2 * front + 6 * j + 6; t += 3)
            {
                Assert.Subset(new HashSet<int>(wall), new HashSet<int>(mesh.triangles.Skip(t).Take(3)));
                AssertNear(Normal(mesh, t) * -1, Normal(invertedMesh, t));
            }
        }
    }

    /// <summary>
    /// The cross product of the triangle's two edges from its first vertex; its direction follows
    /// the winding, so a flipped triangle gives the negated normal.
    /// </summary>
    static Vector3 Normal(Mesh mesh, int t)
    {
        Vector3 a = mesh.vertices[mesh.triangles[t]], u = mesh.vertices[mesh.triangles[t + 1]] - a, v = mesh.vertices[mesh.triangles[t + 2]] - a;
        return new Vector3(u.y * v.z - u.z * v.y, u.z * v.x - u.x * v.z, u.x * v.y - u.y * v.x);
    }

    /// <summary>
    /// Compares to four decimal places, since float rotation maths is not exact.
    /// </summary>
    static void AssertNear(Vector3 expected, Vector3 actual)
    {
        Assert.Equal(expected.x, actual.x, 4);
        Assert.Equal(expected.y, actual.y, 4);
        Assert.Equal(expected.z, actual.z, 4);
    }
}
