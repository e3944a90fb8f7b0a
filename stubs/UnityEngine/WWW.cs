// Stand-in for Unity's legacy WWW and WWWForm, handed on to the UnityWebRequest stand-in.
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, System.IDisposable
    {
        readonly UnityWebRequest m_Request;
        public WWW(string url)
        {
            m_Request = new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET, new DownloadHandlerBuffer(), null);
            m_Request.SendWebRequest();
        }
        public override bool keepWaiting => !m_Request.isDone;
        public byte[] bytes => m_Request.downloadHandler.data;
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                if (bytes == null || !t.LoadImage(bytes)) return new Texture2D(8, 8);
                return t;
            }
        }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, where Dispose releases the underlying web
        /// request.
        /// </summary>
        public void Dispose() { }
    }

    public class WWWForm
    {
        readonly string m_Boundary = "----WOKFormBoundary" + System.Guid.NewGuid().ToString("N");
        readonly MemoryStream m_Body = new MemoryStream();

        void Write(string s) { var b = Encoding.UTF8.GetBytes(s); m_Body.Write(b, 0, b.Length); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = "file.dat", string mimeType = "application/octet-stream")
        {
            Write($"--{m_Boundary}\r\nContent-Disposition: form-data; name=\"{fieldName}\"; filename=\"{fileName}\"\r\nContent-Type: {mimeType}\r\n\r\n");
            m_Body.Write(contents, 0, contents.Length);
            Write("\r\n");
        }

        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "multipart/form-data; boundary=" + m_Boundary };
        public byte[] data
        {
            get
            {
                var end = Encoding.UTF8.GetBytes($"--{m_Boundary}--\r\n");
                var all = m_Body.ToArray();
                var result = new byte[all.Length + end.Length];
                all.CopyTo(result, 0); end.CopyTo(result, all.Length);
                return result;
            }
        }
    }
}
