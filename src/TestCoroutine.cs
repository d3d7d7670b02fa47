/*
 * Checks the ordering of nested coroutines by logging tick stamps: TestA waits on TestB and then
 * TestC, each of which pauses until the end of a frame.
 */
using UnityEngine;
using System.Collections;

public class TestCoroutine : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {

        StartCoroutine(TestA());
        // This runs right after TestA logs "TestA 1" and TestB logs "TestB 1", so both stop and no
        // later lines print.
        StopAllCoroutines();
    }
    
    // Update is called once per frame
    void Update ()
    {
    }

    IEnumerator TestA()
    {
        Debug.Log("TestA 1 " + System.DateTime.Now.Ticks);
        yield return StartCoroutine(TestB());
        Debug.Log("TestA 2 " + System.DateTime.Now.Ticks);
        yield return StartCoroutine(TestC());
        Debug.Log("TestA 3 " + System.DateTime.Now.Ticks);

    }

    IEnumerator TestB()
    {
        Debug.Log("TestB 1 " + System.DateTime.Now.Ticks);
        yield return new WaitForEndOfFrame();
        Debug.Log("TestB 2 " + System.DateTime.Now.Ticks);
    }

    IEnumerator TestC()
    {
        Debug.Log("TestC 1 " + System.DateTime.Now.Ticks);
        yield return new WaitForEndOfFrame();
        Debug.Log("TestC 2 " + System.DateTime.Now.Ticks);
    }
}
