using System.Linq;
using AlmostThere.Example;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>Job 29's level items beyond the moving, falling and bouncing ones, as the example's layout has one of each.</summary>
public class ItemTests : GameTest
{
    static GameObject Item(string name) { return Commands.Find(name, false); }

    static float Z(string name) { return Item(name).transform.eulerAngles.z; }

    [Fact]
    public void BladesTurnThePillarGrowsWithItsSpikeAndTheOnOffSpikeBlinksItsIndicatorFirst()
    {
        StartLevel(1, 9);
        float blade = Z("rotatingObject"), spinner = Z("autoRotator");
        Wait(0.5f);
        // Precision 0 compares whole degrees. At one turn per 3 s, 0.5 s is 60 degrees, and Repeat
        // keeps the expected value within 0 to 360, as eulerAngles are.
        Assert.Equal(Mathf.Repeat(blade - 60, 360), Z("rotatingObject"), 0); // a turn in 3 s, clockwise
        // At 90 degrees a second, 0.5 s is 45 degrees.
        Assert.Equal(Mathf.Repeat(spinner + 45, 360), Z("autoRotator"), 0); // 90 degrees a second

        // the interval blade turns a quarter in a second, then holds for a second
        var stops = Enumerable.Range(0, 8).Select(_ => { Wait(0.5f); return Mathf.Round(Z("intervalRotatingObject")); }).ToList();
        // Eight samples half a second apart cover two turn-and-hold cycles. During a hold, two
        // samples read the same multiple of 90.
        Assert.Contains(stops, z => stops.Count(s => s == z) == 2 && z % 90 == 0);

        // the pillar's height doubles, and the spike attached on its top rides up with it
        var pillar = Item("scalingObject").transform;
        var spike = Item("attachedSpike").transform;
        // Read before the pillar grows, at scale 1.
        float top = Item("scalingObject").GetComponent<BoxCollider2D>().bounds.max.y;
        WaitUntil(() => pillar.localScale.y >= 2, 10);
        Assert.Equal(pillar.GetComponent<BoxCollider2D>().bounds.max.y + 0.5f, spike.position.y, 2);
        // Doubling lifts the collider top 1.5 above where it started, and the spike stays 0.5
        // above the top.
        Assert.Equal(top + 1.5f + 0.5f, spike.position.y, 1);
        WaitUntil(() => pillar.localScale.y <= 1, 10);
        Assert.Equal(top + 0.5f, spike.position.y, 2);

        // on 2 s, off 3 s; the indicator shows and blinks in the last two off seconds
        var onOff = Item("onOffObject");
        var indicator = Item("indicator");
        // Waiting for on and then for off lines the timing up with the start of an off phase. At
        // 0.5 s the indicator is hidden and at 1.5 s it shows. At 3.1 s the object is on, at 4.6 s
        // it is still on, and at 5.6 s it is off again.
        WaitUntil(() => onOff.activeSelf, 6);
        WaitUntil(() => !onOff.activeSelf, 3);
        Wait(0.5f);
        Assert.False(indicator.activeSelf);
        Wait(1);
        Assert.True(indicator.activeSelf);
        Assert.False(onOff.activeSelf);
        Wait(1.6f);
        Assert.True(onOff.activeSelf);
        Assert.False(indicator.activeSelf);
        Wait(1.5f);
        Assert.True(onOff.activeSelf);
        Wait(1);
        Assert.False(onOff.activeSelf);
    }

    [Fact]
    public void TheShooterAimsAndFiresPooledHomingMissilesOnlyWhileThePlayerIsInItsHitAreaAndTheLaserStopsAtTheFloor()
    {
        StartLevel(1, 9);
        var shooter = Item("shooter").GetComponent<ShooterObject>();
        var pool = Item("missilePool").transform;
        var player = PlayerController.Instance.transform;
        Assert.Equal(12, Item("laser").GetComponent<BoxCollider2D>().size.y, 1); // 30 long, cut where it meets the floor
        Assert.Equal(330.6f, shooter.transform.eulerAngles.z, 0); // looking at the player below, to the right
        // At x -45 the player is inside the hit area and at -10 outside it; 0.1 s lets the flag
        // update.
        player.position = new Vector3(-45, 21, 0);
        Wait(0.1f);
        Assert.True(shooter.isInsideHitArea);
        player.position = new Vector3(-10, 21, 0);
        Wait(0.1f);
        Assert.False(shooter.isInsideHitArea);
        // Two seconds outside fill the pool with three missiles and launch none.
        Wait(2);
        Assert.Equal((0, 3), Missiles(pool)); // three made ready, none shot

        player.position = new Vector3(-45, 21, 0);
        // Steps single frames, for at most 2 s, so the angles below are read at the frame of the
        // first launch.
        for (int i = 0; i < 120 && Missiles(pool).flying == 0; i++) Wait(1 / 60f);
        Assert.Equal(312.3f, shooter.transform.eulerAngles.z, 0);
        var missile = pool.Cast<Transform>().Single(t => t.gameObject.activeSelf);
        // The missile leaves along the shooter's aim.
        Assert.Equal(312.3f, missile.eulerAngles.z, 0);
        player.position = new Vector3(-50, 21, 0);
        Wait(0.1f);
        Assert.InRange(missile.eulerAngles.z, 270, 310); // it turns after the player
        Wait(0.3f);
        // Still three in the pool: the missile was deactivated and kept, not destroyed.
        Assert.Equal((0, 3), Missiles(pool)); // it met the floor and went back in the pool
        Assert.Single(Item("poolHitParticle").transform.Cast<Transform>(), t => t.gameObject.activeSelf);
        Wait(1.5f);
        Assert.True(Saw("play Missile Hit")); // the next one gets the player
        Assert.True(PlayerController.IsDead);
    }

