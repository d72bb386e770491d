using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs coroutines on a hidden object that is kept across scene loads, so they outlive the scene
/// that started them.
/// </summary>
public class CoroutineManager : Singleton<CoroutineManager>
{
    private CoroutineRunner m_Runner;

    private CoroutineManager()
    {
    }

    private CoroutineRunner Runner
    {
        get
        {
            if (m_Runner == null)
            {
                GameObject obj = new GameObject("CoroutineManager");
                UnityEngine.Object.DontDestroyOnLoad(obj);
                m_Runner = obj.AddComponent<CoroutineRunner>();
            }
            return m_Runner;
        }
    }

    public void DoAction(IEnumerator routine)
    {
        Runner.StartCoroutine(routine);
    }

    /// <summary>
    /// One action a frame, in list order.
    /// </summary>
    public void DoAction(List<Action> actions)
    {
        DoAction(CoroutineRunner.ActionOneByOne(actions));
    }

    public void DoActionWithDelay(Action action, float delay)
    {
        DoAction(CoroutineRunner.ActionAfterDelay(action, delay));
    }
}
