/*
 * Removes its game object timeToWait seconds after Start, using a coroutine that waits and then
 * destroys.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DestroyThis : MonoBehaviour
{
    public float timeToWait = 1 ;  
    void Start()
    {
        StartCoroutine(DestroySelf(timeToWait));
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    IEnumerator DestroySelf(float waitTime){
        // WaitForSeconds counts scaled time, so a lower Time.timeScale delays the destruction.
        yield return new WaitForSeconds(waitTime);
        Destroy(gameObject);
    }
}
