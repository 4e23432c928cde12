/*
 * Checks that a NavigationController on a non-kinematic rigidbody climbs the one-unit step of the
 * built level and then rides the step when it moves. The jump is watched frame by frame.
 */
using UnityEngine;
using Xunit;

public class GridWalkerTests : LevelTest
{
    [Fact]
    public void TheWalkerJumpsUpTheStepWithGravityOffAndRidesItUp()
    {
        BuildLevel();
        var go = new GameObject("Walker");
        go.transform.position = new Vector3(6.5f, 0.5f, 8.5f);
        go.AddComponent<BoxCollider>().size = new Vector3(0.6f, 1, 0.6f);
        var body = go.AddComponent<Rigidbody>();
        var walker = go.AddComponent<NavigationController>();
        walker.walkableMask = Mask("Floor");
        walker.wallClipMask = Mask("Floor");
        Run(1.1f);

        walker.SetPlayerTargetByVector(new Vector3(8.5f, 1, 8.5f));
        bool gravityOffInJump = false;
        for (int frame = 0; frame < 180; frame++)
        {
            Engine.Step();
            // Flags any frame where gravity is off while the walker is above its 0.5 start, that
            // is, mid-jump.
            gravityOffInJump |= !body.useGravity && go.transform.position.y > 0.6f;
        }
        // Gravity must have been off during the jump and be back on after landing.
        Assert.True(gravityOffInJump && body.useGravity);
        Assert.True(Vector3.Distance(new Vector3(8.5f, 1.5f, 8.5f), go.transform.position) < 0.2f);

        GameObject step = GameObject.Find("Step");
        float before = go.transform.position.y;
        for (int frame = 0; frame < 30; frame++)
        {
            step.transform.position += Vector3.up * 0.02f;
            Engine.Step();
        }
        Run(0.1f);
        // Thirty frames of 0.02 raise the step 0.6, and the walker must rise the same amount to
        // two decimals.
        Assert.Equal(before + 0.6f, go.transform.position.y, 2);
    }
}
