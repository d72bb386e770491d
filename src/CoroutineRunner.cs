using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A plain behaviour to run coroutines on, with the routines CoroutineManager hands it.
/// </summary>
public class CoroutineRunner : MonoBehaviour
{
    /// <summary>
    /// Each action in turn, one a frame; the first runs at once.
    /// </summary>
    public static IEnumerator ActionOneByOne(List<Action> actions)
    {
        foreach (Action action in actions)
        {
            if (action != null)
            {
                action();
            }
            yield return null;
        }
    }

    public static IEnumerator ActionAfterDelay(Action action, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (action != null)
        {
            action();
        }
    }
}
