using System.Collections;
using UnityEngine;

/// <summary>
/// A full-screen panel that takes every press while it is open, so nothing behind it can be used.
/// It removes itself after its seconds, or earlier through GameUtility.CloseBlockGUI.
/// </summary>
public class BlockGUI : MonoBehaviour
{
    public void Open(float seconds)
    {
        gameObject.SetActive(true);
        StartCoroutine(CoClose(seconds));
    }

    /// <summary>
    /// Counts scaled time, so a paused game keeps the block up.
    /// </summary>
    private IEnumerator CoClose(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        Destroy(gameObject);
    }
}
