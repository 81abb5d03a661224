// Stand-ins for the analytics, sharing and recording plug-ins: they log, and there is no network, share sheet or recorder here.
using UnityEngine;

namespace GoogleAnalytics
{
    /// <summary>Logs each hit.</summary>
    public static class Client
    {
        public static void SendScreenHit(string screenName) { Hit("screen " + screenName); }

        public static void SendEventHit(string category, string action, string label, long value, bool nonInteraction)
        {
            Hit("event " + category + "/" + action + "/" + label + "/" + value + (nonInteraction ? " (non-interaction)" : ""));
        }

        private static void Hit(string hit)
        {
            Debug.Log("GoogleAnalytics: " + hit);
        }
    }
}

public static class UM_ShareUtility
{
    public static void TwitterShare(string text, Texture2D image) { Share("Twitter", text, image); }
    public static void FacebookShare(string text, Texture2D image) { Share("Facebook", text, image); }
    public static void ShareMedia(string caption, string text, Texture2D image) { Share("media (" + caption + ")", text, image); }

    private static void Share(string where, string text, Texture2D image)
    {
        Debug.Log("Share to " + where + ": " + text + (image ? " with an image" : "") + "; there is no share sheet here");
    }
}

public static class Everyplay
{
    /// <summary>
    /// This stub always returns false. The Everyplay plugin instead reports whether the device can
    /// record.
    /// </summary>
    public static bool IsRecordingSupported() { return false; }
    public static void PlayLastRecording() { }
}
