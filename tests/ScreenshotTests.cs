/*
 * Tests CaptureScreenshot through its singleton instance. Each Take call starts a capture,
 * Engine.Step lets it finish, and a matching property then exposes the texture. The tests check
 * crop size, where the logo lands and how it blends, and the text and sprites on the helper
 * canvases. They also check that a new capture replaces only the previous texture of its own kind.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreenshotTests
{
    [Fact]
    public void ScreenshotWithLogoBlendsTheIconAtItsPlace()
    {
        Game.Start();
        // A red background means any pixel that is not red must come from the logo.
        Camera.main.backgroundColor = Color.red;
        CaptureScreenshot c = CaptureScreenshot.instance;
        c.TakeScreenshotWithLogo();
        Engine.Step();
        Texture2D t = c.ScreenshotWithLogoTexture;
        // 4:5 of 1920 is wider than the 1080 screen: the crop is 1080 x 1350, centred; icon at x (1080 - 72) / 2, y 400 - 1920 / 5
        Assert.Equal((1080, 1350, 16), (t.width, t.height, c.paddingY));
        Assert.True(t.GetPixels().All(p => p == Color.red || p == Color.white));
        // The white icon covers 72 x 72 pixels from (504, 16) to (575, 87). The points just
        // outside it stay red.
        Assert.All(new[] { (504, 16), (575, 87) }, p => Assert.Equal(Color.white, t.GetPixel(p.Item1, p.Item2)));
        Assert.All(new[] { (503, 16), (504, 15), (576, 87), (575, 88) }, p => Assert.Equal(Color.red, t.GetPixel(p.Item1, p.Item2)));
        // At 1600 x 1920, 4:5 of the height is 1536, which fits the width, so the crop is 1536 x
        // 1920.
        Screen.SetResolution(1600, 1920, true);
        c.TakeScreenshotWithLogo();
        Engine.Step();
        Assert.Equal((1536, 1920), (c.ScreenshotWithLogoTexture.width, c.ScreenshotWithLogoTexture.height));
    }

    [Fact]
    public void LogoIsScaledToTheScreenAtAwakeAndBlendedByItsAlpha()
    {
        Game.Start();
        Screen.SetResolution(540, 960, true);
        Camera.main.backgroundColor = Color.black;
        // The object stays inactive until its fields are set, so Awake sees the icon, padding and
        // canvas scaler. Clearing instance lets the new component register itself.
        CaptureScreenshot.instance = null;
        GameObject g = new GameObject("Capture");
        g.SetActive(false);
        CaptureScreenshot c = g.AddComponent<CaptureScreenshot>();
        c.cs = Game.Find<CanvasScaler>("Canvas");
        c.iconTexture = new Texture2D(72, 72);
        // White at alpha 0.5 over black should blend to 0.5 in each channel.
        c.iconTexture.SetPixels(Enumerable.Repeat(new Color(1, 1, 1, 0.5f), 72 * 72).ToArray());
        c.paddingY = 400;
        g.SetActive(true);
        c.TakeScreenshotWithLogo();
        Engine.Step();
        Texture2D t = c.ScreenshotWithLogoTexture;
        // half size: a 36 px icon at x (540 - 36) / 2, y 200 - 960 / 5, half over black
        Assert.All(new[] { (252, 8), (287, 43) }, p => Assert.Equal(0.5f, t.GetPixel(p.Item1, p.Item2).g));
        Assert.All(new[] { (251, 8), (252, 7), (288, 43), (287, 44) }, p => Assert.Equal(0f, t.GetPixel(p.Item1, p.Item2).g));
    }

    [Fact]
    public void CapturesGiveTheirTexturesAndNamesAndReplaceOnlyTheirOwnKind()
    {
        Game.Start();
        Camera.main.backgroundColor = Color.red;
        CaptureScreenshot c = CaptureScreenshot.instance;
        int done = 0;
        (Action take, Func<Texture2D> get)[] kinds =
        {
            (c.TakeScreenshotWithLogo, () => c.ScreenshotWithLogoTexture),
            (c.TakeScreenshot, () => c.ScreenshotTexture),
            (() => c.TakeSkinShoot(4, () => done++), () => c.SkinShotTexture),
            (() => c.TakeScreeshotWithScoreboard(3, 5, 42, () => done++), () => c.ScreenshotWithScoreboardTexture)
        };
        // Runs each capture in turn, one step apart, and keeps the resulting textures for the
        // replacement checks below.
        Texture2D[] first = kinds.Select(k => { k.take(); Engine.Step(); return k.get(); }).ToArray();

        // The plain screenshot is shown on the ScreenshotBackground image. It is a 1080 square
        // with no logo.
        Assert.Same(first[1], Game.Find<RawImage>("ScreenshotBackground").texture);
        Assert.Equal((1080, 1080), (first[1].width, first[1].height));
        Assert.True(first[1].GetPixels().All(p => p == Color.red));
        // The skin shot is named after its skin index, and each canvas image shows the matching
        // sprite of that skin.
        Assert.Equal(("Skin4", "Skin4_2"), (first[2].name, c.skinshotCanvas.images[2].sprite.name));
        Assert.Equal(new Color(0.2f, 0.6f, 0.9f, 1), first[2].GetPixel(270, 480));
        Assert.Equal("ScreenshotWithScoreboard", first[3].name);
        Assert.Equal(new Color(0.2f, 0.6f, 0.9f, 1), first[3].GetPixel(270, 480));
        // The scoreboard texts come from the arguments 3, 5 and 42, with the first shown as "#3".
        Assert.Equal("#3 5 42", string.Join(" ", c.screenshotCanvasObject.GetComponentsInChildren<TextMeshProUGUI>(true).Select(x => x.text)));
        Assert.Equal(2, done);
        // After capturing, the skin canvas, the scoreboard canvas and the secondary camera are all
        // switched off.
        Assert.False(c.skinshotCanvas.gameObject.activeSelf || c.screenshotCanvasObject.activeSelf || Game.Find<Camera>("SecondaryCamera").gameObject.activeSelf);

        for (int k = 0; k < kinds.Length; k++)
        {
            kinds[k].take();
            Engine.Step();
            // Taking a kind again destroys its old texture, which Unity then compares equal to
            // null. Textures of the later kinds stay alive.
            Assert.True(first[k] == null && kinds[k].get() != null);
            Assert.All(first.Skip(k + 1), t => Assert.True(t != null));
        }
    }
}
