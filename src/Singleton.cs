using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T singletonInstance;
    public static T Instance
    {
        get
        {
            // Searches the scene once and caches the result. Returns null if none is found.
            if (singletonInstance == null)
            {
                singletonInstance = (T)FindObjectOfType(typeof(T));
            }

            return singletonInstance;
        }
    }

    /// <summary>
    /// Does not search: it is true only after Instance has found one.
    /// </summary>
    public static bool IsExist()
    {
        return singletonInstance != null;
    }
}
