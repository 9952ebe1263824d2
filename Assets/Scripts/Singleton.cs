/*
 * Finds the scene's T object when Instance is first read and caches it. If no such object exists,
 * Instance returns null and the search runs again on the next read.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T instance;

    public static T Instance
    {
        get
        {
            // This also holds for a destroyed object, so a new search runs.
            if (instance == null)
            {
                instance = (T) FindObjectOfType(typeof(T));
            }

            return instance;
        }
    }
}
