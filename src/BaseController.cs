/*
 * Exposes a public attack flag and attack count for other components to read and set.
 */
using UnityEngine;

public class BaseController : MonoBehaviour
{
    public bool isAttacking;
    public int attackCount;
}
