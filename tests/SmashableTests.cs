using System;
using UnityEngine;
using Xunit;

public class SmashableTests
{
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
    public void ConeSmashPushesAFragmentOutsideTheConeToItsOwnSideAtTheConeAngle()
    {
        Smashable monument = null;
        Play.Build(() => monument = Monument(new Vector3(0, 1, 2), new Vector3(2, 1, 0.5f)));
        Play.Frames(1);
        monument.ConeSmash(new Vector3(0, 1, 0), Vector3.forward, 10, 30);
        Play.Frames(1);
        Assert.Equal(0, Velocity(monument, 0).x, 3);
        Assert.True(Velocity(monument, 0).z > 9);
        Assert.Equal(30, MathF.Atan2(Velocity(monument, 1).x, Velocity(monument, 1).z) / Mathf.Deg2Rad, 2);
    }
}
