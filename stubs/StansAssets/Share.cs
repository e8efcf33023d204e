// Stand-in for Stan's share utility and native preloader popup: what was shared and the popup's state.
using System.Collections.Generic;
using StandIn;
using UnityEngine;

public static class UM_ShareUtility
{
    /// <summary>
    /// Shares are only recorded; no share dialog opens here.
    /// </summary>
    public static void FacebookShare(string message, Texture2D texture)
    {
        ShareHost.Shares.Add(("Facebook", null, message, texture));
    }

    public static void TwitterShare(string status, Texture2D texture)
    {
        ShareHost.Shares.Add(("Twitter", null, status, texture));
    }

    public static void ShareMedia(string caption, string message)
    {
        ShareHost.Shares.Add(("Media", caption, message, null));
    }
}

public static class MNP
{
    /// <summary>
    /// Title and message are dropped.
    /// </summary>
    public static void ShowPreloader(string title, string message)
    {
        ShareHost.PreloaderVisible = true;
        ShareHost.PreloaderShowCount++;
    }

    public static void HidePreloader()
    {
        ShareHost.PreloaderVisible = false;
    }
}

namespace StandIn
{
    public static class ShareHost
    {
        public static readonly List<(string Kind, string Subject, string Message, Texture2D Texture)> Shares = new List<(string, string, string, Texture2D)>();
        public static bool PreloaderVisible;
        public static int PreloaderShowCount;

        public static void Reset()
        {
            Shares.Clear();
            PreloaderVisible = false;
            PreloaderShowCount = 0;
        }
    }
}
