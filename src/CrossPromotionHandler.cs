/*
 * Requests a cross-promotion offer each time the session count changes and announces it once its
 * image is ready. The request holds device, platform, bundle and session data as encrypted JSON in
 * a {"data": ...} envelope; the reply comes in the same envelope and decrypts into an app
 * description. That description's image is loaded from a PlayerPrefs cache or downloaded, after
 * which the offer is stored in the static Result and raised through OnCrossPromotionSuccess.
 * Requests wait until the advertising identifier callback has set advertisingId. SendClickToServer
 * posts a click action and then opens the promoted app's URL.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class CrossPromotionHandler : MonoBehaviour
{
    /// <summary>
    /// Raised only after an offer's image has loaded; each call gets its own result object,
    /// separate from Result.
    /// </summary>
    public delegate void CrossPromotionEvent(CrossPromotionResult result);
    public static event CrossPromotionEvent OnCrossPromotionSuccess;
    /// <summary>
    /// Request payload, turned into JSON and encrypted before sending.
    /// </summary>
    [System.Serializable]
    struct CrossPromotionGetData
    {
        public string udid;
        public string os;
        public string bundleId;
        public int sessionId;
        public string advertisingID;

        public CrossPromotionGetData(string udid, string advertisingID, string os, string bundleId, int sessionId)
        {
            this.udid = udid;
            this.os = os;
            this.bundleId = bundleId;
            this.sessionId = sessionId;
            this.advertisingID = advertisingID;
        }
    }

    /// <summary>
    /// Payload for an action; SendClickToServer sets type to "click".
    /// </summary>
    [System.Serializable]
    struct CrossPromotionPostData
    {
        public string udid;
        public string os;
        public string bundleId;
        public int sessionId;
        public string type;
        public string appBundleId;
        public string advertisingID;

        public CrossPromotionPostData(string udid, string advertisingID, string os, string bundleId, int sessionId, string type, string appBundleId)
        {
            this.udid = udid;
            this.os = os;
            this.bundleId = bundleId;
            this.sessionId = sessionId;
            this.type = type;
            this.appBundleId = appBundleId;
            this.advertisingID = advertisingID;
        }
    }

    /// <summary>
    /// Envelope used both ways: the encrypted string goes in data.
    /// </summary>
    [System.Serializable]
    private struct Data
    {
        public string data;
    }

    /// <summary>
    /// Decrypted reply; version becomes part of the image cache key.
    /// </summary>
    [System.Serializable]
    private class CrossPromotionServiceResult
    {
        public string imageUrl;
        public string appName;
        public string appUrl;
        public string appBundleId;
        public int version;
    }

    private const string crossPromotionURL = "http://promo-service.example";
    /// <summary>
    /// Static and filled in Awake; used by the WWW post in SendClickToServer.
    /// </summary>
    static Dictionary<string, string> headers = new Dictionary<string, string>();
    public void CrossPromotionSuccess(CrossPromotionResult result)
    {
        if (OnCrossPromotionSuccess != null)
        {
            OnCrossPromotionSuccess(result);
        }
    }
    /// <summary>
    /// Reset at the start of each request and set true only once an image is obtained.
    /// </summary>
    static bool crosspromoLoaded = false;
    public static bool CrosspromoLoaded { get => crosspromoLoaded; }

    static CrossPromotionResult result;
    /// <summary>
    /// Null means the identifier is not yet known and makes DataFromServer wait; an empty string
    /// means it is known to be unavailable.
    /// </summary>
    static string advertisingId = null;
    static string runtimePlatform;
    public static CrossPromotionResult Result { get => result; }

    void Awake()
    {
        advertisingId = null;
        headers["Content-Type"] = "application/json";
        runtimePlatform = Application.platform.ToString();
        // Where the identifier can't be asked for, no callback comes: the requests go without it.
        if (!UnityEngine.Application.RequestAdvertisingIdentifierAsync(HandleAdvertisingIdentifierCallback))
            advertisingId = string.Empty;
    }

    /// <summary>
    /// A null identifier becomes empty so a waiting request can go ahead.
    /// </summary>
    void HandleAdvertisingIdentifierCallback(string advertisingID, bool trackingEnabled, string errorMsg) {
		advertisingId = advertisingID;
		if (advertisingId == null) {
			advertisingId = string.Empty;
		}
	}

    void OnEnable()
    {
        Utils.OnSessionCountChanged += Handle_OnSessionCountChanged;
    }

    void OnDisable()
    {
        Utils.OnSessionCountChanged -= Handle_OnSessionCountChanged;
    }

    /// <summary>
    /// Stopping running coroutines cancels any request still in flight, so only the latest
    /// session's reply sets the result; the request times out after 5 seconds.
    /// </summary>
    void Handle_OnSessionCountChanged()
    {
        StopAllCoroutines();
        StartCoroutine(DataFromServer(5));
    }

    IEnumerator DataFromServer(int timeOut)
    {
        if (advertisingId == null)
            yield return new WaitUntil(() => advertisingId != null);

        // While the request runs, Result is null and CrosspromoLoaded is false.
        crosspromoLoaded = false;
        result = null;
        var data = JsonUtility.ToJson(new CrossPromotionGetData(SystemInfo.deviceUniqueIdentifier, advertisingId,
         runtimePlatform, UnityEngine.Application.identifier, Utils.instance.SessionCount));

        string dataJSON = "{\"data\":\"" + Security.EncryptStringAES(data) + "\"}";

        byte[] send_data = System.Text.Encoding.UTF8.GetBytes(dataJSON);
        using var request = new UnityWebRequest(crossPromotionURL + "/api/ads", "POST");
        request.uploadHandler = new UploadHandlerRaw(send_data);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");
        request.timeout = timeOut;
        yield return request.Send();
        // On a network error, empty reply or undecodable reply, Result stays null and no event is
        // raised.
        if (!string.IsNullOrEmpty(request.error))
        {
            Debug.Log("crosspromo error : " + request.error);
        }
        else if (!string.IsNullOrEmpty(request.downloadHandler.text))
        {
            CrossPromotionServiceResult cpsr = null;
            try
            {
                // Unwraps the envelope, decrypts its string and parses the app description; any
                // exception along the way is logged and leaves cpsr null.
                cpsr = JsonUtility.FromJson<CrossPromotionServiceResult>(Security.DecryptStringAES(JsonUtility.FromJson<Data>(request.downloadHandler.text).data));
            }
            catch (System.Exception e)
            {
                Debug.Log("crosspromo result error : " + e.Message);
            }

            if (cpsr != null)
            {
                // Waiting on the image coroutine keeps this request's lifetime tied to the
                // download, so StopAllCoroutines cancels both.
                yield return StartCoroutine(DownloadImageOrLoadFromCache(cpsr.imageUrl, cpsr.appBundleId, cpsr.version, texture =>
                {
                    if (texture != null)
                    {
                        crosspromoLoaded = true;
                        result = new CrossPromotionResult(cpsr.appName, cpsr.appUrl, cpsr.appBundleId, texture);
                        CrossPromotionSuccess(new CrossPromotionResult(cpsr.appName,
                                                cpsr.appUrl,
                                                cpsr.appBundleId,
                                                texture));
                    }
                }));
            }
        }
        else
        {
            Debug.Log("cross empty response");
        }

    }

    /// <summary>
    /// Keys combine bundle, image file name and version: bundle "com.a.b", url ".../banner.png" and
    /// version 3 give "com.a.b-banner-3", so a new version misses the cache and downloads again.
    /// </summary>
    public static IEnumerator DownloadImageOrLoadFromCache(string url, string bundleId, int version, System.Action<Texture2D> callback)
    {
        Texture2D texture = new Texture2D(2, 2);

        string key = bundleId + "-" + System.IO.Path.GetFileNameWithoutExtension(url) + "-" + version;

        if (PlayerPrefs.HasKey(key))
        {
            // LoadImage resizes the 2x2 placeholder to the decoded image's size.
            texture.LoadImage(System.Convert.FromBase64String(PlayerPrefs.GetString(key)));
            while (texture == null)
            {
                yield return 0;
            }
            callback(texture);
            yield break;
        }

        // The placeholder is only needed for a cached image.
        Destroy(texture);
        using WWW www = new WWW(url);

        yield return www;

        // A downloaded image is stored as base64 PNG under the key for later launches; on failure
        // the callback gets null.
        if (string.IsNullOrEmpty(www.error) && www.texture != null)
        {
            texture = www.texture;
            PlayerPrefs.SetString(key, System.Convert.ToBase64String(texture.EncodeToPNG()));

            callback(texture);
        }
        else
        {
            Debug.Log(www.error);
            callback(null);
        }
    }

    /// <summary>
    /// Posts the click and polls until it completes or timeOut seconds of frame time pass, then
    /// opens url in both cases, even if the post failed.
    /// </summary>
    public static IEnumerator SendClickToServer(string url, string appBundleId, float timeOut)
    {
        var data = JsonUtility.ToJson(new CrossPromotionPostData(SystemInfo.deviceUniqueIdentifier, advertisingId,
        runtimePlatform, UnityEngine.Application.identifier, Utils.instance.SessionCount, "click", appBundleId));

        string dataJSON = "{\"data\":\"" + Security.EncryptStringAES(data) + "\"}";

        byte[] send_data = System.Text.Encoding.UTF8.GetBytes(dataJSON);

        using WWW www = new WWW(crossPromotionURL + "/api/action", send_data, headers);
        float currentTime = 0;
        bool timedOut = false;
        while (!www.isDone)
        {
            // Time is summed from frame deltas: a timeOut of 2 at 60 frames per second gives up
            // after about 120 frames.
            currentTime += Time.deltaTime;
            yield return null;
            if (currentTime > timeOut)
            {
                timedOut = true;
                break;
            }
        }
        Application.OpenURL(url);
    }
}
