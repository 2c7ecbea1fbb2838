/*
 * Checks smashing, rewinding and mending monuments and the recorded flight of their fragments, in
 * Level1, Level2 or test scenes made of a bare Smashable with child stones. Smashes come from
 * clicks through the punch code or from calling ConeSmash, LerpSmash and Smash directly, and
 * results are read from isSmashed, the game manager's count, the fragments' state and the stones'
 * Rigidbody velocities.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class SmashableTests
{
    /// <summary>
    /// Builds a monument from plain child objects at the given world positions, so a test can place
    /// each stone exactly.
    /// </summary>
    static Smashable Monument(params Vector3[] stones)
    {
        var monument = new GameObject("Monument").AddComponent<Smashable>();
        foreach (var position in stones) {
            var stone = new GameObject("Stone");
            stone.transform.SetParent(monument.transform);
            stone.transform.position = position;
        }
        return monument;
    }

    static Vector3 Velocity(Smashable monument, int stone)
    {
        return monument.transform.GetChild(stone).GetComponent<Rigidbody>().velocity;
    }

    [Fact]
    public void AClickBreaksTheHighlightedMonumentWithinPunchRangeAndAtNothingIsAnEmptyPunch()
    {
        Play.Load("Level1");
        var unpunch = Object.FindObjectOfType<UnPunch>();
        var log = Play.Log();
        // Nothing is in reach at the start, so the click only logs an empty punch.
        Play.Press(KeyCode.Mouse0);
        Assert.Null(unpunch.highlightedSmashable);
        Assert.Contains("Empty punch", log.ToString());

        Play.Hold("Vertical", 1, 11);
        var monument = Play.Find<Smashable>("Monument");
        Assert.Same(monument, unpunch.highlightedSmashable);
        Assert.True(Play.Shown("CrossIndicator(Clone)"));
        Play.Press(KeyCode.Mouse0);
        Assert.True(monument.isSmashed);
        // Level1 has three monuments and one starts smashed, so 2 are intact; breaking one leaves
        // 1.
        Assert.Equal(1, GameManager.singleton.numRepairedStuff);
    }

    [Fact]
    public void TheConeSmashThrowsTheStonesAlikeAndTheLerpSmashTheUpperOnesHarder()
    {
        Play.Load("Level1");
        var monument = Play.BreakFirstMonument();
        // Compared at precision 0, both stones, low and high, fly at 30.
        Assert.Equal(30, Velocity(monument, 1).magnitude, 0);
        Assert.Equal(30, Velocity(monument, 3).magnitude, 0);

        Play.Load("Level2");
        monument = Play.BreakFirstMonument();
        Assert.True(Velocity(monument, 3).magnitude > Velocity(monument, 1).magnitude + 3);

        // With one height only, every fragment gets the bottom force.
        Play.Build(() => monument = Monument(new Vector3(0, 1, 2)));
        Play.Frames(1);
        // The single stone straight ahead gets exactly the 2 passed, as z velocity 2.
        monument.LerpSmash(new Vector3(0, 1, 0), Vector3.forward, 4, 2, true);
        Play.Frames(1);
        Assert.Equal(2, Velocity(monument, 0).z, 3);
    }

    [Fact]
    public void ConeSmashPushesAFragmentOutsideTheConeToItsOwnSideAtTheConeAngle()
    {
        Smashable monument = null;
        Play.Build(() => monument = Monument(new Vector3(0, 1, 2), new Vector3(2, 1, 0.5f)));
        Play.Frames(1);
        // Stone 0 lies straight ahead; stone 1 at (2, 1, 0.5) is about 76 degrees off forward,
        // outside the 30-degree cone, so its push is turned to 30 degrees on its +x side.
        monument.ConeSmash(new Vector3(0, 1, 0), Vector3.forward, 10, 30);
        Play.Frames(1);
        Assert.Equal(0, Velocity(monument, 0).x, 3);
        Assert.True(Velocity(monument, 0).z > 9);
        Assert.Equal(30, MathF.Atan2(Velocity(monument, 1).x, Velocity(monument, 1).z) / Mathf.Deg2Rad, 2);
    }

    [Fact]
    public void TheNextClickOrCtrlZRewindsTheLastSmashedMonumentToWhereItStood()
    {
        Play.Load("Level1");
        var stone = Play.Find<Smashable>("Monument").transform.GetChild(3);
        var start = stone.position;
        var monument = Play.BreakFirstMonument();
        Play.Frames(30);
        // Ctrl+Z 30 frames after the smash puts the count back to 2 intact.
        Play.Press(KeyCode.LeftControl, KeyCode.Z);
        Assert.False(monument.isSmashed);
        Assert.Equal(2, GameManager.singleton.numRepairedStuff);
        Play.Frames(40);
        Assert.Equal(0, Vector3.Distance(start, stone.position), 3);

        // The player still aims at the monument: one click breaks it and the next rewinds it.
        Play.Press(KeyCode.Mouse0);
        Assert.True(monument.isSmashed);
        Play.Press(KeyCode.Mouse0);
        Assert.False(monument.isSmashed);
    }

    [Fact]
    public void AMonumentPlacedSmashedMendsOnAClickOnlyOnceEnoughAreIntact()
    {
        Play.Load("Level1");
        var broken = Play.AimAtBrokenMonument();
        var unpunch = Object.FindObjectOfType<UnPunch>();
        broken.numRequiredToFix = 3;
        // 2 intact against 3 required: the click leaves it smashed.
        Play.Press(KeyCode.Mouse0);
        Assert.True(broken.isSmashed);

        broken.numRequiredToFix = 2;
        Assert.Same(broken, unpunch.highlightedSmashable);
        Assert.True(Play.Shown("RepairIndicator(Clone)"));
        Play.Press(KeyCode.Mouse0);
        Assert.False(broken.isSmashed);
        Assert.Equal(3, GameManager.singleton.numRepairedStuff);
        Play.Frames(1);
        Assert.Null(unpunch.highlightedSmashable);
        Play.Frames(200);
        // After 200 frames the stones have played back to where they stood: stone 3 at (3, 2.1,
        // 1).
        Assert.Equal(0, Vector3.Distance(new Vector3(3, 2.1f, 1), broken.transform.GetChild(3).position), 3);
    }

    [Fact]
    public void FlyingFragmentsRecordEverySampleRateThenHoldAndPlayBackInStraightBlends()
    {
        Smashable monument = null;
        Play.Build(() => monument = Monument(new Vector3(0, 50, 0)));
        var fragment = monument.GetComponentInChildren<RecordedFragment>();
        // One sample a second, so recorded points lie a second apart.
        fragment.sampleRate = 1;
        Play.Frames(1);
        monument.Smash(new Vector3(-1, 50, 0), Vector3.right, 10);
        // 240 frames are four seconds: the flight is over and the fragment holds its last sample.
        Play.Frames(240);
        Assert.Equal(RecordedFragment.State.Pause, fragment.state);
        Assert.Equal(3, fragment.playbackTime);
        // Held at the last sample, taken two seconds into the flight.
        Assert.Equal(20, fragment.transform.position.x, 0);

        monument.Rewind(1);
        Play.Frames(90);
        var a = fragment.transform.position;
        Play.Frames(5);
        var b = fragment.transform.position;
        Play.Frames(5);
        var c = fragment.transform.position;
        // Positions 5 frames apart move more than 0.5 and lie in one straight line, so playback
        // blends straight between samples rather than along a curve.
        Assert.True(Vector3.Distance(a, b) > 0.5f);
        Assert.Equal(0, Vector3.Cross(b - a, c - b).magnitude, 3);
    }

    [Fact]
    public void ARightClickFreezesEverySmashedMonument()
    {
        Play.Load("Level1");
        Play.BreakFirstMonument();
        Play.Frames(5);
        Play.Press(KeyCode.Mouse1);
        var fragments = Object.FindObjectsOfType<RecordedFragment>();
        var positions = fragments.Select(f => f.transform.position).ToArray();
        Play.Frames(10);
        // Only BrokenMonument's stones are left out of the state check; the position check covers
        // every fragment.
        Assert.All(fragments.Where(f => f.GetComponentInParent<Smashable>().name != "BrokenMonument"),
            f => Assert.Equal(RecordedFragment.State.Pause, f.state));
        Assert.Equal(positions, fragments.Select(f => f.transform.position));
    }

    [Fact]
    public void AFlyingFragmentBreaksTheMonumentItHitsAndAHardHitSoundsTheBreak()
    {
        Play.Load("Level1");
        Play.Frames(60);
        Play.BreakFirstMonument();
        Play.Frames(5);
        var near = Play.Find<Smashable>("NearMonument");
        Assert.True(near.isSmashed);
        // The break sound plays from a source under the monument that was hit.
        Assert.Contains(near.GetComponentsInChildren<AudioSource>(), s => s.clip?.name == "break");
    }
}
