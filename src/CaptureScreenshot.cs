/*
 * Captures the screen or an off-screen render into Texture2D objects held by one shared instance.
 * Each public Take method starts a coroutine that destroys the previous texture of its kind and
 * waits for the end of the frame. It then reads pixels either from a centred crop of the screen or
 * from capturedTexture after the secondary camera renders. The logo variant blends into its crop
 * an icon that Awake rescales and transposes into column arrays. ScaledTexture depends on GPUScale
 * leaving its RenderTexture as the active target, then reads it and destroys it, so the two must
 * run in that order.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CaptureScreenshot : MonoBehaviour
{
    /// <summary>
    /// Holds the first instance to wake; any later copy destroys its own GameObject.
    /// </summary>
    public static CaptureScreenshot instance;
    [SerializeField]
    private Camera secondaryCamera;
    [SerializeField]
    private RenderTexture capturedTexture;
    [SerializeField]
    public GameObject screenshotCanvasObject;
    public SkinshotCanvas skinshotCanvas;
    public CanvasScaler cs;

    public Texture2D iconTexture;
    public int paddingX;
    public int paddingY;

    public RawImage ScreenshotBackgrounRawImage;

    private Texture2D screenshotWithLogoTexture;
    private Texture2D screenshotTexture;
    private Texture2D skinShotTexture;
    private Texture2D screenshotWithScoreboardTexture;

    public Texture2D ScreenshotWithLogoTexture { get { return screenshotWithLogoTexture; } }
    public Texture2D ScreenshotTexture { get { return screenshotTexture; } }
    public Texture2D SkinShotTexture { get { return skinShotTexture; } }
    public Texture2D ScreenshotWithScoreboardTexture { get { return screenshotWithScoreboardTexture; } }

    /// <summary>
    /// Icon pixels indexed [x][y] after the scaled icon is transposed in Awake; read only by the
    /// logo capture.
    /// </summary>
    private Color[][] iconPixels;
    private void Awake()
    {
        if (instance == null) instance = this;
        else Destroy(gameObject);

        // Padding and the icon are scaled by screen width over the canvas reference width; e.g. a
        // 1080-wide screen with a 540 reference gives scale 2, so paddingX 10 becomes 20.
        float scale = Screen.width / cs.referenceResolution.x;
        paddingX = (int)(paddingX * scale);
        paddingY = (int)(paddingY * scale);

        // Lowers the icon's vertical offset by a fifth of the screen height, e.g. by 384 on a
        // 1920-high screen, after the scaling above.
        paddingY -= Screen.height / 5;

        int iconWidth = iconTexture.width;
        int iconHeight = iconTexture.height;
        iconTexture = ScaledTexture(iconTexture, (int)(iconWidth * scale), (int)(iconHeight * scale), FilterMode.Trilinear);

        // GetPixels returns rows bottom-up, so pixel (x, y) sits at x + y * width; e.g. on a
        // 4-wide icon, (1, 2) is entry 9. The loops copy each column into its own array.
        Color[] icpx = iconTexture.GetPixels();
        iconPixels = new Color[iconTexture.width][];

        for (int i = 0; i < iconTexture.width; i++)
        {
            iconPixels[i] = new Color[iconTexture.height];
            for (int j = 0; j < iconTexture.height; j++)
            {
                iconPixels[i][j] = icpx[i + j * iconTexture.width];
            }
        }
    }

    public void TakeScreenshotWithLogo()
    {
        StartCoroutine(TakeScreenshotWithLogoCoroutine());
    }

    public IEnumerator TakeScreenshotWithLogoCoroutine()
    {
        if (screenshotWithLogoTexture != null) Destroy(screenshotWithLogoTexture);

        // Waiting for the end of the frame lets ReadPixels copy the fully drawn frame from the
        // screen.
        yield return new WaitForEndOfFrame();

        int height = Screen.height;
        // The crop is 4:5 at full screen height; e.g. 1920 high gives width 384 * 4 = 1536, and on
        // a 1080-wide screen it falls back to 1080 by 1350.
        int width = (height / 5) * 4;
        // A screen narrower than the 4:5 width gives its own width to the crop, which keeps its
        // shape and is centred, so the read rectangle stays on the screen.
        if (width > Screen.width)
        {
            width = (Screen.width / 4) * 4;
            height = (width / 4) * 5;
        }
        // gap and the vertical offset centre the crop on the screen.
        int gap = (Screen.width - width) / 2;
        screenshotWithLogoTexture = new Texture2D(width, height, TextureFormat.RGB24, false);
        screenshotWithLogoTexture.ReadPixels(new Rect(gap, (Screen.height - height) / 2, width, height), 0, 0);

        int i = 0, j = 0;
        // iconGap centres the icon horizontally; vertically it starts paddingY rows up from the
        // crop's bottom edge, since texture y grows upward.
        int iconGap = (width - iconPixels.Length) / 2;
        for (i = 0; i < iconPixels.Length; i++)
        {
            for (j = 0; j < iconPixels[i].Length; j++)
            {
                // Blends by the icon pixel's alpha: 0 keeps the screenshot pixel, 1 replaces it
                // with the icon colour.
                screenshotWithLogoTexture.SetPixel(iconGap + i, paddingY + j,
                Color.Lerp(screenshotWithLogoTexture.GetPixel(iconGap + i, paddingY + j), iconPixels[i][j], iconPixels[i][j].a));
            }
        }
        // Apply uploads all SetPixel changes in one step, so it comes after the loop.
        screenshotWithLogoTexture.Apply();
    }

    public void TakeScreenshot()
    {
        StartCoroutine(TakeScreenshotCoroutine());
    }
    public IEnumerator TakeScreenshotCoroutine()
    {
        if (screenshotTexture != null) Destroy(screenshotTexture);

        yield return new WaitForEndOfFrame();

        int height = Screen.height;
        // (height / 5) * 5 rounds the height down to a multiple of 5, giving a square crop of at
        // most the screen height; a narrower screen gives the square its width, centred.
        int width = (height / 5) * 5;
        if (width > Screen.width)
        {
            // E.g. a 1080x1920 screen gives 1920 > 1080, so the square becomes 1080 and is read
            // from 420 rows up.
            width = height = Screen.width;
        }
        int gap = (Screen.width - width) / 2;
        screenshotTexture = new Texture2D(width, height, TextureFormat.RGB24, false);
        screenshotTexture.ReadPixels(new Rect(gap, (Screen.height - height) / 2, width, height), 0, 0);

        screenshotTexture.Apply();
        // The finished square also becomes the background shown by the RawImage.
        ScreenshotBackgrounRawImage.texture = screenshotTexture;
    }

    public void TakeSkinShoot(int skinIndex, System.Action onComplete)
    {
        StartCoroutine(TakeSkinShootCoroutine(skinIndex, onComplete));
    }
    public IEnumerator TakeSkinShootCoroutine(int skinIndex, System.Action onComplete)
    {
        if (skinShotTexture != null) Destroy(skinShotTexture);

        // The skin is set and the canvas and camera activated before the wait, so they are live
        // when the camera renders.
        skinshotCanvas.SetSkin(skinIndex);

        skinshotCanvas.gameObject.SetActive(true);
        secondaryCamera.gameObject.SetActive(true);

        yield return new WaitForEndOfFrame();


        // Render the secondary camera's view to the RenderTexture
        secondaryCamera.Render();

        // Capture the RenderTexture content as a Texture2D
        RenderTexture.active = capturedTexture;
        skinShotTexture = new Texture2D(capturedTexture.width, capturedTexture.height, TextureFormat.RGB24, false);
        skinShotTexture.ReadPixels(new Rect(0, 0, capturedTexture.width, capturedTexture.height), 0, 0);
        skinShotTexture.Apply();

        RenderTexture.active = null;
        // Deactivating the camera and canvas stops them rendering after the capture.
        secondaryCamera.gameObject.SetActive(false);
        skinshotCanvas.gameObject.SetActive(false);

        // The texture takes the name of the skin-store entry at skinIndex; onComplete runs only
        // after the texture is filled and applied.
        skinShotTexture.name = SkinStoreManager.Instance.SkinStore.skins[skinIndex].name;

        if (onComplete != null) onComplete();
    }

    public void TakeScreeshotWithScoreboard(int rank, int kill, int surviveTime, System.Action onComplete = null)
    {
        StartCoroutine(TakeScreeshotWithScoreboardCoroutine(rank, kill, surviveTime, onComplete));
    }
    public IEnumerator TakeScreeshotWithScoreboardCoroutine(int rank, int kill, int surviveTime, System.Action onComplete)
    {
        if (screenshotWithScoreboardTexture != null) Destroy(screenshotWithScoreboardTexture);

        screenshotCanvasObject.SetActive(true);
        secondaryCamera.gameObject.SetActive(true);
        // The scoreboard values are set before the frame ends so the render shows them.
        ScreenshotScoreboard.Instance.SetScreenshot(rank, kill, surviveTime);

        yield return new WaitForEndOfFrame();

        // Render the secondary camera's view to the RenderTexture
        secondaryCamera.Render();

        // Capture the RenderTexture content as a Texture2D
        RenderTexture.active = capturedTexture;
        screenshotWithScoreboardTexture = new Texture2D(capturedTexture.width, capturedTexture.height, TextureFormat.RGB24, false);
        screenshotWithScoreboardTexture.ReadPixels(new Rect(0, 0, capturedTexture.width, capturedTexture.height), 0, 0);
        screenshotWithScoreboardTexture.Apply();

        RenderTexture.active = null;
        secondaryCamera.gameObject.SetActive(false);
        screenshotCanvasObject.SetActive(false);

        // Unlike the skin shot, this texture gets a fixed name.
        screenshotWithScoreboardTexture.name = "ScreenshotWithScoreboard";

        if (onComplete != null) onComplete();
    }

    /// <summary>
    /// Makes a new ARGB32 texture with mip maps, the same size as src, and copies src's pixels into
    /// it.
    /// </summary>
    public static Texture2D DublicateTexture(Texture2D src)
    {
        Texture2D dublicated = new Texture2D(src.width, src.height, TextureFormat.ARGB32, true);
        dublicated.SetPixels32(src.GetPixels32());

        return dublicated;
    }
    /// <summary>
    /// Resizes src on the GPU: GPUScale draws into a new RenderTexture and leaves it active,
    /// ReadPixels copies it (true recalculates mip maps), then the target is unbound and destroyed.
    /// </summary>
    public static Texture2D ScaledTexture(Texture2D src, int width, int height, FilterMode mode = FilterMode.Trilinear)
    {
        Rect texR = new Rect(0, 0, width, height);
        GPUScale(src, width, height, mode);

        // Create result texture and read rt into it
        Texture2D result = new Texture2D(width, height, TextureFormat.ARGB32, true);
        result.Resize(width, height);
        result.ReadPixels(texR, 0, 0, true);
        // Unbinds and frees the render target GPUScale drew into.
        RenderTexture rtt = RenderTexture.active;
        RenderTexture.active = null;
        Destroy(rtt);
        return result;
    }
    /// <summary>
    /// Also changes src.filterMode as a side effect; the new RenderTexture stays the active target
    /// so ScaledTexture can read it and free it.
    /// </summary>
    private static void GPUScale(Texture2D src, int width, int height, FilterMode fmode)
    {
        //We need the source texture in VRAM because we render with it
        src.filterMode = fmode;
        src.Apply(true);

        //Using RTT for best quality and performance. Thanks, Unity 5
        RenderTexture rtt = new RenderTexture(width, height, 32);

        //Set the RTT in order to render to it
        Graphics.SetRenderTarget(rtt);

        //Setup 2D matrix in range 0..1, so nobody needs to care about sized
        GL.LoadPixelMatrix(0, 1, 1, 0);

        //Then clear & draw the texture to fill the entire RTT.
        GL.Clear(true, true, new Color(0, 0, 0, 0));
        Graphics.DrawTexture(new Rect(0, 0, 1, 1), src);
    }
}
