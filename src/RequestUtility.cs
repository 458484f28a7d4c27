using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Calls the game's server at baseUrl (set from GAME_SERVER_URL by the player). The callback gets
/// the answer's text on success only; a failure is logged.
/// </summary>
public class RequestUtility : SingletonMono<RequestUtility>
{
    public string baseUrl;

    public void sendGetReqeust(string url, Action<string> callback)
    {
        StartCoroutine(Send(UnityWebRequest.Get(baseUrl + url), callback));
    }

    public void sendPostRequest(string url, WWWForm form, Action<string> callback)
    {
        StartCoroutine(Send(UnityWebRequest.Post(baseUrl + url, form), callback));
    }

    IEnumerator Send(UnityWebRequest www, Action<string> callback)
    {
        yield return www.SendWebRequest();
        if (www.result != UnityWebRequest.Result.Success)
        {
            Debug.Log("请求失败: " + www.error);
        }
        else
        {
            callback?.Invoke(www.downloadHandler.text);
        }
    }
}
