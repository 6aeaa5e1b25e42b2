/*
 * Builds a flat ribbon mesh each frame along an arched path between two scene objects. Update
 * samples `segments` points with GetPoint and passes them to drawLine. GetPoint moves linearly
 * between the endpoints and lifts the middle with a sine bump. drawLine turns each point into a
 * pair of edge vertices, joins the pairs into quads and sets UVs along the path's running length.
 * drawLine writes the shared `mesh` field and reads the `points` field through FindLineLength, so
 * Update has to fill `points` before it calls drawLine.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]

public class ArrowRenderer : MonoBehaviour {

    public GameObject start;
    public GameObject end;
    public float peakX;
    public float peakY = 2;

    public float width = 0.15f;

    private List<Vector3> points;

    private Mesh mesh;


    public int segments = 32;
    private bool dirty = true;

    void Start () {
    }
	
    public Vector3 GetPoint(float offset)
    {

        var a = start.transform.position;
        var b = end.transform.position;

        var p = a + (b - a) * offset;

        // o2 rises from 0 to 1 over the first half and falls back to 0 over the second. Offset
        // 0.25 and offset 0.75 both give 0.5, so the lift is sin(π/4)·peakY at both. At offset 0.5
        // it is the full peakY, and at either end it is zero.
        var o2 = offset < 0.5 ? offset * 2 : 1- (offset - 0.5f) * 2;

        p.y += peakY * Mathf.Sin(o2 * Mathf.PI * 0.5f);
        p.z += peakX * Mathf.Sin(o2 * Mathf.PI * 0.5f);

        // The point is returned in this object's local space, so the mesh vertices follow the
        // renderer's own transform.
        return transform.InverseTransformPoint(p);
    }

    public Vector3 GetWorldPoint(float offset)
    {
        var pointInLocalSpace = GetPoint(offset);

        return transform.TransformPoint(pointInLocalSpace);
    }

    void Update () {

        if (start != null && end != null)
        {

            // The mesh of the last frame is released before drawLine makes the new one.
            if (mesh != null)
            {
                Destroy(mesh);
            }
            mesh = null;

            var peak = peakY;

            points = new List<Vector3>();

            for (var i=0; i<segments; i++)
            {
                // Dividing by segments−1 makes the first sample offset 0 and the last exactly 1.
                // With 32 segments the step is 1/31.
                var o = (float)i / (segments - 1);

                var p = GetPoint(o);
             

                points.Add(p);

            }

            drawLine(points);

            GetComponent<MeshFilter>().mesh = mesh;



            dirty = false;
        }

    }

    float FindLineLength() {
        float length = 0f;
        for (int i=0;i<points.Count()-1;i++) {
            length += Vector3.Distance(points.ElementAt(i), points.ElementAt(i+1));
        }
        return length;
    }

    public bool drawLine(IEnumerable<Vector3> points)
    {

        mesh = new Mesh();

        var N = points.Count();

        if (N < 2) return false;

        Vector3[] vertices = new Vector3[N * 2];
        Vector3[] normals = new Vector3[N * 2];
        int k = 0;

        for (int i = 0; i < N; i++)
        {
            Vector3 d;
            var lastPoint = i == (N - 1);

            if (!lastPoint)
            {
                d = (points.ElementAt(i + 1) - points.ElementAt(i));
            }
            else
            {
                d = (points.ElementAt(i) - points.ElementAt(i - 1));
            }

            // The last pair gets zero width, so its two vertices coincide and the ribbon narrows
            // to a point there.
            var w = lastPoint ? 0 : width;

            // Crossing world up with the segment direction gives a horizontal sideways vector.
            // Once normalised and scaled by width, it pushes the two edge vertices apart.
            var sideDelta = Vector3.Cross(Vector3.up, d).normalized;

            var normal = Vector3.Cross(d, sideDelta);

            normals[k] = normal;
            vertices[k++] = points.ElementAt(i) + (sideDelta * w);

            normals[k] = normal;
            vertices[k++] = points.ElementAt(i) - (sideDelta * w);
        }

        int nQuadTriangle = (N - 1) * 6;
        int[] triangles = new int[nQuadTriangle];
        int t = 0;
        // Each step joins pair i, i+1 to the next pair i+2, i+3 with two triangles. N points give
        // N−1 quads, which fill the (N−1)·6 indices exactly.
        for (int i = 0; i < vertices.Length - 2; i += 2)
        {
            triangles[t++] = i;
            triangles[t++] = i + 1;
            triangles[t++] = i + 3;

            triangles[t++] = i + 3;
            triangles[t++] = i + 2;
            triangles[t++] = i;
        }

        Vector2[] dd = new Vector2[vertices.Length];
        float total_length = FindLineLength();

        float cur = 0;
        // U is 0 on one edge and 1 on the other. V is the running path length, so points 1 unit
        // apart get V values 0, 1, 2 and a texture repeats along the ribbon instead of stretching.
        dd[0] = new Vector2(0, 0);
        dd[1] = new Vector2(1, 0);
        int j = 2;
        int id = 1;

        while(j < dd.Length) {
            cur += Vector3.Distance(points.ElementAt(id-1), points.ElementAt(id));
            dd[j] = new Vector2(0, cur);
            dd[j+1] = new Vector2(1, cur);
            j = j + 2;
            id++;
        }

        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.normals = normals;
        mesh.uv = dd;




        return true;
    }

}
