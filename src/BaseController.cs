using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Plain serializable base of the controllers that MainController and the characters embed. It is
/// no MonoBehaviour, so it hands the engine statics its subclasses call unqualified to
/// UnityEngine.Object, and runs their coroutines and parents their objects on the persistent
/// MainController.
/// </summary>
[Serializable]
public class BaseController
{
    public virtual void Initialize()
    {
    }

    public virtual void Reset()
    {
    }

    protected static void Destroy(Object obj, float delay = 0f)
    {
        Object.Destroy(obj, delay);
    }

    protected static Object Instantiate(Object original)
    {
        return Object.Instantiate(original);
    }

    protected static T FindObjectOfType<T>() where T : Object
    {
        return Object.FindObjectOfType<T>();
    }

    protected static T[] FindObjectsOfType<T>() where T : Object
    {
        return Object.FindObjectsOfType<T>();
    }

    protected Coroutine StartCoroutine(IEnumerator routine)
    {
        return MainController.Instance.StartCoroutine(routine);
    }

    /// <summary>
    /// The root that survives scene loads.
    /// </summary>
    protected Transform GetRoot()
    {
        return MainController.Instance.transform;
    }
}
