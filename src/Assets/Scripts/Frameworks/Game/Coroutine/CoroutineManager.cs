/*
 * Forwards coroutines to the base class's StartCoroutine so that callers can run them on this
 * object.
 */
using System.Collections;
using UnityEngine;

public class CoroutineManager : Base,IManager
{
    private void Start()
    {

    }

    private void Update()
    {
        
    }

    public void StartCoroutine(IEnumerator coroutine)
    {
        base.StartCoroutine(coroutine);
    }
}
