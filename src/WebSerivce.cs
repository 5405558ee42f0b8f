/*
 * LoadTexture returns a promise at once and runs a coroutine on this component that waits for the
 * download. The coroutine then rejects the promise with the error text or resolves it with the
 * texture.
 */
using RSG;
using System;
using System.Collections;
using UnityEngine;



public class WebSerivce : MonoBehaviour
{
    void Awake()
    {

    }

    public Promise<Texture2D> LoadTexture(string url)
    {
        var promise = new Promise<Texture2D>();
        StartCoroutine(LoadTextureRoutine(url, promise));
        return promise;
    }

    private IEnumerator LoadTextureRoutine(string url, Promise<Texture2D> promise)
    {
        WWW www = new WWW(url);
        yield return www;
        if(www.error != null)
        {
            promise.Reject(new Exception(www.error));
        }
        else
        {
            promise.Resolve(www.texture);
        }
    }
}
