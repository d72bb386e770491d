// Stand-in of Unity's UnityEvent and UnityAction (plain: runtime listeners only, called in the order added).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events;

public delegate void UnityAction();
public delegate void UnityAction<T0>(T0 arg0);
public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

[Serializable]
public abstract class UnityEventBase
{
    [NonSerialized]
    List<Delegate> m_Calls;

    List<Delegate> Calls => m_Calls ??= new List<Delegate>();

    protected void AddCall(Delegate call)
    {
        if (call != null)
        {
            Calls.Add(call);
        }
    }

    protected Delegate[] PrepareInvoke()
    {
        return Calls.ToArray();
    }

    public void RemoveAllListeners()
    {
        Calls.Clear();
    }
}

[Serializable]
public class UnityEvent : UnityEventBase
{
    public void AddListener(UnityAction call)
    {
        AddCall(call);
    }

    /// <summary>
    /// Only runtime listeners are called in this stub; Unity's UnityEvent also calls the persistent
    /// ones set in the Inspector.
    /// </summary>
    public void Invoke()
    {
        foreach (UnityAction call in PrepareInvoke())
        {
            call();
        }
    }
}

[Serializable]
public abstract class UnityEvent<T0> : UnityEventBase
{
    public void AddListener(UnityAction<T0> call)
    {
        AddCall(call);
    }

    public void Invoke(T0 arg0)
    {
        foreach (UnityAction<T0> call in PrepareInvoke())
        {
            call(arg0);
        }
    }
}
