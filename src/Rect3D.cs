/*
 * Axis-aligned rectangle built from two corners and normalized so v1 holds the smaller x and
 * larger y (top-left in y-up space) and v2 the opposite corner. Flags record whether the input
 * corners had to be swapped on each axis.
 */
using UnityEngine;
public class Rect3D
{
    public Vector2 v1;
    public Vector2 v2;

    public bool invertedX = false;
    public bool invertedY = false;

    public Rect3D(Vector2 v1, Vector2 v2)
    {
        float i1 = v1.x;
        float j1 = v1.y;
        float i2 = v2.x;
        float j2 = v2.y;

        // Example: corners (5,1) and (2,4) become v1 (2,4) and v2 (5,1), with both invertedX and
        // invertedY set.
        if (i1 > i2)
        {
            float c = i2;
            i2 = i1;
            i1 = c;
            invertedX = true;
        }

        if (j1 < j2)
        {
            float c = j2;
            j2 = j1;
            j1 = c;
            invertedY = true;
        }

        this.v1 = new Vector2(i1, j1);
        this.v2 = new Vector2(i2, j2);
    }

    public bool Contains(Vector2 v)
    {
        // Comparisons are strict, so a point lying exactly on an edge is outside.
        if (v.x > v1.x && v.x < v2.x && v.y < v1.y && v.y > v2.y)
        {
            return true;
        }

        return false;
    }

    public bool Overlaps(Rect3D rect)
    {
        // Rectangles that only touch along an edge do not count as overlapping.
        return !(v2.x <= rect.v1.x || v2.y >= rect.v1.y || v1.x >= rect.v2.x || v1.y <= rect.v2.y);
    }
}
