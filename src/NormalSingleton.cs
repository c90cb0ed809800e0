using UnityEngine;

/// <summary>
/// Base of the managers that live across scenes. Instance returns the one object of type T: an
/// existing one in the scene if there is one, else a new object named after the type that is kept
/// across scene loads. While the application quits there is no new object; Instance is then null,
/// so OnDisable checks against null never create a manager during teardown.
/// </summary>
public class NormalSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            // Unity's == treats a destroyed object as null, so a manager destroyed with its scene
            // is looked up again.
            if (instance != null)
            {
                return instance;
            }

            if (!Application.isPlaying)
            {
                return null;
            }

            T[] found = Object.FindObjectsOfType<T>();
            foreach (T candidate in found)
            {
                if (candidate != null)
                {
                    instance = candidate;
                    return instance;
                }
            }

            GameObject go = new GameObject(typeof(T).Name);
            instance = go.AddComponent<T>();
            Object.DontDestroyOnLoad(go);
            return instance;
        }
    }
}
