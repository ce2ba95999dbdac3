/*
 * Keeps one shared instance per type T across scene loads: the first Awake stores itself and calls
 * DontDestroyOnLoad, later copies destroy their own GameObject, and GetInstance builds a hidden
 * one when none exists.
 */
using UnityEngine;

public class BaseAllSceneSingleton<T> : MonoBehaviour where T : Component
{
    private static T _instance;

    public virtual void Awake()
    {
        if (_instance == null)
        {
            _instance = this as T;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public static T GetInstance()
    {
        if (_instance == null)
        {
            GameObject obj = new GameObject();
            _instance = obj.AddComponent<T>();
            obj.name = _instance.GetType().Name;
            obj.hideFlags = HideFlags.DontSave;
            // This assignment replaces DontSave rather than adding to it, so only HideInHierarchy
            // stays set.
            obj.hideFlags = HideFlags.HideInHierarchy;
        }
        return _instance;
    }
}
