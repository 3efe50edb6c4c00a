using System;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Threading;
using System.Windows.Forms;
#if !OPENTK_1
using OpenTK.Graphics.OpenGL4;
#else
using OpenTK.Graphics.OpenGL;
#endif
namespace talrovel
{
    public class DMDAsyncRequest
    {
        private const int BUFFER_SIZE = 1024;
        private int requestID = 0;
        private DMDAsyncRequestCallback callback = null;
        private bool forceCheck = false;

        public static bool IsLoading = false;

        public void Load(String url, int requestID, DMDAsyncRequestCallback callback, bool forceCheck)
        {
            if (IsLoading) return;
            this.forceCheck = forceCheck;

            IsLoading = true;
            evt.Reset();
            new Thread(() =>
            {
                this.callback = callback;
                this.requestID = requestID;
                Uri src = new Uri(url);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(src);
                request.Timeout = 5000; //ms
                request.ReadWriteTimeout = 5000; //ms
                request.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);

                RequestState rs = new RequestState();
                rs.Request = request; //give RequestState a request object

                request.BeginGetResponse(new AsyncCallback(RespCallback), rs);
                evt.WaitOne();
                IsLoading = false;
            }).Start();
        }
        
        private void RespCallback(IAsyncResult ar)
        {
            RequestState rs = (RequestState)ar.AsyncState;
            HttpWebRequest request = rs.Request;
            try
            {
                try
                {
                    HttpWebResponse resp = (HttpWebResponse)request.EndGetResponse(ar);
                    rs.ResponseStream = resp.GetResponseStream();
                    rs.ResponseStream.BeginRead(rs.BufferRead, 0, BUFFER_SIZE, new AsyncCallback(ReadCallBack), rs);
                }
                catch (Exception)
                {
                    //Request failed/timed out...
                    callback.onRequestFinished(false, forceCheck, requestID, new StringBuilder());
                }
            }
            finally
            {
                evt.Set();
            }
        }

        private void ReadCallBack(IAsyncResult asyncResult)
        {
            RequestState rs = (RequestState)asyncResult.AsyncState;
            int read;
            try
            {
                read = rs.ResponseStream.EndRead(asyncResult);
            }
            catch (Exception)
            {
                //Connection dropped/timed out while reading...
                callback.onRequestFinished(false, forceCheck, requestID, new StringBuilder());
                return;
            }
            //Read has returned data
            if (read > 0)
            {
                rs.RequestData.Append(Encoding.ASCII.GetString(rs.BufferRead, 0, read));
                rs.ResponseStream.BeginRead(rs.BufferRead, 0, BUFFER_SIZE, new AsyncCallback(ReadCallBack), rs);
            }
            else //No data, request is ready
            {
                rs.ResponseStream.Close();
                callback.onRequestFinished(true, forceCheck, requestID, rs.RequestData);
            }
        }
        private static ManualResetEvent evt = new ManualResetEvent(false);
    }
}
