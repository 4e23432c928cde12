/*
 * Lays unit trigger cubes 3 apart along x, each carrying one tutorial script, and moves a player
 * with a kinematic Rigidbody and a child Feet collider onto each in turn. After each script's
 * timer, the test checks the objects that script shows, hides, moves, animates or rewrites. The
 * order matters: the Mover is linked to the Ping pad, and later checks rely on state left by
 * earlier visits.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests : LevelTest
{
    static GameObject Hidden(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Placing the cubes 3 apart with unit size keeps the half-size feet inside one trigger at a
    /// time.
    /// </summary>
    static GameObject Trigger(string name, float x) => Block(name, new Vector3(x, 0.5f, 0), Vector3.one, "Default", trigger: true);

    [Fact]
    public void EachHintShowsHidesMovesPlaysOrSwitchesWhatItNamesAtItsTime()
    {
        var player = new GameObject("Player");
        player.AddComponent<Rigidbody>().isKinematic = true;
        var feet = Block("Feet", Vector3.zero, Vector3.one * 0.5f, "Default", "Player");
        feet.transform.SetParent(player.transform);
        // Starting at z -5 keeps the player clear of every trigger until the first visit.
        player.transform.position = new Vector3(0, 0.5f, -5);

        var ping = Trigger("Ping", 6).AddComponent<DeactivatePing>();
        ping.activate = Hidden("Activate");
        ping.deactivate = new GameObject("Deactivate");
        ping.invoketimer = 0.5f;
        var mover = Trigger("Mover", 0).AddComponent<ActivateObject>();
        mover.MotionObjects = new GameObject("Bridge");
        mover.MotionObjects.transform.position = new Vector3(0, 5, 0);
        mover.MotionObjectsMoveLocation = new Vector3(0, 2, 0);
        mover.TutorialAnim = Hidden("Hint");
        mover.tutorialActivate = true;
        // The Mover is handed the Ping pad, and visiting the Mover is what sets ping.activated.
        mover.conePad = ping.gameObject;
        mover.invokeTimer = 0.5f;
        var slide = Trigger("Slide", 3).AddComponent<ActivateSlideAnim>();
        slide.slideAnim = Hidden("SlideHint");
        slide.timer = 0.5f;
        var tutorial = Trigger("Tutorial", 9).AddComponent<Tutorialtrigger>();
        tutorial.status = new GameObject("Status").AddComponent<Text>();
        tutorial.anim = new GameObject("TutorialAnim").AddComponent<Animator>();
        tutorial.anim.enabled = false;
        var glow = Trigger("Glow", 12).AddComponent<GlowTrigger>();
        glow.glow = Hidden("GlowLight");
        var doors = Trigger("Switch", 15).AddComponent<SwitchTriggers>();
        doors.animObj = new GameObject("Doors").AddComponent<Animator>();
        doors.AnimationName = "Open";
        Engine.Step();

        void VisitFor(float x, float seconds)
        {
            player.transform.position = new Vector3(x, 0.5f, 0);
            Run(seconds);
        }
        VisitFor(0, 0.6f);
        Assert.True(mover.TutorialAnim.activeSelf && ping.activated);
        VisitFor(3, 0.6f);
        Assert.False(mover.TutorialAnim.activeSelf);
        Assert.True(slide.slideAnim.activeSelf);
        // After 0.2 s the 0.5 s invoketimer has not run out, so the activate object is still
        // hidden. The further 0.4 s brings the total to 0.6 s, past the timer.
        VisitFor(6, 0.2f);
        Assert.False(slide.slideAnim.activeSelf);
        Assert.False(ping.deactivate.activeSelf || ping.activate.activeSelf);
        Run(0.4f);
        Assert.True(ping.activate.activeSelf);
        VisitFor(9, 0.1f);
        Assert.Equal("Slide highlighted boxes", tutorial.status.text);
        // The Tutorial trigger enables the animator and switches its own object off.
        Assert.True(tutorial.anim.enabled && !tutorial.gameObject.activeSelf);
        VisitFor(12, 0.1f);
        Assert.True(glow.glow.activeSelf);
        VisitFor(15, 0.1f);
        Assert.False(glow.glow.activeSelf);
        Assert.Equal("Open", doors.animObj.playedState);
        // Seven more seconds let the status text change and let the bridge move from y 5 to within
        // 0.05 of its target y 2.
        Run(7);
        Assert.Equal("Move to the door", tutorial.status.text);
        Assert.InRange(mover.MotionObjects.transform.position.y, 2, 2.05f);

        // GlowEffectPowerSwitch is tested without any trigger: turnMeOff and turnMeOn set its
        // child bulb inactive and active with no step in between.
        var power = new GameObject("Power").AddComponent<GlowEffectPowerSwitch>();
        GameObject bulb = new GameObject("Bulb");
        bulb.transform.SetParent(power.transform);
        power.turnMeOff();
        Assert.False(bulb.activeSelf);
        power.turnMeOn();
        Assert.True(bulb.activeSelf);
    }
}
