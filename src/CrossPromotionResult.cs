/*
 * Holds one app's name, URL, bundle identifier and texture, filled by the constructor and exposed
 * as public fields.
 */
using UnityEngine;

public class CrossPromotionResult
{
    public string appName;
    public string appUrl;
    public string appBundleId;
    public Texture2D texture;

    public CrossPromotionResult(string appName, string appUrl, string appBundleId, Texture2D texture)
    {
        this.appName = appName;
        this.appUrl = appUrl;
        this.appBundleId = appBundleId;
        this.texture = texture;
    }

}
