/*
 * Runs coroutines that report their outcome through a callback instead of stopping silently, and
 * delays GameObject activation with a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.Events;
using UnityEngine.UI;

public static class IEnumeratorHelper
{

    public static Coroutine StartThrowingCoroutine(
           this MonoBehaviour behaviour,
           IEnumerator enumerator,
           Action<Exception> done)
    {
        return behaviour.StartCoroutine(RunThrowingIterator(enumerator, done));
    }

    private static IEnumerator RunThrowingIterator(IEnumerator enumerator, Action<Exception> done)
    {
        while (true)
        {
            object current;
            // Only MoveNext and Current sit inside the try, because C# allows no yield return in a
            // try block that has a catch. An exception is logged and passed to done, which ends
            // the coroutine.
            try
            {
                if (!enumerator.MoveNext()) break;
                current = enumerator.Current;
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
                done?.Invoke(ex);
                yield break;
            }
            yield return current;
        }
        // A normal finish calls done with null, so callers tell success from failure by the
        // argument.
        done?.Invoke(null);
    }

    /// <summary>
    /// 隐藏
    /// </summary>
    /// <param name="go"></param>
    /// <param name="delayTime"></param>
    /// <param name="active"></param>
    /// <returns></returns>
    public static IEnumerator SetActive_delay(this GameObject go, bool active = false, float delayTime = 5)
    {
        // Nothing happens unless the returned enumerator is started with StartCoroutine. By
        // default the object is hidden after 5 seconds.
        yield return new WaitForSeconds(delayTime);
        go.SetActive(active);
    }
}
