/*
 * Coroutines that send a request to an endpoint looked up by name through NetworkModel.Instance,
 * wait for it to finish, and report through optional callbacks. Post sends form fields and, on
 * success, parses the response text as JSON and loads it into AppModel.Instance before calling
 * onDone. GetImage fetches by name and passes either the finished request or its error text, each
 * with the name. Each does nothing until run as a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using UnityEngine.Networking;

class EasyRequest
{
    public EasyRequest()
    {
        
    }

    public static IEnumerator Post(string action, WWWForm formData, System.Action<Dictionary<string, object>> onDone = null, System.Action<UnityWebRequest> onError = null) {
        string endpoint = NetworkModel.Instance.getEndpoint(action);
        UnityWebRequest req = UnityWebRequest.Post(endpoint, formData);
        yield return req.SendWebRequest();
        
        // Network-level failures and HTTP error statuses take this branch; anything else
        // goes to the success path and gets parsed as JSON.
        if(req.isNetworkError || req.isHttpError) {
            Debug.Log("Got Error: " + req.error);
            if(onError != null) {
                onError(req);
            }
        } else {
            // If the response text is not a JSON object, the `as` cast gives null, and that null
            // still reaches loadFromJson and onDone.
            Dictionary<string, object> dict = Json.Deserialize(req.downloadHandler.text) as Dictionary<string, object>;
            AppModel.Instance.loadFromJson(dict);
            if(onDone != null) {
                onDone(dict);
            }
        }
    }

    public static IEnumerator GetImage(string name, System.Action<WWW, string> onDone = null, System.Action<string, string> onError = null) {
        string endpoint = NetworkModel.Instance.getImgEndpoint(name);
        WWW req = new WWW(endpoint);
        yield return req;

        if(req.error != null) {
            Debug.Log("Got Error: " + req.error);
            if(onError != null) {
                onError(req.error, name);
            }
        } else {
            if(onDone != null) {
                onDone(req, name);
            }
        }
    }
}
