using System;

public class RequestUtility : SingletonMono<RequestUtility>
{
    public string baseUrl;

    public void sendGetReqeust(string url, Action<string> callback) { }
}
