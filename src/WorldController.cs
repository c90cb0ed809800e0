/*
 * Holds only a public world id and has no behavior.
 */
using UnityEngine;

public class WorldController : MonoBehaviour
{
    public int worldId;
}
