/*
 * Runs the enemy and the googly eye frame by frame through Play, at a fixed 1/60 second a frame,
 * moving the player, walls and the eye by setting their transforms between steps and checking
 * positions after each run of frames.
 */
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class EnemyTests
{
    [Fact]
    public void TheEnemyWandersNearItsSpawn()
    {
        Play.Load("Level1");
        // Put far off so that the enemy's moves come from wandering alone.
        Object.FindObjectOfType<PlayerController>().transform.position = new Vector3(100, 1, 100);
        var enemy = Object.FindObjectOfType<Enemy>().transform;
        var spawn = enemy.position;
        float farthest = 0;
        // 1200 frames are 20 seconds of wandering.
        for (int i = 0; i < 1200; i++) {
            Play.Frames(1);
            Assert.InRange(enemy.position.x - spawn.x, -10, 10);
            Assert.InRange(enemy.position.z - spawn.z, -10, 10);
            farthest = Mathf.Max(farthest, Vector3.Distance(enemy.position, spawn));
        }
        Assert.True(farthest > 1);
    }

    [Fact]
    public void TheEnemyChasesAPlayerSeenInItsArcAndRangeNotThroughAWallAndGivesUpBeyondRange()
    {
        Play.Load("Level1");
        var enemy = Object.FindObjectOfType<Enemy>();
        // With no wandering, any move it makes is a chase.
        enemy.secondsPerWander = float.MaxValue;
        // A unit lower, so that its sight line meets the player's box instead of grazing its top.
        enemy.transform.position = new Vector3(6, 0, 8);
        var player = Object.FindObjectOfType<PlayerController>().transform;
        Play.Frames(30);
        Assert.Equal(8, enemy.transform.position.z);

        var wall = new GameObject("Wall");
        wall.AddComponent<MeshCollider>();
        wall.transform.position = new Vector3(6, 2, 10);
        wall.transform.localScale = new Vector3(3, 4, 0.5f);
        // The wall at z 10, 3 wide and 4 tall, stands between the enemy at z 8 and the player at z
        // 13.
        player.position = new Vector3(6, 1, 13);
        Play.Frames(30);
        Assert.Equal(8, enemy.transform.position.z);

        // Moved behind the player, the wall no longer blocks the sight line.
        wall.transform.position = new Vector3(6, 2, 15);
        Play.Frames(30);
        Assert.True(enemy.transform.position.z > 9);
        // One frame with the player far ahead puts it beyond range; moved then to x 40, it must
        // not draw the enemy off x 6.
        player.position = new Vector3(6, 1, 40);
        Play.Frames(1);
        player.position = new Vector3(40, 1, 10);
        Play.Frames(60);
        Assert.Equal(6, enemy.transform.position.x, 3);
    }

    [Fact]
    public void ThePupilTrailsTheEyesMotionAndStaysWithinTheRim()
    {
        Googly eye = null;
        Play.Build(() => {
            eye = new GameObject("Eye").AddComponent<Googly>();
            eye.pupil = new GameObject("Pupil");
            eye.pupil.transform.SetParent(eye.transform);
        });
        Play.Frames(1);
        for (int i = 0; i < 20; i++) {
            eye.transform.position += new Vector3(0.5f, 0, 0);
            Play.Frames(1);
            Assert.InRange(Vector3.Distance(eye.pupil.transform.position, eye.transform.position), 0, eye.mySize - eye.pupilSize + 0.01f);
        }
        // After 20 steps of 0.5 the pupil has to lag more than 0.4 behind the eye's centre in x.
        Assert.True(eye.pupil.transform.position.x < eye.transform.position.x - 0.4f);
    }
}