    [Fact]
    public void AShotWithNoTrailStillHidesAndGoesBackToItsPoolWhenItHits()
    {
        StartLevel(1, 9);
        var pool = Item("missilePool").transform;
        foreach (Transform t in pool)
        {
            // Clearing the flag and removing the renderer makes the return run with no
            // TrailRenderer at all. Any exception it prints fails the check in Dispose.
            t.GetComponent<ShootingObject>().hasTrail = false;
            Object.Destroy(t.GetComponent<TrailRenderer>());
        }
        PlayerController.Instance.transform.position = new Vector3(-45, 21, 0);
        WaitUntil(() => Missiles(pool).flying == 1, 2);
        WaitUntil(() => Missiles(pool).flying == 0, 2);
    }

    [Fact]
    public void AJumpTakesAPuffFromItsPoolShadowAndTrailFollowAndLightsShine()
    {
        StartLevel(1, 9);
        var player = PlayerController.Instance;
        var shadow = player.GetComponent<PlayerShadow>().shadowTrans;
        var trail = player.GetComponent<PlayerTrail>().lr;
        Assert.All(Engine.AllObjects<DynamicLight2D.DynamicLight>(), l => Assert.True(l.gameObject.activeInHierarchy)); // high quality

        var puffs = Item("poolPuffParticle").transform;
        // Counted before the jump, because the landing's puff may still be active.
        int landed = puffs.Cast<Transform>().Count(t => t.gameObject.activeSelf); // the landing at the start puffs too
        Run("touch began 500 500");
        Run("touch moved 540 800"); // a jump puffs smoke from the pool at its feet
        Wait(0.05f);
        Assert.True(Saw("play Jump"));
        var active = puffs.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToList();
        Assert.Equal(landed + 1, active.Count);
        Assert.All(active, puff => Assert.Equal(0, puff.position.y, 1));
        Run("touch ended 540 800");
        Wait(0.5f);
        Assert.Equal(player.transform.position, shadow.position);
        // The trail keeps 100 points, with the newest at index 0 on the player.
        Assert.Equal(100, trail.positionCount);
        Assert.Equal(player.transform.position, trail.GetPosition(0));
        Assert.NotEqual(trail.GetPosition(0), trail.GetPosition(30)); // the older points lag behind

        player.transform.position = new Vector3(-12, 3, 0); // onto the spike
        Wait(1);
        Assert.True(PlayerController.IsDead);
        Assert.False(shadow.gameObject.activeSelf);
    }

    [Fact]
    public void APuffGoesBackToItsPoolWhenItsParticlesEndAndIsHandedOutAgain()
    {
        StartLevel(1, 9);
        var pool = Item("poolPuffParticle").transform;
        Run("touch began 500 500");
        Run("touch moved 540 800"); // a jump puffs, and so does its landing
        Wait(0.05f);
        // At 0.05 s only the jump's puff is active; the landing has not happened yet.
        var puff = pool.Cast<Transform>().Single(t => t.gameObject.activeSelf);
        Wait(2);
        Assert.All(pool.Cast<Transform>(), t => Assert.False(t.gameObject.activeSelf)); // each went back when its second ran out
        Assert.Equal(pool, puff.parent);
        // The pool size before the second jump. An unchanged size afterwards shows the puff was
        // reused.
        int made = pool.childCount;
        Run("touch ended 540 800");
        Run("touch began 500 500");
        Run("touch moved 540 800");
        Wait(0.05f);
        Assert.Single(pool.Cast<Transform>(), t => t.gameObject.activeSelf);
        Assert.Equal(made, pool.childCount); // handed out again, none made
    }

    /// <summary>
    /// Inactive children count as pooled, so a missile that is not put back under the pool counts
    /// as neither.
    /// </summary>
    static (int flying, int pooled) Missiles(Transform pool)
    {
        int flying = pool.Cast<Transform>().Count(t => t.gameObject.activeSelf);
        return (flying, pool.childCount - flying);
    }

    static void WaitUntil(System.Func<bool> done, float seconds)
    {
        // Time advances in frames of 1/60 s, not by the clock, and stops as soon as the condition
        // holds. The final check fails the test if it never did.
        for (float t = 0; t < seconds && !done(); t += 1 / 60f) Engine.Frame();
        Assert.True(done());
    }
}
