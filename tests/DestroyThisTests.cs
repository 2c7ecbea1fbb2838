using UnityEngine;
using Xunit;

public class DestroyThisTests
{
    [Fact]
    public void TheObjectIsGoneAfterTimeToWaitAndNotBefore()
    {
        GameObject spark = null;
        Play.Build(() => {
            spark = new GameObject("Spark");
            spark.AddComponent<DestroyThis>().timeToWait = 1;
        });
        Play.Frames(58);
        Assert.True(spark);
        Play.Frames(4);
        Assert.False(spark);
    }
}
