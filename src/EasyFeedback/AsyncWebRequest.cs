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
            yield return sendRequest();
            if (onFinished != null)
            {
                onFinished(Request, UploadException);
            }
        }

        public IEnumerator Get(string uri, Action<UnityWebRequest, Exception> onFinished = null)
        {
            Request = UnityWebRequest.Get(uri);
            yield return sendRequest();
            if (onFinished != null)
            {
                onFinished(Request, UploadException);
            }
        }

        private IEnumerator sendRequest()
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
                    // Time.deltaTime is scaled game time, so the timeout stretches or halts with
                    // Time.timeScale.
                    elapsedTime += Time.deltaTime;
                }

                if (op.isDone)
                {
                    // Only a finished operation stops the loop; after a timeout the request is
                    // sent again while attempts remain.
                    yield break;
                }
            }
        }
    }
}
