/*
 * Drives the door and level-exit scripts through whole 1/60 s frames and checks the scene flow
 * they start. In the first test, a PlayerController walks onto a door trigger. The test expects
 * the door animator to turn on, the player to finish on the Trigger object, victory animation and
 * sound, values written to PlayerPrefs, and Level 2 loaded about 3.5 s later. In the second test,
 * a body is moved into a NextLevel exit, the Temp scene loads, and TempLevel then sends the game
 * back through a SceneLoader.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class DoorTests : LevelTest
{
    [Fact]
    public void AtTheDoorThePlayerDancesToTheTriggerTheLevelIsSavedAndTheNextLoads()
    {
        foreach (string scene in new[] { "Intro", "Title", "LevelSelect", "Level 1", "Level 2" }) Engine.AddScene(scene);
        SceneManager.LoadScene("Level 1");
        BuildLevel();
        // The save object and loader are built as a level scene holds them, before the first Run
        // starts their scripts.
        MenuTests.SavedState();
        MenuTests.LoadController();
        PlayerController player = Player(new Vector3(1.5f, 0.5f, 1.5f));
        player.victorySound = new AudioClip();
        GameObject door = Block("Door", new Vector3(1.5f, 0.5f, 6.5f), Vector3.one, "Default", trigger: true);
        var open = door.AddComponent<OpenDoor>();
        open.ani = door.AddComponent<Animator>();
        // The player is expected to end on this object's position, two units past the door centre.
        new GameObject("Trigger").transform.position = new Vector3(1.5f, 0.5f, 8.5f);
        // 1.1 s is 66 frames, and the door animator must still be off, so nothing before the
        // player's arrival enables it.
        Run(1.1f);
        Assert.False(open.ani.enabled);

        player.SetPlayerTargetByVector(new Vector3(1.5f, 0, 6.5f));
        Run(2.5f);
        // The target was the door cell at z 6.5, but the player is expected to finish at the
        // Trigger's z 8.5.
        Near(new Vector3(1.5f, 0.5f, 8.5f), player.transform.position);
        Assert.True(open.ani.enabled);
        Animator animator = player.GetComponent<Animator>();
        Assert.True(animator.GetBool("victory_bool"));
        Assert.Contains("victory_trigger", animator.triggers);
        Assert.Contains(player.victorySound, player.GetComponent<AudioSource>().oneShots);
        // Reaching the door stores 2 for the current level and 1 for the next one.
        Assert.Equal(2, PlayerPrefs.GetInt("Level 1"));
        Assert.Equal(1, PlayerPrefs.GetInt("Level 2"));
        // A new target after the victory is ignored: the player stays put, and the private
        // currentState field, read by reflection, reads VICTORY.
        player.SetPlayerTargetByVector(new Vector3(1.5f, 0, 1.5f));
        Run(0.5f);
        Near(new Vector3(1.5f, 0.5f, 8.5f), player.transform.position);
        Assert.Equal("VICTORY", Field<object>(player, "currentState").ToString());

        // A later entry must not lower a saved value: with Level 2 already at 2, the door leaves
        // it at 2 instead of writing 1.
        PlayerPrefs.SetInt("Level 2", 2);
        door.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        Assert.Equal(2, PlayerPrefs.GetInt("Level 2"));

        // The scene change is delayed: the scene is still Level 1 after 2.5 s more, and Level 2
        // one second later.
        Run(2.5f);
        Assert.Equal("Level 1", SceneManager.GetActiveScene().name);
        Run(1);
        Assert.Equal("Level 2", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void NextLevelLoadsItsSceneForThePlayerAndTempLevelUnlocksAndMovesOn()
    {
        foreach (string scene in new[] { "Intro", "Title", "Temp", "Level 1", "Level 2" }) Engine.AddScene(scene);
        SceneManager.LoadScene("Level 1");
        GameObject next = Block("Exit", new Vector3(0, 0.5f, 0), Vector3.one, "Default", trigger: true);
        next.AddComponent<NextLevel>().next_level = "Temp";
        var walker = Block("Player", new Vector3(0, 0.5f, 3), Vector3.one * 0.5f, "Default");
        walker.AddComponent<Rigidbody>().isKinematic = true;
        // One frame with the walker three units away lets physics see both colliders apart before
        // the walker is moved into the exit.
        Engine.Step();
        walker.transform.position = Vector3.zero;
        Run(0.1f);
        // NextLevel loads the scene named in next_level within 6 frames.
        Assert.Equal("Temp", SceneManager.GetActiveScene().name);

        MenuTests.SavedState();
        new GameObject("Temp").AddComponent<TempLevel>().loader = MenuTests.LoadController();
        Run(3.1f);
        // A key that was never set reads 0, so a product of 1 requires TempLevel to have set both
        // levels.
        Assert.Equal(1, PlayerPrefs.GetInt("Level 1") * PlayerPrefs.GetInt("Level 2"));
        Assert.Equal("Level 1", SceneManager.GetActiveScene().name);
    }
}
