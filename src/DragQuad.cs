/*
 * Builds a flat rectangular mesh on the z = 0 plane with v0 and v1 as opposite corners. Set fills
 * vertex, normal, UV and index lists, then replaces the MeshFilter's mesh with a new one holding
 * them.
 */
using UnityEngine;

using System.Collections.Generic;


public class DragQuad : MonoBehaviour
{
    MeshFilter meshFilter;

    public void Set(Vector2 v0, Vector2 v1)
    {
        // The MeshFilter is looked up on each call, so Set can run before any other setup on this
        // object.
        meshFilter = GetComponent<MeshFilter>();
        List<Vector3> v = new List<Vector3>();
        // Corners: 0 is (v0.x, v1.y), 1 is v1, 2 is v0 and 3 is (v1.x, v0.y); e.g. v0=(0,0),
        // v1=(2,1) gives (0,1), (2,1), (0,0), (2,0).
        v.Add(new Vector3(v0.x, v1.y, 0));
        v.Add(new Vector3(v1.x, v1.y, 0));
        v.Add(new Vector3(v0.x, v0.y, 0));
        v.Add(new Vector3(v1.x, v0.y, 0));
        List<Vector3> n = new List<Vector3>();
        n.Add(new Vector3(0, 0, -1));
        n.Add(new Vector3(0, 0, -1));
        n.Add(new Vector3(0, 0, -1));
        n.Add(new Vector3(0, 0, -1));
        List<Vector2> uv = new List<Vector2>();
        uv.Add(new Vector2(0, 0));
        uv.Add(new Vector2(1, 0));
        uv.Add(new Vector2(0, 1));
        uv.Add(new Vector2(1, 1));
        // Two triangles, 0-2-1 and 2-3-1, share the diagonal between corners 1 and 2 to cover the
        // rectangle.
        int[] id = { 0, 2, 1, 2, 3, 1 };

        // A new Mesh is created on every call; the one made by the call before is destroyed.
        if (meshFilter.mesh != null)
        {
            Destroy(meshFilter.mesh);
        }
        meshFilter.mesh = new Mesh();
        meshFilter.mesh.SetVertices(v);
        meshFilter.mesh.SetNormals(n);
        meshFilter.mesh.SetUVs(0, uv);
        meshFilter.mesh.SetIndices(id, MeshTopology.Triangles, 0);
    }
}
