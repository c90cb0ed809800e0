/*
 * Builds nonogram clue lists from a square grid of color values and converts packed RGB integers
 * to Unity colors. A cell equal to Blank is empty and any other value is filled. CreateMap writes
 * one list of run lengths per row into left and one per column into top.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleUtility
{
    /// <summary>
    /// The exact value that marks an empty cell; any other value, whatever its color, counts as
    /// filled.
    /// </summary>
    public static int Blank = 0xffffff;

    /// <summary>
    /// map must be at least unit by unit. map[i, j] is row i, column j.
    /// </summary>
    public static void CreateMap(int unit, int[,] map, out List<List<int>> top, out List<List<int>> left)
    {
        top = new List<List<int>>();
        left = new List<List<int>>();

        for (int i = 0; i < unit; i++)
        {
            left.Add(new List<int>());
            top.Add(new List<int>());
        }

        for (int i = 0; i < unit; i++)
        {
            int width = 0;
            for (int j = 0; j < unit; j++)
            {
                if (map[i, j] == Blank)
                {
                    if (width > 0)
                    {
                        // Runs are inserted at the front, so each list ends up in reverse order.
                        // Example: the row filled, filled, blank, filled gives runs 2 then 1 and
                        // the list [1, 2].
                        left[i].Insert(0, width);
                        width = 0;
                    }

                    width = 0;
                }

                else
                {
                    width++;

                    // A run that reaches the last cell has no trailing blank to close it, so it is
                    // stored here.
                    if (j == unit - 1)
                    {
                        left[i].Insert(0, width);
                    }
                }
            }

            if(left[i].Count == 0)
            {
                // An all-blank row gets the single clue 0 instead of an empty list.
                left[i].Insert(0, 0);
            }
        }

        //Vertical
        for (int i = 0; i < unit; i++)
        {
            int height = 0;
            for (int j = 0; j < unit; j++)
            {
                // Columns are read as map[j, i] with the same rules, so the bottom run comes first
                // in each list.
                if (map[j, i] == Blank)
                {
                    if (height > 0)
                    {
                        top[i].Insert(0, height);
                        height = 0;
                    }

                    height = 0;
                }

                else
                {
                    height++;

                    if (j == unit - 1)
                    {
                        top[i].Insert(0, height);
                    }
                }
            }

            if (top[i].Count == 0)
            {
                top[i].Insert(0, 0);
            }
        }
    }

    public static Color32 ConvertAndroidColor(uint aCol)
    {
        // Only the low 24 bits are read as 0xRRGGBB; the top byte is ignored and alpha is forced
        // opaque. Example: 0x80FF8000 gives r 255, g 128, b 0, a 255.
        return new Color32
        {
            b = (byte)(aCol & 0xff),
            g = (byte)((aCol >> 8) & 0xff),
            r = (byte)((aCol >> 16) & 0xff),
            a = 0xff
        };
    }

}
