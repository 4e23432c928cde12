/*
 * Sets up lamps running raycastForward or raycastUp in front of shadow boxes and checks the shadow
 * objects they produce. The checks cover their size and place between box and wall, their material
 * and components, how they follow a moved box, and how LightSwitch messages, a NavGate and
 * LightStartCondition act on them. Objects are read back by tag or name after each Engine.Step.
 */
using UnityEngine;
using Xunit;

public class RaycastLightTests : LevelTest
{
    GameObject lamp, box;

    /// <summary>A light at the origin casting along +z, a ShadowBox 3 ahead and a Wall at z 9.5.</summary>
    void BuildLamp()
    {
        lamp = new GameObject("Lamp");
        lamp.transform.position = new Vector3(0, 0.5f, 0);
        lamp.AddComponent<raycastForward>();
        box = Block("ShadowBox", new Vector3(0, 0.5f, 3), Vector3.one, "ShadowBox");
        Block("Wall", new Vector3(0, 2, 10), new Vector3(20, 6, 1), "Wall");
    }

    [Fact]
    public void ATranslucentShadowBlockStretchesToTheWallFollowsTheBoxAndGoesWithTheLight()
    {
        BuildLamp();
        var upLamp = new GameObject("UpLamp");
        upLamp.transform.position = new Vector3(8, 0.5f, 3);
        raycastUp up = upLamp.AddComponent<raycastUp>();
        Block("UpBox", new Vector3(8, 3, 3), Vector3.one, "ShadowBox");
        Block("Beam", new Vector3(8, 8, 3), new Vector3(0.6f, 1, 4), "Wall");
        new GameObject("Switch").AddComponent<LightSwitch>().lightsToControl = new[] { lamp, upLamp };
        Engine.Step();
        GameObject shadow = GameObject.FindGameObjectWithTag("Shadow"), upShadow = Field<GameObject>(up, "shadow");
        // The up box's top is at y 3.5 and the beam's underside at y 7.5, so the shadow is 4 tall
        // and centred at y 5.5.
        Near(new Vector3(1, 4, 1), upShadow.transform.localScale);
        Near(new Vector3(8, 5.5f, 3), upShadow.transform.position);
        Assert.Equal(LayerMask.NameToLayer("Shadow"), shadow.layer);
        // The box's far face is at z 3.5 and the wall's near face at z 9.5, which gives the length
        // 6.
        Near(new Vector3(1, 1, 6), shadow.transform.localScale);
        Near(new Vector3(-3.5f, 0.5f, 3), shadow.transform.position);
        Material material = shadow.GetComponent<Renderer>().material;
        // Alpha 0.8, render queue 3000, mode 3 and premultiplied alpha are the settings of Unity's
        // Standard shader in its Transparent mode.
        Assert.Equal(0.8f, material.color.a);
        Assert.Equal(3000, material.renderQueue);
        Assert.Equal(3, material.GetFloat("_Mode"));
        Assert.True(material.IsKeywordEnabled("_ALPHAPREMULTIPLY_ON") && !material.IsKeywordEnabled("_ALPHABLEND_ON"));
        Assert.True(shadow.GetComponent<Rigidbody>().isKinematic);
        Assert.True(shadow.GetComponent<UnityEngine.AI.NavMeshObstacle>().carving);
        Assert.NotNull(shadow.GetComponent<ShadowKey>());

        box.transform.position = new Vector3(0, 0.5f, 5);
        Engine.Step();
        // With the box at z 5 the gap to the wall shrinks from 6 to 4, and the expected x moves
        // from -3.5 to -2.5 with it.
        Near(new Vector3(-2.5f, 0.5f, 5), shadow.transform.position);

        GameObject.Find("Switch").SendMessage("TurnOnAndOffWithLightSwitch");
        Engine.Step();
        // Unity's bool conversion reports destroyed objects as false, so this checks that the
        // switch destroyed both shadows.
        Assert.False(shadow || upShadow);
        Assert.False(lamp.activeSelf || upLamp.activeSelf);
        GameObject.Find("Switch").SendMessage("TurnOnAndOffWithLightSwitch");
        Engine.Step();
        Assert.True(lamp.activeSelf && upLamp.activeSelf);
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("Shadow").Length);

        // At x 5 the box is off the forward lamp's line along x 0, so only the up lamp's shadow
        // should remain.
        box.transform.position = new Vector3(5, 0.5f, 5);
        Engine.Step();
        Assert.Single(GameObject.FindGameObjectsWithTag("Shadow"));
    }

    [Fact]
    public void AShadowEnteringAGateLiftsItAndDestroyingTheShadowLowersIt()
    {
        BuildLamp();
        GameObject gate = Block("Gate", new Vector3(-3.75f, 0.5f, 6), new Vector3(1, 1, 1), "Default", "NavGate", true);
        gate.AddComponent<NavGate>();
        Run(0.1f);
        // While the shadow is over it, the gate is expected 10 above its placed height. It should
        // return once DeactivateLight removes the shadow.
        Near(new Vector3(-3.75f, 10.5f, 6), gate.transform.position);

        lamp.GetComponent<raycastForward>().DeactivateLight();
        Engine.Step();
        Near(new Vector3(-3.75f, 0.5f, 6), gate.transform.position);
    }

    [Fact]
    public void ALightThatStartsOffIsOffUntilSwitchedOn()
    {
        BuildLamp();
        lamp.AddComponent<LightStartCondition>().startOff = true;
        new GameObject("Switch").AddComponent<LightSwitch>().lightsToControl = new[] { lamp };
        Engine.Step();
        // With startOff set before the first step, the lamp is expected inactive after that step.
        // The first toggle turns it on and brings a shadow back.
        Assert.False(lamp.activeSelf);
        GameObject.Find("Switch").SendMessage("TurnOnAndOffWithLightSwitch");
        Engine.Step();
        Assert.True(lamp.activeSelf);
        Assert.NotNull(GameObject.FindGameObjectWithTag("Shadow"));
    }
}
