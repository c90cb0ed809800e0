using UnityEngine;

/// <summary>
/// Both callbacks are empty, so the component has no runtime effect.
/// </summary>
public class TextController : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
