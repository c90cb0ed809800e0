using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Helpers shared by the game's scripts: clearing and searching hierarchies, deep copies and the
/// global sound mute.
/// </summary>
public static class Utility
{
    /// <summary>
    /// Destroys every child of t (their objects go at the end of the frame, as Destroy does); t
    /// itself stays.
    /// </summary>
    public static void DestroyChild(Transform t)
    {
        if (t == null)
        {
            return;
        }

        var children = new List<GameObject>();
        foreach (Transform child in t)
        {
            children.Add(child.gameObject);
        }

        foreach (GameObject child in children)
        {
            Object.Destroy(child);
        }
    }

    /// <summary>
    /// A deep copy made by a JSON round trip, so the copy shares nothing with the source. Fields
    /// that JSON does not keep are lost.
    /// </summary>
    public static T Clone<T>(T source)
    {
        if (source == null)
        {
            return default(T);
        }

        string json = JsonConvert.SerializeObject(source);
        return JsonConvert.DeserializeObject<T>(json);
    }

    /// <summary>
    /// Silences or restores every sound, music included, through the AudioListener.
    /// </summary>
    public static void MuteAudio(bool mute)
    {
        AudioListener.volume = mute ? 0f : 1f;
    }

    /// <summary>
    /// Finds a descendant of parent by name, breadth first, so the shallowest match wins. Returns
    /// null when there is none; parent itself is not checked.
    /// </summary>
    public static Transform FindDeepChild(this Transform parent, string name)
    {
        var queue = new Queue<Transform>();
        foreach (Transform child in parent)
        {
            queue.Enqueue(child);
        }

        while (queue.Count > 0)
        {
            Transform current = queue.Dequeue();
            if (current.name == name)
            {
                return current;
            }

            foreach (Transform child in current)
            {
                queue.Enqueue(child);
            }
        }

        return null;
    }

    /// <summary>
    /// Puts go on layer and, when includeChildren is set, every object below it too.
    /// </summary>
    public static void SetLayer(this GameObject go, int layer, bool includeChildren)
    {
        go.layer = layer;

        if (!includeChildren)
        {
            return;
        }

        foreach (Transform child in go.transform)
        {
            child.gameObject.SetLayer(layer, true);
        }
    }
}
