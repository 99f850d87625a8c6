/*
 * Sends two JSON PUT requests to an invite service from coroutines on this MonoBehaviour: one
 * fetches an invite code for a user id, the other submits a code for a user id. Each public method
 * starts a coroutine that builds the body and headers, then yields to RequestWithTimeout, which
 * polls once per frame and raises a timeout flag through a closure. The coroutine then calls the
 * optional callback exactly once: with the result and a null error, or with null or false and
 * either "timeout" or the request's error text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

public class InviteRequestsMB : MonoBehaviour
{
    /// <summary>
    /// Wall-clock limit that RequestWithTimeout applies to each request sent by either method.
    /// </summary>
    public readonly TimeSpan TimeOut = TimeSpan.FromSeconds(5);
    
    /// <summary>
    /// The returned Coroutine lets a caller yield until the callback has fired.
    /// </summary>
    public Coroutine RequestInvite(string uid, Action<InviteCodeData, string> callback = null)
    {
        return StartCoroutine(RequestInviteCoroutine(uid, callback));
    }
    
    public Coroutine SubmitInvite(string uid, string code, Action<bool, string> callback = null)
    {
        return StartCoroutine(SubmitInviteCoroutine(uid, code, callback));
    }

    private IEnumerator RequestInviteCoroutine(string uid, Action<InviteCodeData, string> callback)
    {
        var jsonString = JsonConvert.SerializeObject(new Dictionary<string, object>{{"uid", uid}}, Formatting.None);
        Debug.Log("Request: " + jsonString);
        var request = UnityWebRequest.Put("https://api.invites.example/v1/invite.json", jsonString);
        request.SetRequestHeader("Accept", "application/json");
        request.SetRequestHeader("Content-Type", "application/json");
        request.SetRequestHeader("api-key", "<API_KEY>");

        // The lambda sets this local flag. RequestWithTimeout ends the same way whether it
        // finished or timed out, so the flag is the only way to tell the two apart.
        var timeout = false;
        yield return RequestWithTimeout(request, () => { timeout = true; });

        // Checked before the error fields because a timed-out request may still be unfinished.
        if (timeout)
        {
            Debug.Log("Response: timeout");            
            callback?.Invoke(null, "timeout");
            yield break;
        }

        // Network failures and HTTP error statuses both report the request's error text.
        if (request.isNetworkError || request.isHttpError)
        {
            Debug.Log("Response: " + request.error);            
            callback?.Invoke(null, request.error);
            yield break;            
        }
        
        Debug.Log("Response: " + request.downloadHandler.text);
        var invitedInfo = JsonConvert.DeserializeObject<InviteCodeData>(request.downloadHandler.text);
        callback?.Invoke(invitedInfo, null);
    }

    private IEnumerator SubmitInviteCoroutine(string uid, string code, Action<bool, string> callback)
    {
        var jsonString = JsonConvert.SerializeObject(new Dictionary<string, object>
        {
            {"uid", uid},
            {"secret", code}
        }, Formatting.None);
        
        Debug.Log("Request: " + jsonString);
        var request = UnityWebRequest.Put("https://api.invites.example/v1/activate.json", jsonString);
        request.SetRequestHeader("Accept", "application/json");
        request.SetRequestHeader("Content-Type", "application/json");
        request.SetRequestHeader("api-key", "<API_KEY>");


        var timeout = false;
        yield return RequestWithTimeout(request, () => { timeout = true; });

        if (timeout)
        {
            Debug.Log("Response: timeout");
            callback?.Invoke(false, "timeout");
            yield break;
        }

        if (request.isNetworkError || request.isHttpError)
        {
            Debug.Log("Response: " + request.error);
            callback?.Invoke(false, request.error);
            yield break;            
        }
        
        Debug.Log("Response: " + request.downloadHandler.text);
        // Newtonsoft boxes JSON true or false as bool, so the cast below works only when
        // "activate" is a JSON boolean. A missing key throws before the callback runs.
        var dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(request.downloadHandler.text);
        callback?.Invoke((bool)dict["activate"], null);
    }
    
    /// <summary>
    /// Compares DateTime.Now against the send time on every frame. For example, if a frame lands
    /// 5.02 seconds after sending, the difference exceeds TimeOut, so the callback fires and the
    /// loop ends. If the operation finishes first, the loop exits without calling the callback.
    /// </summary>
    private IEnumerator RequestWithTimeout(UnityWebRequest request, Action timeoutCallback)
    {
        var requestOperation = request.SendWebRequest();
        var timeStamp = DateTime.Now;
        while (!requestOperation.isDone)
        {
            if (DateTime.Now - timeStamp > TimeOut)
            {
                timeoutCallback?.Invoke();
                yield break;
            }
            // Waits one frame before polling again.
            yield return null;
        }
    }
}
