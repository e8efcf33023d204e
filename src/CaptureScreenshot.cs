/*
 * Captures the screen into a texture and builds a copy with an icon blended into it. At start a
 * coroutine scales the icon, its padding and the portrait background by the ratio of screen width
 * to the canvas scaler's reference width, then sets isDone. TakeScreenshot captures the finished
 * frame and sets isDone again once done; CreateScreenshotwithLogo then uses that capture and
 * destroys it. All rescaling goes through ScaledTexture, which draws the source into a temporary
 * render texture on the GPU and reads it back.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public class CaptureScreenshot : MonoBehaviour
{
    /// <summary>
    /// The first instance to wake is kept; any later one destroys its GameObject.
    /// </summary>
    public static CaptureScreenshot instance;

    /// <summary>
    /// Its reference width is the base for the scale factor applied in starter.
    /// </summary>
    public CanvasScaler cs;
    public Texture2D iconTexture;
    public Texture2D portraitBackground;
    public int iconPaddingX;
    public int iconPaddingY;
    public Texture2D ScreenshotWithLogoTexture { get { return screenshotWithLogoTexture; } }
    public Texture2D ScreenshotTexture { get { return screenshotTexture; } }
    private Texture2D screenshotWithLogoTexture;
    private Texture2D screenshotTexture;    
    /// <summary>
    /// Set true by starter after the assets are scaled, false when a capture starts, and true again
    /// when the capture is read.
    /// </summary>
    public bool isDone = false;
    /// <summary>
    /// Created in each GPUScale call and destroyed by ScaledTexture after the read.
    /// </summary>
    private RenderTexture rtt;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;

        }
        else
        {
            Destroy(gameObject);
        }
        StartCoroutine(starter());
    }

    IEnumerator starter()
    {

        yield return new WaitForSeconds(0.1f);
        // Screen.width is an int and the reference width a float, so this divides as float: 1080 /
        // 720 gives 1.5, so a padding of 20 becomes 30 and a 100x50 icon becomes 150x75.
        float coef = Screen.width / cs.referenceResolution.x;
        iconPaddingX = (int)(iconPaddingX * coef);
        iconPaddingY = (int)(iconPaddingY * coef);

        int w = iconTexture.width;
        int h = iconTexture.height;
        // isAsset true leaves the source texture alive and gives an ARGB32 result, so the icon
        // keeps the alpha used for blending.
        iconTexture = ScaledTexture(iconTexture, (int)(w * coef), (int)(h * coef), FilterMode.Bilinear, true);

        w = portraitBackground.width;
        h = portraitBackground.height;
        portraitBackground = ScaledTexture(portraitBackground, (int)(w * coef), (int)(h * coef), FilterMode.Bilinear, true);

        isDone = true;

        Resources.UnloadUnusedAssets();

    }

    /// <summary>
    /// Frees both capture textures and asks Unity to unload assets nothing references.
    /// </summary>
    public void ClearScreenshots()
    {
        Destroy(screenshotTexture);
        Destroy(screenshotWithLogoTexture);
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Needs a capture from TakeScreenshot and the scaled assets from starter; afterwards
    /// screenshotTexture is destroyed, so another capture is needed before calling it again.
    /// </summary>
    public void CreateScreenshotwithLogo()
    {
        if (screenshotWithLogoTexture != null)
        {
            Destroy(screenshotWithLogoTexture);
        }

        int screenWidth = Screen.width;
        int screenHeight = Screen.height;

        if (GameManager.Instance.orientationType == GameManager.OrientationType.PORTRAIT)
        {
            screenshotWithLogoTexture = new Texture2D(portraitBackground.width, portraitBackground.height, TextureFormat.RGB24, false);
            screenshotWithLogoTexture.SetPixels(portraitBackground.GetPixels());

            // Scales the capture to the background's height with the screen's aspect ratio: a
            // 1080x2340 screen on a 1080x1920 background gives width 1920*1080/2340 = 886, placed
            // at x = (1080-886)/2 = 97.
            screenshotTexture = ScaledTexture(screenshotTexture, (int)(((float)portraitBackground.height * (float)screenWidth) / screenHeight), portraitBackground.height, FilterMode.Bilinear);
            screenshotWithLogoTexture.SetPixels((portraitBackground.width - screenshotTexture.width) / 2, 0, screenshotTexture.width, screenshotTexture.height, screenshotTexture.GetPixels());

        }
        else
        {
            screenshotWithLogoTexture = new Texture2D(screenshotTexture.width, screenshotTexture.height, TextureFormat.RGB24, false);
            screenshotWithLogoTexture.SetPixels(screenshotTexture.GetPixels());
        }

        Destroy(screenshotTexture);

        // Pixel positions count from the bottom-left, so the padding offsets the icon from that
        // corner; each pixel moves toward the icon's colour by the icon's alpha.
        for (int i = 0, iconWidth = iconTexture.width; i < iconWidth; i++)
        {
            for (int j = 0, iconHeight = iconTexture.height; j < iconHeight; j++)
            {
                screenshotWithLogoTexture.SetPixel(iconPaddingX + i, iconPaddingY + j, Color.Lerp(screenshotWithLogoTexture.GetPixel(iconPaddingX + i, iconPaddingY + j), iconTexture.GetPixel(i, j), iconTexture.GetPixel(i, j).a));
            }
        }

        // Uploads the pixel changes made with SetPixels and SetPixel to the GPU.
        screenshotWithLogoTexture.Apply();
    }

    public void TakeScreenshot()
    {
        isDone = false;
        StartCoroutine(TakeScreenshotCoroutine());
    }

    public IEnumerator TakeScreenshotCoroutine()
    {
        // Waiting for the end of the frame lets ReadPixels read the fully rendered frame.
        yield return new WaitForEndOfFrame();
        if (screenshotTexture != null)
        {
            Destroy(screenshotTexture);
        }
        int screenWidth = Screen.width;
        int screenHeight = Screen.height;

        screenshotTexture = new Texture2D(screenWidth, screenHeight, TextureFormat.RGB24, false);
        screenshotTexture.ReadPixels(new Rect(0, 0, screenWidth, screenHeight), 0, 0);
        screenshotTexture.Apply();

        isDone = true;
    }

    /// <summary>
    /// Returns a new width x height copy of src; a non-asset src is destroyed, so callers must
    /// replace their reference with the result.
    /// </summary>
    public Texture2D ScaledTexture(Texture2D src, int width, int height, FilterMode mode = FilterMode.Bilinear, bool isAsset = false)
    {
        Rect texR = new Rect(0, 0, width, height);
        GPUScale(src, width, height, mode);

        Texture2D result;
        if (isAsset)
        {
            result = new Texture2D(width, height, TextureFormat.ARGB32, true);
        }
        else
        {
            result = new Texture2D(width, height, src.format, true);
        }

        result.Resize(width, height);

        // Reads from the active render target, which GPUScale set to rtt with the scaled image.
        result.ReadPixels(texR, 0, 0, true);

        if (!isAsset)
        {
            Destroy(src);
        }

        // The render target is released before destroying rtt so nothing still points at it.
        RenderTexture.active = null;
        Destroy(rtt);

        return result;
    }

    /// <summary>
    /// Leaves rtt as the active render target holding src stretched over its whole area.
    /// </summary>
    private void GPUScale(Texture2D src, int width, int height, FilterMode fmode)
    {
        src.filterMode = fmode;
        src.Apply(true);

        rtt = new RenderTexture(width, height, 32);
        Graphics.SetRenderTarget(rtt);
        // Maps the unit square onto the full target with y running top to bottom, so the 0–1 rect
        // below covers every pixel.
        GL.LoadPixelMatrix(0, 1, 1, 0);
        // Starts from transparent black so any alpha in src shows through in the result.
        GL.Clear(true, true, new Color(0, 0, 0, 0));
        Graphics.DrawTexture(new Rect(0, 0, 1, 1), src);
    }

}
