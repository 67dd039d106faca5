/*
 * Coroutine versions of delayed and repeated calls that take delegates instead of method names.
 * Each public method starts a private iterator on the given MonoBehaviour and returns its
 * Coroutine, so the caller can stop it with StopCoroutine, and it stops if that MonoBehaviour is
 * destroyed or its GameObject deactivated. Delays use WaitForSeconds, so they follow
 * Time.timeScale.
 */
using System.Collections;
using UnityEngine;

public static class InvokeUtils
{
    public static Coroutine Invoke(this MonoBehaviour c, System.Action action, float delay)
    {
        return c.StartCoroutine(DoInvoke(c,action,delay));
    }
    private static IEnumerator DoInvoke(MonoBehaviour c, System.Action action, float delay)
    {
        yield return new WaitForSeconds(delay);
        action();
    }

    public static Coroutine Invoke<Param>(this MonoBehaviour c, System.Action<Param> action, Param param, float delay)
    {
        return c.StartCoroutine(DoInvoke(c, action, param, delay));
    }
    /// <summary>
    /// param is the value given when Invoke was called; it is not read again after the delay.
    /// </summary>
    private static IEnumerator DoInvoke<Param>(MonoBehaviour c, System.Action<Param> action, Param param, float delay)
    {
        yield return new WaitForSeconds(delay);
        action(param);
    }

    public static Coroutine InvokeRepeating(this MonoBehaviour c, System.Action action,float time,float repeatRate)
    {
        return c.StartCoroutine(DoInvokeRepeating(c, action,time,repeatRate));
    }
    /// <summary>
    /// Waits time seconds once, then calls action and waits repeatRate in a loop that never ends by
    /// itself, so the returned Coroutine has to be stopped. E.g. time 1 and repeatRate 0.5 call at
    /// about 1, 1.5 and 2 seconds, and so on.
    /// </summary>
    private static IEnumerator DoInvokeRepeating(MonoBehaviour c, System.Action action, float time, float repeatRate)
    {
        yield return new WaitForSeconds(time);
        while(true)
        {
            action();
            yield return new WaitForSeconds(repeatRate);
        }
    }

    public static Coroutine InvokeRepeating<Param>(this MonoBehaviour c, System.Action<Param> action, Param param, float time, float repeatRate)
    {
        return c.StartCoroutine(DoInvokeRepeating(c, action,param,time, repeatRate));
    }
    private static IEnumerator DoInvokeRepeating<Param>(MonoBehaviour c, System.Action<Param> action, Param param, float time, float repeatRate)
    {
        yield return new WaitForSeconds(time);
        while (true)
        {
            action(param);
            yield return new WaitForSeconds(repeatRate);
        }
    }


    public static Coroutine InvokeCoroutine(this MonoBehaviour c, System.Func<IEnumerator> coroutine, float delay)
    {
        return c.StartCoroutine(DoInvokeCoroutine(c, coroutine, delay));
    }
    /// <summary>
    /// The coroutine delegate is called only after the delay, and yielding the inner StartCoroutine
    /// keeps this outer coroutine running until the inner one finishes, so the returned Coroutine
    /// completes with it.
    /// </summary>
    private static IEnumerator DoInvokeCoroutine(MonoBehaviour c, System.Func<IEnumerator> coroutine, float delay)
    {
        yield return new WaitForSeconds(delay);
        yield return c.StartCoroutine(coroutine());
    }

    public static Coroutine InvokeCoroutine<Param>(this MonoBehaviour c, System.Func<Param,IEnumerator> coroutine,Param param, float delay)
    {
        return c.StartCoroutine(DoInvokeCoroutine(c, coroutine, param,delay));
    }
    private static IEnumerator DoInvokeCoroutine<Param>(MonoBehaviour c, System.Func<Param,IEnumerator> coroutine, Param param, float delay)
    {
        yield return new WaitForSeconds(delay);
        yield return c.StartCoroutine(coroutine(param));
    }
}
