using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace WOK.Data
{
    public static class ExtenssionMethods
    {
        /// <summary>A coroutine that downloads an image; the callback gets null when it fails.</summary>
        public static IEnumerator GetRemoteTexture(this string url, Action<Texture2D> OnCompleted)
        {
            using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(url))
            {
                yield return request.SendWebRequest();
                OnCompleted?.Invoke(request.result == UnityWebRequest.Result.Success ? DownloadHandlerTexture.GetContent(request) : null);
            }
        }

        /// <summary>Reads an image file from persistentDataPath; null when missing or unreadable.</summary>
        public static void GetLocalTexture(this string fileName, Action<Texture2D> OnCompleted)
        {
            string path = Path.Combine(Application.persistentDataPath, fileName);
            Texture2D texture = new Texture2D(2, 2);
            OnCompleted?.Invoke(File.Exists(path) && texture.LoadImage(File.ReadAllBytes(path)) ? texture : null);
        }
    }
}
