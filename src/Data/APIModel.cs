using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using WOK;
using WOK.Data;

/// <summary>
/// The backend client: one method per call, JSON over UnityWebRequest in a coroutine. The bearer
/// token is kept in PlayerPrefs under Constant.AccessToken; a failure passes on the server's
/// message, or the transport error when there is none.
/// </summary>
public partial class APIModel : MonoBehaviour
{
    public string BaseUrl { get { return Constant.BaseUrl + "api/v2/"; } }

    /// <summary>
    /// The envelope of every answer: a message, the data and, for lists, the paging.
    /// </summary>
    public class Response<T>
    {
        public string Message;
        public T ResponseData;
        public Pagination Pagination;
    }

    void Get<T>(string path, Action<T> OnSuccess, Action<string> OnFailed)
    {
        Send("GET", path, null, OnSuccess, OnFailed);
    }

    void Send<T>(string method, string path, object body, Action<T> OnSuccess, Action<string> OnFailed)
    {
        byte[] data = body == null ? null : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
        StartCoroutine(SendRequest(method, path, data, "application/json", OnSuccess, OnFailed));
    }

    void Upload<T>(string path, WWWForm form, Action<T> OnSuccess, Action<string> OnFailed)
    {
        StartCoroutine(SendRequest("POST", path, form.data, form.headers["Content-Type"], OnSuccess, OnFailed));
    }

    IEnumerator SendRequest<T>(string method, string path, byte[] body, string contentType, Action<T> OnSuccess, Action<string> OnFailed)
    {
        using (UnityWebRequest request = new UnityWebRequest(BaseUrl + path, method, new DownloadHandlerBuffer(), body == null ? null : new UploadHandlerRaw(body)))
        {
            if (body != null)
            {
                request.SetRequestHeader("Content-Type", contentType);
            }
            if (PlayerPrefs.HasKey(Constant.AccessToken))
            {
                request.SetRequestHeader("Authorization", "Bearer " + PlayerPrefs.GetString(Constant.AccessToken));
            }

            yield return request.SendWebRequest();

            string text = request.downloadHandler.text;
            if (request.result != UnityWebRequest.Result.Success)
            {
                OnFailed?.Invoke(ServerMessage(text) ?? request.error);
                yield break;
            }

            T response;
            try
            {
                response = JsonConvert.DeserializeObject<T>(text);
            }
            catch (JsonException e)
            {
                OnFailed?.Invoke(e.Message);
                yield break;
            }
            OnSuccess?.Invoke(response);
        }
    }

    static string ServerMessage(string text)
    {
        try
        {
            return string.IsNullOrEmpty(text) ? null : (string)JObject.Parse(text)["Message"];
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// A query string from the public fields of a request that are set.
    /// </summary>
    static string Query(object request)
    {
        var parts = new List<string>();
        foreach (var pair in JObject.FromObject(request))
        {
            if (pair.Value.Type == JTokenType.Null)
            {
                continue;
            }
            string value = pair.Value.Type == JTokenType.Array ? string.Join(",", pair.Value.Values<string>()) : pair.Value.ToString();
            parts.Add(pair.Key + "=" + Uri.EscapeDataString(value));
        }
        return parts.Count == 0 ? "" : "?" + string.Join("&", parts);
    }
}
