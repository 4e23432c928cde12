using System.Linq;
using UnityEngine;
using Xunit;

public class ShadowTests : LevelTest
{
    DirectionalSource source;
    GameObject caster;

    /// <summary>A box-cast light at the origin shining along +z onto a cube with a LightCollider.</summary>
    void BuildLight()
    {
        var camera = new GameObject("Camera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(0, 20, 0);
        camera.AddComponent<Camera>();
        GameObject light = GameObject.CreatePrimitive(PrimitiveType.Cube);
        light.transform.position = new Vector3(0, 0.5f, 0);
        source = light.AddComponent<DirectionalSource>();
        caster = GameObject.CreatePrimitive(PrimitiveType.Cube);
        caster.name = "Caster";
        caster.transform.position = new Vector3(0, 0.5f, 3);
        caster.AddComponent<LightCollider>().castsShadow = true;
    }

    static Mesh ShadowMesh(string name) => GameObject.Find(name).GetComponent<MeshFilter>().mesh;

    [Fact]
    public void TheShadowReachesTheWallAndGoesAndComesBackWithTheLight()
    {
        BuildLight();
        Block("Wall", new Vector3(0, 1, 8), new Vector3(6, 4, 1), "Default");
        Engine.Step();
        GameObject shadow = GameObject.Find("Caster_Shadow");
        Vector3[] vertices = ShadowMesh("Caster_Shadow").vertices;
        Assert.Equal(8, vertices.Length);
        Assert.Equal(4, vertices.Count(v => v.z == 7.5f));
        Assert.Equal(4, vertices.Count(v => v.z == 3.5f));
        Assert.True(shadow.GetComponent<MeshCollider>().enabled);
        Assert.Equal(shadow.GetComponent<MeshFilter>().mesh, shadow.GetComponent<MeshCollider>().sharedMesh);
        LineRenderer outline = caster.GetComponent<LineRenderer>();
        Assert.Equal(6, outline.numPositions);
        Assert.Equal(7.5f, outline.GetPosition(1).z);

        source.DeactivateLight();
        Assert.Empty(ShadowMesh("Caster_Shadow").vertices);
        Assert.False(shadow.GetComponent<MeshCollider>().enabled);

        source.ActivateLight();
        Assert.Equal(8, ShadowMesh("Caster_Shadow").vertices.Length);
        Assert.True(shadow.GetComponent<MeshCollider>().enabled);
    }

    [Fact]
    public void AMirrorWhereTheShadowLandsReflectsItAndIsClearedWithIt()
    {
        BuildLight();
        var mirror = Block("Mirror", new Vector3(0, 1, 8), new Vector3(4, 4, 0.2f), "Default", "Mirror");
        mirror.transform.forward = new Vector3(1, 0, 1);
        mirror.AddComponent<ShadowMirror>();
        Block("SideWall", new Vector3(-6, 1, 8), new Vector3(1, 4, 10), "Default");
        Engine.Step();
        Vector3[] reflected = ShadowMesh("Mirror_Shadow").vertices;
        Assert.Equal(8, reflected.Length);
        Assert.Equal(4, reflected.Count(v => Mathf.Abs(v.x + 5.5f) < 1e-3f));
        Assert.Equal(mirror, caster.GetComponent<LightCollider>().Mirror);

        source.DeactivateLight();
        Assert.Empty(ShadowMesh("Mirror_Shadow").vertices);
        Assert.False(GameObject.Find("Mirror_Shadow").GetComponent<MeshCollider>().enabled);
        Assert.Null(caster.GetComponent<LightCollider>().Mirror);
    }
}
