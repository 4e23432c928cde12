using UnityEngine;
using Xunit;

public class PushTests : LevelTest
{
    [Theory]
    [InlineData(PushableBlockV2.RayDirection.NegX, -1)]
    [InlineData(PushableBlockV2.RayDirection.PosX, 1)]
    public void AShadowWithinReachPushesTheBlockOutToItsOwnSide(PushableBlockV2.RayDirection direction, int side)
    {
        BuildLevel();
        var go = new GameObject("Block");
        go.transform.position = new Vector3(2, 0.5f, 8.5f);
        var block = go.AddComponent<PushableBlockV2>();
        block.shadowMask = Mask("Shadow");
        block.RadiusToEdge = 0.5f;
        block.rayDirection = direction;
        Run(1.1f);
        Block("Shadow", new Vector3(2 + side * 0.8f, 0.5f, 8.5f), Vector3.one, "Shadow");
        Run(0.1f);
        float surface = 2 + side * 0.3f;
        Assert.Equal(0.55f, side * (surface - go.transform.position.x), 3);
    }
}
