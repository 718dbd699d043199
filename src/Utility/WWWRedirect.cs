using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/*
   WWW method has cookie issue.  eg. when we use POST. www get the headers and cookie information from the 
   first page even 302 redirect pages (reload themselves with GET method) contain cookie.

   This class handles all the redirecting (3XX) pages manually. This class will chase pages until there is
   no more Location header in returned www. 
*/
public class WWWRedirect : MonoBehaviour
{
    class RedirectInfo
    {
        public YieldInstruction routine;
        public LinkedList<Action<WWW>> callbackList = new LinkedList<Action<WWW>>();
    }

    static WWWRedirect instance = null;
    static GameObject obj = null;
    static Dictionary<string, RedirectInfo> requestList = new Dictionary<string, RedirectInfo>();

    public static GameObject Obj
    {
        get
        {
            if (obj == null)
            {
                obj = GameObject.Find("WWWRedirect");
                if (obj == null)
                {
                    obj = new GameObject("WWWRedirect");
                }
            }
            return obj;
        }
    }

    public static WWWRedirect Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Obj.GetComponent<WWWRedirect>();
                if (instance == null)
                {
                    instance = Obj.AddComponent<WWWRedirect>();
                }
            }
            return instance;
        }
    }

    public static YieldInstruction requestURL(string url, Action<WWW> callback = null)
    {
        RedirectInfo routineCallback = null;
        if (requestList.ContainsKey(url))
        {
            // http request is already processing
            routineCallback = requestList[url];
        }
        else
        {
            routineCallback = new RedirectInfo();
            requestList.Remove( url );
            requestList.Add(url, routineCallback);
        }

        if (callback != null)
        {
            routineCallback.callbackList.AddLast(callback);
        }

        // The fetch starts only once per entry, and later callers just add their callbacks.
        if (routineCallback.routine == null)
        {
            routineCallback.routine = Instance.StartCoroutine(Instance.requestRoutine(url));
        }
        return routineCallback.routine;
    }

    private IEnumerator requestRoutine(string url)
    {
        WWW request = new WWW(url);
        while ( true )
        {
            yield return request;
            
            // Any response with a LOCATION header is followed, whatever its status. Relative
            // locations resolve against the current request URL.
            if (request.responseHeaders.ContainsKey("LOCATION"))
            {
                string location = new Uri(new Uri(request.url), request.responseHeaders["LOCATION"]).AbsoluteUri;
                // The previous WWW is disposed before the next hop begins.
                request.Dispose();
                request = new WWW( location);
            }else{
                // Callbacks run in the order they were added, including any added while the loop
                // is running.
                while (requestList[url].callbackList.Count > 0)
                {
                    requestList[url].callbackList.First.Value(request);
                    requestList[url].callbackList.RemoveFirst();
                }
                // After removal, a later request for this url starts a fresh fetch.
                requestList.Remove(url);
                break;                
            }
        }
    }
}
