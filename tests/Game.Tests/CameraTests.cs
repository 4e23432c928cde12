/*
 * Tests two camera behaviours. The first is CameraController's two-finger pinch, which zooms down
 * to a limit and eases back once the fingers lift. The second is an ActivateCamera trigger that
 * the player walks onto. Once stepped on, it moves the camera and the player, disarms itself, arms
 * its partner and stores TutorialCompleted in PlayerPrefs. With endLevel set, it shows the title
 * objects after a delay.
 */
using UnityEngine;
using Xunit;

public class CameraTests : LevelTest
{
    /// <summary>
    /// Both fingers sit at y 540 and move only along x, so a pinch changes only their horizontal
    /// spread.
    /// </summary>
    static Touch Finger(float x, float dx, TouchPhase phase) =>
        new Touch { position = new Vector2(x, 540), deltaPosition = new Vector2(dx, 0), phase = phase };

    [Fact]
    public void APinchZoomsInTowardItsCentreDownToFiveAndEasesBackWhenReleased()
    {
        Camera camera = TopCamera();
        camera.orthographicSize = 8;
        camera.gameObject.AddComponent<CameraController>();
        Engine.Step();
        for (int frame = 0; frame < 6; frame++)
        {
            // The fingers are 2 * spread apart around x 1260, going from 200 to 400 pixels over
            // six frames while each moves 10 pixels outward. Starting from 8, the size is expected
            // to stop at 5.
            float spread = 100 + 20 * frame;
            TouchPhase phase = frame == 0 ? TouchPhase.Began : TouchPhase.Moved;
            Engine.SetTouches(Finger(1260 - spread, -10, phase), Finger(1260 + spread, 10, phase));
            Engine.Step();
        }
        Assert.Equal(5, camera.orthographicSize);
        // The zoom moves the camera toward the pinch centre, so x passes 6 while z stays at 5.
        Assert.True(camera.transform.position.x > 6);
        Assert.Equal(5, camera.transform.position.z, 3);

        // With no touches left, five seconds are expected to bring the size back to 8 and the
        // camera back to (5, 10, 5).
        Engine.SetTouches();
        Run(5);
        Assert.Equal(8, camera.orthographicSize, 2);
        Assert.True(Vector3.Distance(new Vector3(5, 10, 5), camera.transform.position) < 0.01f);
    }

    [Fact]
    public void TheCameraTriggerMovesCameraAndPlayerOnceReArmsItsPartnerAndEndsTheTutorial()
    {
        BuildLevel();
        Camera camera = TopCamera();
        var controller = camera.gameObject.AddComponent<CameraController>();
        controller.startSpeed = 0.5f;
        controller.speedRateOfChange = 2;
        PlayerController player = Player(new Vector3(1.5f, 0.5f, 1.5f));
        var title = new GameObject("TitleUI");
        var image = new GameObject("TitleImage");
        title.SetActive(false);
        image.SetActive(false);
        var partner = Block("Partner", new Vector3(8.5f, 0.5f, 1.5f), Vector3.one, "Default", trigger: true).AddComponent<ActivateCamera>();
        partner.triggerActive = false;
        var trigger = Block("CameraTrigger", new Vector3(1.5f, 0.5f, 3.5f), Vector3.one, "Default", trigger: true).AddComponent<ActivateCamera>();
        trigger.partner = partner.gameObject;
        trigger.moveLocation = new Vector3(3, 10, 8);
        trigger.playerMoveLocation = new Vector3(1.5f, 0, 8.5f);
        trigger.endLevel = true;
        trigger.TitleUICanvas = title;
        trigger.TitleImageeCanvas = image;
        Run(1.1f);

        player.SetPlayerTargetByVector(new Vector3(1.5f, 0, 3.5f));
        Run(0.5f);
        // Half a second after the walk onto the trigger at z 3.5, the trigger is disarmed, its
        // partner is armed and TutorialCompleted is 1.
        Assert.False(trigger.triggerActive);
        Assert.True(partner.triggerActive);
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialCompleted"));
        Run(4);
        // The player ends at playerMoveLocation raised to y 0.5, and the camera ends near
        // moveLocation.
        Near(new Vector3(1.5f, 0.5f, 8.5f), player.transform.position);
        Assert.True(Vector3.Distance(new Vector3(3, 10, 8), camera.transform.position) < 0.05f);

        // The walk back crosses the disarmed trigger at z 3.5 without being moved again, and the
        // title shows only after two more seconds.
        player.SetPlayerTargetByVector(new Vector3(1.5f, 0, 1.5f));
        Run(3);
        Near(new Vector3(1.5f, 0.5f, 1.5f), player.transform.position);
        Assert.False(title.activeSelf);
        Run(2);
        Assert.True(title.activeSelf && image.activeSelf);
    }
}
