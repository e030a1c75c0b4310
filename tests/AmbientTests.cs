using UnityEngine;
using Xunit;

public class AmbientTests
{
    [Fact]
    public void SelfDestructRemovesItsObjectAfterItsTime()
    {
        Game.Open("Level");
        SelfDestruct flash = Game.Find<SelfDestruct>();
        Game.Run("wait 2.95");
        Assert.True(flash);
        Game.Run("wait 0.1");
        Assert.False(flash);
    }

    [Fact]
    public void RendererVisibilityFollowsTheCamera()
    {
        Game.Open("Level");
        OptimiseRenderer package = Game.Find<OptimiseRenderer>();
        Assert.True(package.visible);
        Game.Find<Mechanics>().transform.eulerAngles = new Vector3(0, 180, 0);
        Game.Run("wait 0.1");
        Assert.False(package.visible);
    }
}
