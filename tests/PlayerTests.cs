/*
 * Checks the player's walking, gravity and jumping, punching without an animator, both camera rigs
 * and the sound sources by loading Level1 or Level2 through Play and feeding mouse axes, movement
 * axes and keys for set numbers of frames. Positions, angles and audio settings are then read
 * straight off transforms and components and compared with expected numbers.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class PlayerTests
{
    static Transform Player()
    {
        return Object.FindObjectOfType<PlayerController>().transform;
    }

    [Fact]
    public void WalkingMovesRelativeToTheCameraAndFacesTheWayItGoes()
    {
        Play.Load("Level1");
        Play.Hold("Mouse X", 18, 1);
        // After one frame of Mouse X 18 the walk must head along +x: 6 units in 30 frames, half a
        // second, with no drift in z.
        Play.Hold("Vertical", 1, 30);
        Assert.Equal(6, Player().position.x, 2);
        Assert.Equal(0, Player().position.z, 2);
        Assert.Equal(1, Vector3.Dot(Player().forward, Vector3.right), 3);
    }

    [Fact]
    public void GravityBringsThePlayerToTheGroundAndJumpWorksOnlyWithinCoyoteTimeOncePerWindow()
    {
        Play.Load("Level1");
        Play.Frames(2);
        Play.Press(KeyCode.Space);
        Play.Frames(3);
        // The second press comes 3 frames into the first jump; the upper bound on the peak shows
        // it adds no second jump.
        Play.Press(KeyCode.Space);
        float peak = 0;
        for (int i = 0; i < 120; i++) {
            Play.Frames(1);
            peak = Mathf.Max(peak, Player().position.y);
        }
        // One jump of jumpHeight 3 from the ground, where the player's centre is at 1.
        Assert.InRange(peak, 3.8f, 4.01f);

        // Off the ground for longer than coyoteTime: no jump; within it: a jump.
        Player().position = new Vector3(0, 20, 0);
        Play.Frames(15);
        float y = Player().position.y;
        Play.Press(KeyCode.Space);
        Assert.True(Player().position.y < y);

        // 150 frames, two and a half seconds, are left for the fall from 20 back down to centre
        // height 1.
        Play.Frames(150);
        Assert.True(Object.FindObjectOfType<PlayerController>().isGrounded);
        Assert.Equal(1, Player().position.y, 3);
        Player().position = new Vector3(0, 20, 0);
        // 5 frames of falling, about 0.08 s, against 15 before: the test needs coyoteTime to lie
        // between these two falls.
        Play.Frames(5);
        y = Player().position.y;
        Play.Press(KeyCode.Space);
        Assert.True(Player().position.y > y);
    }

    [Fact]
    public void APlayerWithoutAnAnimatorStillWalksPunchesRewindsAndJumps()
    {
        Play.Load("Level1");
        Play.Frames(1);
        // Cleared after the first frame, so from then on the player's code has to cope with a null
        // animator.
        Object.FindObjectOfType<PlayerController>().animator = null;
        var log = Play.Log();
        var monument = Play.BreakFirstMonument();
        Assert.True(monument.isSmashed);
        Play.Press(KeyCode.Mouse0);
        Assert.False(monument.isSmashed);
        Play.Press(KeyCode.Space);
        Assert.True(Player().position.y > 1);
        // An exception counts here only as it shows in the captured console text.
        Assert.DoesNotContain("Exception", log.ToString());
    }

    [Fact]
    public void TheFollowCameraOrbitsWithTheMouseIsPulledInBeforeGeometryAndFreesTheCursorWhilePaused()
    {
        Play.Load("Level1");
        var follow = Object.FindObjectOfType<PlayerFollow>();
        var wall = new GameObject("Wall");
        wall.AddComponent<MeshCollider>();
        // The wall 2.5 behind the player lies inside the camera's usual distance of 4, so the
        // camera is drawn in to 2.
        wall.transform.position = new Vector3(0, 2, -2.5f);
        Play.Frames(1);
        Assert.Equal(-2, follow.myCamera.transform.localPosition.z, 3);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Cursor.visible);
        Object.Destroy(wall);

        Play.Hold("Mouse X", 9, 1);
        var forward = follow.transform.forward;
        Assert.Equal(45, System.MathF.Atan2(forward.x, forward.z) / Mathf.Deg2Rad, 2);
        // -100 of Mouse Y would tilt far past straight down, yet the pitch ends at 85 degrees, and
        // with the wall gone the camera is back at distance 4.
        Play.Hold("Mouse Y", -100, 1);
        Assert.Equal(-4, follow.myCamera.transform.localPosition.z, 3);
        Assert.Equal(85, System.MathF.Asin(-follow.transform.forward.y) / Mathf.Deg2Rad, 2);
        Play.Press(KeyCode.Escape);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);
    }

    [Fact]
    public void TheAnchorCameraSitsAtItsAnchorAndTheMouseTurnsItsOffset()
    {
        foreach (var (level, anchor) in new[] { ("Level1", "FullBodyAnchor"), ("Level2", "OverShoulderAnchor") }) {
            Play.Load(level);
            var camera = Object.FindObjectOfType<CameraController>();
            var target = camera.camPositions.First(t => t.name == anchor).position;
            // 11.25 units of Mouse X give a 45-degree yaw; turned that far, the offset (0, 2, -6)
            // becomes about (-4.24, 2, -4.24), looking back at the anchor.
            Play.Hold("Mouse X", 11.25f, 1);
            var offset = Quaternion.AngleAxis(45, Vector3.up) * new Vector3(0, 2, -6);
            Assert.Equal(0, Vector3.Distance(target + offset, camera.transform.position), 3);
            Assert.Equal(1, Vector3.Dot(camera.transform.forward, -offset.normalized), 3);
            // Mouse Y pitches about the camera's own right, keeping its heading.
            Play.Hold("Mouse Y", 2.5f, 1);
            var pitched = camera.transform.position - target;
            Assert.Equal(pitched.x, pitched.z, 3);
            Assert.True(pitched.y > 2.5f);
        }
    }

    [Fact]
    public void SoundsTakeTurnsOverTheExtraSourcesWithTheOriginalSettings()
    {
        Play.Load("Level1");
        Play.Frames(2);
        var player = Object.FindObjectOfType<PlayerController>();
        var events = Object.FindObjectOfType<AnimationEvent>();
        var sources = player.GetComponentsInChildren<AudioSource>();
        sources[0].volume = 0.3f;
        sources[0].spatialBlend = 0.7f;
        // sources[0] is the original; each play takes the next of the four extra sources in turn.
        events.PlaySound("Footstep");
        events.PlaySound("Punch");
        events.PlaySound("Rewind");
        player.PlayAssembleSound();
        // An unknown name takes no turn, or else the Punch after it would not land back on
        // sources[1].
        events.PlaySound("Unknown");
        Assert.Equal(new[] { "footstep", "punch", "rewind", "assemble" }, sources.Skip(1).Select(s => s.clip.name));
        Assert.Equal(1, sources[1].volume);
        // The footstep keeps volume 1 and a pitch of 0.6 to 0.8, while the other clips copy the
        // original source's settings as changed above after the level started.
        Assert.InRange(sources[1].pitch, 0.6f, 0.8f);
        Assert.Equal(0.3f, sources[2].volume);
        Assert.Equal(sources[0].pitch, sources[2].pitch);
        Assert.Equal(0.7f, sources[2].spatialBlend);
        events.PlaySound("Punch");
        Assert.Equal("punch", sources[1].clip.name);
    }
}
