using UnityEngine;

/// <summary>
/// One instance per scene. A destroyed instance counts as none (Unity's == null), and before the
/// instance's Awake has run it is looked up in the scene.
/// </summary>
public class SingletonMono<T> : MonoBehaviour where T : SingletonMono<T>
{
    private static T instance;

    public static T GetInstance()
    {
        if (instance == null)
        {
            instance = UnityEngine.Object.FindObjectOfType<T>();
        }
        return instance;
    }

    protected virtual void Awake()
    {
        instance = this as T;
    }
}
