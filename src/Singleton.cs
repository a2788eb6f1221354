/*
 * Base of the managers that live across scenes: instance (and its other spelling Instance) gives
 * the scene's object of T, or makes one that survives scene loads when the scene has none.
 */
using UnityEngine;
using Dallatix;

public class Singleton<T> : LogableMonoBahaviour where T : LogableMonoBahaviour
{
    private static T sharedInstance;

    public static T instance
    {
        get
        {
            if (sharedInstance == null)
            {
                sharedInstance = FindObjectOfType<T>();
                if (sharedInstance == null)
                {
                    GameObject holder = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(holder);
                    sharedInstance = holder.AddComponent<T>();
                }
            }
            return sharedInstance;
        }
    }

    public static T Instance
    {
        get { return instance; }
    }

    protected Singleton() { }
}
