/*
 * Starts the game with the tutorial unseen and checks boot: settings loaded into Values, 10 pooled
 * bunnies and 60 pooled bullets, session count 1, the First screen, and the first interstitial
 * filled by 5 s.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void BootLoadsSettingsWarmsPoolsAndStartsTheAdCycles()
    {
        Game.Start(tutorialSeen: false);

        Assert.Equal(10, Values.Instance.BunnyCount);
        Assert.Contains("Thumper", Values.Instance.names);
        Assert.Equal(1f, Values.Instance.CanvasScale);
        Assert.Equal(10, Game.Find<Transform>("BunnyManager").childCount);
        Assert.Equal(60, Game.Find<Transform>("BulletPool").childCount);
        Assert.Equal(1, Utils.SessionCount);
        Assert.Equal("screen: First", Game.Do("screen").Split('\n')[0]);

        Game.Do("wait 5");
        Assert.Contains("AD_INT_REQ_FILLED", Game.Log.ToString());
    }
}
