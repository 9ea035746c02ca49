/*
 * Runs a UnityWebRequest as a coroutine, with a per-attempt timeout and a limited number of
 * retries, and then reports back through a callback. Post and Get build Request, yield to
 * sendRequest, and then pass Request and UploadException to onFinished. The callback runs whether
 * the request finished, timed out on every attempt, or threw.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking; // for UnityWebRequest

namespace EasyFeedback
{
    public class AsyncWebRequest  {
        public float Timeout = 15;
        public int Attempts = 3;

        public UnityWebRequest Request;

        public Exception UploadException = null;

        private float elapsedTime;

        public AsyncWebRequest()
        {
        }
            
        public IEnumerator Post(string uri, WWWForm data, Action<UnityWebRequest, Exception> onFinished = null)
        {
            Request = UnityWebRequest.Post(uri, data);
            yield return sendRequest(() => UnityWebRequest.Post(uri, data));
            if (onFinished != null)
            {
                onFinished(Request, UploadException);
            }
        }

        public IEnumerator Get(string uri, Action<UnityWebRequest, Exception> onFinished = null)
        {
            Request = UnityWebRequest.Get(uri);
            yield return sendRequest(() => UnityWebRequest.Get(uri));
            if (onFinished != null)
            {
                onFinished(Request, UploadException);
            }
        }

        private IEnumerator sendRequest(Func<UnityWebRequest> newRequest)
        {
            // Attempts is decremented on the instance itself, so the default of 3 allows at most
            // three passes.
            while (Attempts > 0)
            {
                Attempts--;
                AsyncOperation op = null;
                try
                {
                    op = Request.Send();
                }
                catch (Exception ex)
                {
                    // A throw from Send ends every remaining attempt at once; the exception is
                    // kept for the callback and not rethrown.
                    UploadException = ex;
                    yield break;
                }

                elapsedTime = 0;
                while (!op.isDone && elapsedTime < Timeout)
                {
                    yield return new WaitForEndOfFrame();
                    // Unscaled time, so the timeout runs on while Time.timeScale is zero.
                    elapsedTime += Time.unscaledDeltaTime;
                }

                if (op.isDone)
                {
                    // Only a finished operation stops the loop; after a timeout a new request is
                    // sent while attempts remain.
                    yield break;
                }

                // A request is sent only once: the timed-out one is aborted, and the next attempt
                // sends a new one.
                Request.Abort();
                if (Attempts > 0)
                {
                    Request = newRequest();
                }
            }
        }
    }
}
