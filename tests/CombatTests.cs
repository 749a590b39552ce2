/*
 * Plays matches with a harmless border, places the player and bunnies by hand at the empty spot A,
 * and checks hits, shots, pooling and how the map takes items back. Begin starts the match and
 * waits for the idle weapons to be placed; Match also stops walking and sets the bunny count; Arm
 * picks up a weapon by holding the player on it for one frame. Expected health counts down from
 * 100: 70 damage leaves 30.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests
{
    // An empty spot off the map: fights there meet no tree, weapon or stray bunny.
    private static readonly Vector3 A = new Vector3(70, 0);

    private static Character P { get { return GameManager.Instance.playerCharacter; } }

    /// <summary>A match where nobody walks and the border does no harm, with n bunnies on the field.</summary>
    private static Bunny[] Match(int n, string more = "")
    {
        // Match(1) gives the overrides {"outsideDamage":0,"characterSpeed":0,"bunnyCount":1}.
        Begin(",\"characterSpeed\":0,\"bunnyCount\":" + n + more);
        Game.WaitFor(() => BunnyManager.Instance.bunnyCountOnField == n);
        return Object.FindObjectsOfType<Bunny>();
    }

    /// <summary>Starts a match (harmless border) and waits until the map's last idle weapons are placed too.</summary>
    private static void Begin(string more = "", bool death = false)
    {
        Game.Start(overrides: "{\"outsideDamage\":0" + more + "}");
        if (death)
        {
            GameManager.Instance.StartGame(GameMode.Death);
        }
        else
        {
            Assert.Null(Game.Do("click PlayButton"));
        }
        // Idle weapons wait at x ≤ -100 until placed; the wait ends when every one is right of
        // -100.
        Game.WaitFor(() => GameManager.Instance.isGameStarted && Object.FindObjectsOfType<IdleWeapon>().All(w => w.transform.position.x > -100));
    }

    private static void Put(Bunny[] b, params float[] x)
    {
        for (int i = 0; i < x.Length; i++)
        {
            b[i].position = A + new Vector3(x[i], 0);
        }
    }

    private static IdleRangeWeapon Idle(RangeWeaponType t)
    {
        // Takes the first of that type that is on the map, not a parked one.
        return Object.FindObjectsOfType<IdleRangeWeapon>().First(w => w.Data.type == t && w.transform.position.x > -100);
    }

    /// <summary>The player steps on the weapon (out of reach of the bunnies), then stands at A.</summary>
    private static void Arm(Component w)
    {
        P.position = w.transform.position;
        // The pickup needs one frame with the player on the weapon.
        Engine.Step();
        P.position = A;
    }

    private static Rigidbody2D[] Flying()
    {
        // Bullets in flight have a velocity; parked ones are still.
        return Game.Find<Transform>("BulletPool").GetComponentsInChildren<Rigidbody2D>().Where(r => r.velocity != Vector2.zero).ToArray();
    }

    private static bool Pooled<T>(string pool) where T : Component
    {
        T[] all = Game.Find<Transform>(pool).GetComponentsInChildren<T>(true);
        // Inactive children count too: both weapons of that kind back in the pool and switched off
        // means the armed one went back.
        return all.Length == 2 && all.All(g => !g.gameObject.activeSelf);
    }

    [Fact]
    public void BunniesWanderFleeAndDieIntoGoldenEggs()
    {
        Begin(",\"bunnyCount\":3");
        Game.WaitFor(() => BunnyManager.Instance.bunnyCountOnField == 3);
        Bunny[] all = Object.FindObjectsOfType<Bunny>();
        Bunny b = all[0];
        Vector3 p = b.position;
        Game.Do("wait 0.5");
        // More than 2 units in 0.5 s shows the bunny wanders.
        Assert.True((b.position - p).magnitude > 2);

        b.GetHit(70, P);
        Assert.Equal(30, b.Health);
        // The player is the nearest character: the others go far off.
        P.position = b.position + new Vector3(5, 0);
        all[1].position = all[2].position = b.position + new Vector3(0, 40);
        Game.Do("wait 0.5");
        // With the player 5 units to its right, the bunny flees left: after 0.5 s the gap is over
        // 7.
        Assert.True(P.position.x - b.position.x > 7);

        Vector2 at = b.position;
        b.GetHit(100, P);
        Assert.Equal(1, P.KillCount);
        Assert.False(b.gameObject.activeSelf);
        // A dead bunny is parked at x = -2000.
        Assert.Equal(-2000f, b.position.x);
        Assert.Equal(2, BunnyManager.Instance.bunnyCountOnField);
        // The golden egg lies where the bunny died; comparing as Vector2 ignores z.
        Assert.Contains(Game.Find<Transform>("EggContainer").Cast<Transform>(), e => e.name.StartsWith("Golden") && (Vector2)e.position == at);

        // Killing the player ends the match; closing the result returns every bunny.
        P.GetHit(1000);
        Engine.Step();
        Assert.Null(Game.Do("click CloseButton"));
        Assert.Equal(0, BunnyManager.Instance.bunnyCountOnField);
        Assert.DoesNotContain(" active", Game.Do("list BunnyManager"));
    }

    [Fact]
    public void MiniGunFiresOneBulletAShotUntilEmptyThenGoesBack()
    {
        Bunny b = Match(1)[0];
        Put(new[] { b }, 6);
        IdleRangeWeapon w = Idle(RangeWeaponType.MiniGun);
        w.Data.ammo = 2;
        Arm(w);
        Engine.Step();
        Rigidbody2D[] shot = Flying();
        Assert.Single(shot);
        // One bullet aimed within 10° of the bunny straight to the right.
        Assert.InRange(Mathf.Atan2(shot[0].velocity.y, shot[0].velocity.x) * Mathf.Rad2Deg, -10, 10);
        Game.Do("wait 1");
        // Both shots hit: 40 damage, 20 each, and the empty gun goes back to its pool.
        Assert.Equal(60, b.Health);
        Assert.Equal(0, w.Data.ammo);
        Assert.True(Pooled<MiniGun>("MiniGunPool"));
        Assert.Empty(Flying());
    }

    // Angles in half degrees; one ammo: one volley.
    [Theory]
    [InlineData(RangeWeaponType.ShotGun, 5, "-30 -15 0 15 30", 50)]
    [InlineData(RangeWeaponType.Triple, 6, "0 0 0", 70)]
    public void ShotGunAndTripleSplitTheDamage(RangeWeaponType t, float x, string angles, int health)
    {
        Bunny b = Match(1)[0];
        Put(new[] { b }, x);
        IdleRangeWeapon w = Idle(t);
        w.Data.ammo = 1;
        Arm(w);
        Engine.Step();
        // Sorted, so the order of bullets in the pool does not matter.
        Assert.Equal(angles, string.Join(" ", Flying().Select(r => (int)Mathf.Round(Mathf.Atan2(r.velocity.y, r.velocity.x) * Mathf.Rad2Deg * 2)).OrderBy(a => a)));
        Game.Do("wait 0.5");
        Assert.Equal(health, b.Health);
    }

    [Fact]
    public void CooldownFalloffRangeAndNeverTheOwner()
    {
        // Detection range 20 puts the bunny at 13.5 within reach.
        Bunny b = Match(1, ",\"characterDetectionRange\":20")[0];
        Put(new[] { b }, 13.5f);
        IdleRangeWeapon w = Idle(RangeWeaponType.Triple);
        w.Data.ammo = 2;
        Arm(w);
        Game.Do("wait 0.45");
        // Cooldown 0.5: one volley so far; it flew past minDamageRange 9: 3 x 10 at 50 %.
        Assert.Equal(1, w.Data.ammo);
        Assert.Equal(85, b.Health);

        // The second volley follows within 0.1 s, as the 0.5 s cooldown ends.
        Game.WaitFor(() => w.Data.ammo == 0, 0.1f);
        Assert.True(Pooled<Triple>("TriplePool"));
        // With the bunny moved away and the player in front, nothing fires: the gun has gone back
        // and its owner is never hit.
        b.position = A + new Vector3(0, 30);
        P.position = A + new Vector3(6, 0);
        Game.Do("wait 1");
        Assert.Equal(100, P.Health);
        Assert.Equal(85, b.Health);
        Assert.Empty(Flying());
        // Every pooled bullet is parked at (3000, 3000, 3000).
        Assert.All(Game.Find<Transform>("BulletPool").Cast<Transform>(), t => Assert.Equal(Vector3.one * 3000, t.position));
    }

    [Fact]
    public void LaserBeamGrowsLosesDamageWithDistanceAndGoesBack()
    {
        Bunny[] b = Match(2);
        Put(b, 6, 16);
        IdleRangeWeapon w = Idle(RangeWeaponType.Laser);
        w.Data.ammo = 1;
        Arm(w);
        Game.Do("wait 0.5");
        // The active beam is the only one not parked at 2000.
        Transform beam = Game.Find<Transform>("LaserBeamPool").Cast<Transform>().Single(t => t.position.x < 1000);
        Assert.True(beam.localScale.x > 2.5f);
        Game.Do("wait 1");
        // The bunny at 6 loses more than the one at 16, at most 60; the far one loses 25 to 59.
        Assert.InRange(100 - b[0].Health, 100 - b[1].Health + 1, 60);
        Assert.InRange(100 - b[1].Health, 25, 59);
        Assert.Equal(Vector3.one * 2000, beam.position);
        Assert.Equal(Vector3.one, beam.localScale);
        Assert.True(Pooled<Laser>("LaserPool"));
    }

    [Fact]
    public void BareHandThenAPickedMeleeWeaponSwings()
    {
        Bunny b = Match(1)[0];
        MeleeWeaponHolder h = P.meleeWeaponHolder;
        BoxCollider2D box = h.GetComponent<BoxCollider2D>();
        Assert.Same(GameManager.Instance.MeleeWeapons[0], h.Data);
        Assert.Same(h.Data.gameSprite, h.weaponSprite.sprite);
        Assert.Equal(Vector2.one, box.size);
        // Bare hand: box size 1, and the offset follows the same rule as weapons, 1 × 0.51 + 0.37
        // = 0.88.
        Assert.Equal(0.88f, box.offset.x, 3);

        Put(new[] { b }, 2);
        IdleMeleeWeapon w = Object.FindObjectsOfType<IdleMeleeWeapon>().First(m => m.transform.position.x > -100);
        MeleeWeaponData d = w.Data;
        Arm(w);
        Assert.Same(d, h.Data);
        Assert.Same(d.gameSprite, h.weaponSprite.sprite);
        Assert.Equal(d.gameSize, box.size);
        // The offset grows with the weapon's width: width × 0.51 + 0.37.
        Assert.Equal(d.gameSize.x * 0.51f + 0.37f, box.offset.x, 3);
        Game.WaitFor(() => b.Health < 100, 2);
        Assert.Equal(100 - d.damage, b.Health);
    }

    [Fact]
    public void SwingHitsAtMostThreeInFrontOncePerCooldownNeverTheOwner()
    {
        Bunny[] b = Match(5);
        P.position = A;
        for (int i = 0; i < 5; i++)
        {
            // Bunnies at (2,0), (3,1), (3,-1), (4,0) in front and (-3,0) behind, which must never
            // be hit.
            b[i].position = A + new Vector3(i == 4 ? -3 : i == 0 ? 2 : i == 3 ? 4 : 3, i == 1 ? 1 : i == 2 ? -1 : 0);
        }
        // Dragging right turns the player to face +x.
        Game.Do("drag JoystickField 100 0");
        Game.WaitFor(() => b.Any(x => x.Health < 100), 2);
        Game.Do("wait 0.2");
        // One swing deals 10; a second swing after the cooldown brings one bunny to 80.
        int hurt = b.Count(x => x.Health == 90);
        // The owner's hitbox lies in the box too and may take one of the three places.
        Assert.InRange(hurt, 2, 3);
        Assert.Equal(hurt, b.Count(x => x.Health < 100));
        Assert.Equal(100, b[4].Health);
        Assert.Equal(100, P.Health);
        Game.Do("wait 0.5");
        Assert.Contains(b, x => x.Health == 80);
    }

    [Fact]
    public void WalkingOntoAnIdleWeaponTakesItOffTheMap()
    {
        Begin();
        IdleMeleeWeapon w = Object.FindObjectsOfType<IdleMeleeWeapon>().OrderBy(m => (m.transform.position - P.position).sqrMagnitude).First();
        // The drag vector is the offset scaled by 100, so the player walks straight at the nearest
        // melee weapon.
        Vector3 d = (w.transform.position - P.position) * 100;
        Assert.Null(Game.Do("drag JoystickField " + (int)d.x + " " + (int)d.y));
        // The time limit grows with the distance to walk.
        Game.WaitFor(() => w.transform.position.x == -200, d.magnitude / 800 + 1);
        Game.Do("release");
        Assert.Same(w.Data, P.meleeWeaponHolder.Data);
        // The picked weapon stays active but parked at (-200, -200).
        Assert.Contains("IdleMeleeWeapon(Clone) active (-200, -200)", Game.Do("list MeleeWeaponContainer"));
        Transform box = Game.Find<Transform>("BoxContainer").GetChild(0);
        // Outside Death mode a returned box is parked at (-200, -200), not put back.
        MapGenerator.Instance.ReturnBox(box);
        Assert.Equal(new Vector3(-200, -200), box.position);
    }

    [Fact]
    public void DeathModePutsItemsBackOnTheMapWithFreshData()
    {
        Begin("", true);
        IdleRangeWeapon r = Idle(RangeWeaponType.ShotGun);
        IdleMeleeWeapon m = Object.FindObjectsOfType<IdleMeleeWeapon>()[0];
        Transform box = Game.Find<Transform>("BoxContainer").GetChild(0), tree = Game.Find<Transform>("TreeContainer").GetChild(0);
        RangeWeaponData rd = r.Data;
        MeleeWeaponData md = m.Data;
        Vector3[] was = { r.transform.position, m.transform.position, box.position };
        Arm(r);
        // Emptying the ammo makes the ShotGun go back; in Death mode it returns with fresh data
        // and 12 ammo.
        rd.ammo = 0;
        MapGenerator.Instance.ReturnMeleeWeapon(m);
        MapGenerator.Instance.ReturnBox(box);
        MapGenerator.Instance.ReturnObject(tree);
        Game.Do("wait 1");
        Assert.NotSame(rd, r.Data);
        Assert.Equal(12, r.Data.ammo);
        Assert.NotSame(md, m.Data);
        Assert.Equal(md.type, m.Data.type);
        Transform[] back = { r.transform, m.transform, box };
        for (int i = 0; i < 3; i++)
        {
            Vector3 p = back[i].position;
            // Each item is put back at a new place within 42 units of the centre on both axes.
            Assert.True(p != was[i] && Mathf.Abs(p.x) <= 42 && Mathf.Abs(p.y) <= 42, back[i].name + " " + p);
        }
        // Trees are not put back: the tree stays parked.
        Assert.Equal(new Vector3(-200, -200), tree.position);
    }
}
