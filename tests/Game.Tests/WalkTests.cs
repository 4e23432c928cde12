/*
 * Builds a level with a TouchController on the top camera, a cursor template and a
 * PlayerController, then simulates presses and direct target calls. The tests check the cursor
 * ping, the ping sound, animator flags, facing, and where the walk ends.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WalkTests : LevelTest
{
    PlayerController player;
    GameObject cursor;

    void BuildTapLevel()
    {
        BuildLevel();
        TopCamera().gameObject.AddComponent<TouchController>().interactibleMask = Mask("Floor", "Sign");
        cursor = new GameObject("Cursor");
        cursor.AddComponent<Animator>();
        cursor.AddComponent<CursorBing>();
        // Taps are expected to spawn copies of this object, which Unity names "Cursor(Clone)".
        Engine.MarkAsset(cursor);
        player = Player(new Vector3(1.5f, 0.5f, 1.5f));
        player.cursor = cursor;
        player.pingSound = new AudioClip();
        Run(1.1f);
    }

    [Fact]
    public void ATapOnTheStepPingsAndWalksThereJumpingUp()
    {
        BuildTapLevel();
        Animator animator = player.GetComponent<Animator>();
        Press(new Vector3(9, 0, 9), 0.05f);
        GameObject ping = GameObject.Find("Cursor(Clone)");
        // The tap at (9, 9) lands on the step, and the ping is expected at y 1.1. The walk later
        // ends at the centre of that cell, (8.5, 8.5).
        Near(new Vector3(9, 1.1f, 9), ping.transform.position);
        Engine.Step();
        Assert.Contains("cursor_trigger", ping.GetComponent<Animator>().triggers);
        Assert.Equal(new[] { player.pingSound }, player.GetComponent<AudioSource>().oneShots);

        bool moved = false, jumped = false;
        Vector3 facing = Vector3.zero;
        for (int frame = 0; frame < 600; frame++)
        {
            Engine.Step();
            moved |= animator.GetBool("move_bool");
            jumped |= animator.GetBool("jump_bool");
            // At frame 10 the player is early in the diagonal walk from (1.5, 1.5) to (8.5, 8.5),
            // so it should face (1, 0, 1) normalised.
            if (frame == 10) facing = player.transform.forward;
        }
        // By the end of the 600 frames, the ping clone is expected to be destroyed and both
        // animator flags cleared.
        Assert.False(ping);
        Assert.True(moved && jumped);
        Near((Vector3.right + Vector3.forward).normalized, facing);
        Near(new Vector3(8.5f, 1.5f, 8.5f), player.transform.position);
        Assert.False(animator.GetBool("move_bool") || animator.GetBool("jump_bool"));
        Assert.Contains("interrupt trigger", animator.triggers);
    }

    [Fact]
    public void ARedirectTapWalksToItsPositionAndAHeldPressDoesNotWalk()
    {
        BuildTapLevel();
        Block("Sign", new Vector3(6.5f, 0.25f, 2.5f), new Vector3(1, 0.5f, 1), "Sign", "Redirect");
        // The tap at (6.9, 2.9) hits the Redirect sign, so the player is expected at the sign's
        // centre (6.5, 2.5) rather than the tapped point.
        Press(new Vector3(6.9f, 0, 2.9f), 0.05f);
        Run(5);
        Near(new Vector3(6.5f, 0.5f, 2.5f), player.transform.position);

        // A 0.3 s press on the start cell is expected to count as a hold, so the player stays at
        // the sign.
        Press(new Vector3(1.5f, 0, 1.5f), 0.3f);
        Run(3);
        Near(new Vector3(6.5f, 0.5f, 2.5f), player.transform.position);
    }

    [Fact]
    public void RecheckPathWalksAgainToTheEndOfTheOldPathWithoutCursorOrSound()
    {
        BuildTapLevel();
        player.SetPlayerTargetByVector(new Vector3(1.5f, 0, 8.5f));
        Run(0.2f);
        // The player is teleported mid-walk and RecheckPath is called. It must replan to the same
        // end without spawning a cursor or playing the sound.
        player.transform.position = new Vector3(6.5f, 0.5f, 1.5f);
        player.RecheckPath();
        Run(5);
        Near(new Vector3(1.5f, 0.5f, 8.5f), player.transform.position);
        Assert.Null(GameObject.Find("Cursor(Clone)"));
        Assert.Empty(player.GetComponent<AudioSource>().oneShots);
    }

    [Fact]
    public void WalkingOffTheStepFallsToTheFloor()
    {
        BuildTapLevel();
        player.transform.position = new Vector3(8.5f, 1.5f, 8.5f);
        // The target is on the floor two cells west of the step, so the walk crosses the step's
        // edge, and fall_bool must be set on some frame within 120.
        player.SetPlayerTargetByVector(new Vector3(6.5f, 0, 8.5f));
        bool fell = false;
        for (int frame = 0; frame < 120; frame++)
        {
            Engine.Step();
            fell |= player.GetComponent<Animator>().GetBool("fall_bool");
        }
        Assert.True(fell);
        Near(new Vector3(6.5f, 0.5f, 8.5f), player.transform.position);
    }
}
