using UnityEngine;

/// <summary>
/// Bridge to the Android host: calls a method of the current activity with a message.
/// </summary>
public class gmTerminator : MonoBehaviour
{
    public static gmTerminator gm;

    private void Awake()
    {
        gm = this;
    }

    public void gmst_sendMsgToAndroid(string method, string msg)
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        activity.Call(method, msg);
    }
}
