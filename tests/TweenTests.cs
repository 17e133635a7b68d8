/*
 * Checks game features that go on only while their tweens run: the resume countdown, a won star
 * flying to its counter, and moving and falling platforms. Tests either step Engine.Frame one
 * frame at a time to watch a tween midway or Wait for it to finish. They place the player straight
 * at a trigger's position instead of playing there.
 */
using System.Collections.Generic;
using System.Linq;
using AlmostThere.Example;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>Jobs that go on only when a DOTween tween runs and completes (stubs/DOTween.cs).</summary>
public class TweenTests : GameTest
{
    [Fact]
    public void ResumeUnpausesTheGameAfterItsCountdownWhilePausedTweensWait()
    {
        StartLevel(1, 9);
        var level = LevelController.Instance;
        var platform = Commands.Find("movingObject", false).transform;
        Run("tap btnPause");
        Wait(1);
        Assert.Equal(0f, Time.timeScale);
        // The level time and platform x are recorded while paused, for comparison during and after
        // the countdown.
        float stopped = level.timeSinceStart, x = platform.position.x;
        Run("tap btnResume");
        Wait(1); // the window hides (0.4 s), then after 0.5 s "Go" pops in on unscaled time
        Assert.Contains("txtUnpauseTimer: Go", Show());
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(stopped, level.timeSinceStart);
        Assert.Equal(x, platform.position.x); // scaled tweens stand still meanwhile
        // 1.5 s later the countdown has ended and time scale is 1, so both the level timer and the
        // platform move again.
        Wait(1.5f);
        Assert.Equal(1f, Time.timeScale);
        Assert.DoesNotContain("txtUnpauseTimer", Show());
        Assert.True(level.timeSinceStart > stopped);
        Assert.NotEqual(x, platform.position.x);
    }

    [Fact]
    public void AStarWonReachesTheCountOnlyWhenItsFlightEnds()
    {
        StartLevel(1, 9);
        // The player is placed at x 27 so that a short run to the right reaches a star.
        PlayerController.Instance.transform.position = new Vector3(27, 1, 0);
        Run("touch began 300 500");
        Run("touch moved 700 500");
        var items = StoreItems.Instance;
        var pool = items.starPool.transform;
        Transform star = null;
        // Frames are stepped, at most 600, until some star in the pool turns active.
        for (int i = 0; i < 600 && star == null; i++)
        {
            Engine.Frame();
            star = pool.Cast<Transform>().FirstOrDefault(t => t.gameObject.activeSelf);
        }
        Assert.NotNull(star);
        Engine.Frame();
        Assert.InRange(star.localScale.x, 1.6f, 1.69f); // it shrinks from 1.7 to 0.4 on its way to the count
        // Throughout the flight the count and its text stay at 0. They change only when the star
        // deactivates.
        while (star.gameObject.activeSelf)
        {
            Assert.Equal(0, items.currentStarCount);
            Assert.StartsWith("0<size", items.txtStarCount.text);
            Engine.Frame();
        }
        Assert.Equal(0.4f, star.localScale.x, 3);
        // The star ends at scale 0.4 exactly on the count text's position, and only then does the
        // count become 1.
        Assert.Equal(items.txtStarCount.transform.position, star.position);
        Assert.Equal(1, items.currentStarCount);
        Assert.StartsWith("1<size", items.txtStarCount.text);
        Wait(3);
        // Later wins bring the count to 3.
        Assert.Equal(3, items.currentStarCount);
    }

    [Fact]
    public void AMovingObjectTriggeredByThePlayerGoesToItsEndAndBackFiringItsEvents()
    {
        StartLevel(1, 9);
        var moving = Commands.Find("triggeredMovingObject", false).GetComponent<MovingObject>();
        var events = new List<string>();
        // Each event records its name with the object's y rounded, so the log shows where on its
        // path it fired.
        void Log(string name) => events.Add(name + " " + Mathf.Round(moving.transform.position.y));
        moving.evtStartedFromStart.AddListener(() => Log("startedFromStart"));
        moving.evtReachedEnd.AddListener(() => Log("reachedEnd"));
        moving.evtStartedFromEnd.AddListener(() => Log("startedFromEnd"));
        moving.evtReachedStart.AddListener(() => Log("reachedStart"));
        Wait(1);
        Assert.Empty(events); // it waits for its trigger
        // Placing the player at (-15, 22) enters the trigger. The object starts at y 28 and goes
        // up to 34.
        PlayerController.Instance.transform.position = new Vector3(-15, 22, 0);
        Wait(0.5f);
        Assert.Equal(new[] { "startedFromStart 28" }, events);
        float y = moving.transform.position.y;
        Assert.InRange(y, 28.5f, 33.5f);
        Wait(0.6f);
        // After reaching the top it starts straight back, and at the bottom it starts over again.
        Assert.Equal(new[] { "startedFromStart 28", "reachedEnd 34", "startedFromEnd 34" }, events);
        Wait(1);
        Assert.Equal(new[] { "startedFromStart 28", "reachedEnd 34", "startedFromEnd 34", "reachedStart 28", "startedFromStart 28" }, events);
    }

    [Fact]
    public void AFallingObjectTouchedByThePlayerShakesThenFallsAndHides()
    {
        StartLevel(1, 9);
        var falling = Commands.Find("fallingObject", false);
        // Putting the player at (20, 22) touches the falling object, which first shakes in place
        // about y 19.
        PlayerController.Instance.transform.position = new Vector3(20, 22, 0);
        Wait(0.5f);
        Assert.True(falling.activeSelf);
        Assert.True(falling.GetComponent<BoxCollider2D>().enabled);
        Assert.InRange(falling.transform.position.y, 18.9f, 19.1f);
        Wait(1);
        // After 1.5 s its collider is off and it is falling. By 2.5 s it is hidden and at least 50
        // below its start.
        Assert.False(falling.GetComponent<BoxCollider2D>().enabled);
        Assert.True(falling.transform.position.y < 18);
        Wait(1);
        Assert.False(falling.activeSelf);
        Assert.True(falling.transform.position.y <= 19 - 50);
    }
}
