/*
 * Drops a unit shadow block so that it overlaps a PushableBlockV2 on the side named by the block's
 * ray direction, then checks that one short run moves the block back along that axis.
 */
using UnityEngine;
using Xunit;

public class PushTests : LevelTest
{
    [Theory]
    [InlineData(PushableBlockV2.RayDirection.NegX, -1, 0, 0)]
    [InlineData(PushableBlockV2.RayDirection.PosX, 1, 0, 0)]
    [InlineData(PushableBlockV2.RayDirection.PosY, 0, 1, 0)]
    [InlineData(PushableBlockV2.RayDirection.PosZ, 0, 0, 1)]
    public void AShadowWithinReachPushesTheBlockOutToItsOwnSide(PushableBlockV2.RayDirection direction, int x, int y, int z)
    {
        BuildLevel();
        var go = new GameObject("Block");
        var start = new Vector3(2, 0.5f, 8.5f);
        go.transform.position = start;
        var block = go.AddComponent<PushableBlockV2>();
        block.shadowMask = Mask("Shadow");
        block.RadiusToEdge = 0.5f;
        block.rayDirection = direction;
        Run(1.1f);
        var side = new Vector3(x, y, z);
        Block("Shadow", start + side * 0.8f, Vector3.one, "Shadow");
        Run(0.1f);
        // The shadow's near face is 0.8 - 0.5 = 0.3 from the start. A result of 0.55 puts the
        // block centre 0.25 behind the start, so its 0.5 edge stops 0.05 short of that face.
        Vector3 surface = start + side * 0.3f;
        Assert.Equal(0.55f, Vector3.Dot(side, surface - go.transform.position), 3);
    }
}
