/*
 * Places box-shaped lights with a DirectionalSource in front of crates with a LightCollider, then
 * inspects the generated "_Shadow" meshes, their MeshColliders and the outline. The tests follow
 * the shadow onto walls and through chains of ShadowMirror reflections, and check that
 * DeactivateLight and ActivateLight clear and rebuild every link. Each mesh is found by the name
 * of its caster or mirror with "_Shadow" appended.
 */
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
        source = Source(new Vector3(0, 0.5f, 0), Vector3.one);
        caster = Crate("Caster", new Vector3(0, 0.5f, 3), Vector3.one);
    }

    /// <summary>A camera above, and a cube light with a DirectionalSource.</summary>
    static DirectionalSource Source(Vector3 position, Vector3 scale)
    {
        var camera = new GameObject("Camera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(0, 20, 0);
        camera.AddComponent<Camera>();
        // The camera is tagged MainCamera so Unity can return it as Camera.main. The light cube
        // gets no LightCollider, so it casts no shadow itself.
        return Crate("Light", position, scale, false).AddComponent<DirectionalSource>();
    }

    /// <summary>A cube that casts a shadow when it has a LightCollider.</summary>
    static GameObject Crate(string name, Vector3 position, Vector3 scale, bool lightCollider = true)
    {
        GameObject crate = GameObject.CreatePrimitive(PrimitiveType.Cube);
        crate.name = name;
        crate.transform.position = position;
        crate.transform.localScale = scale;
        if (lightCollider) crate.AddComponent<LightCollider>().castsShadow = true;
        return crate;
    }

    static Mesh ShadowMesh(string name) => GameObject.Find(name).GetComponent<MeshFilter>().mesh;

    [Fact]
    public void TheShadowReachesTheWallAndGoesAndComesBackWithTheLight()
    {
        BuildLight();
        Block("Wall", new Vector3(0, 1, 8), new Vector3(6, 4, 1), "Wall");
        Engine.Step();
        GameObject shadow = GameObject.Find("Caster_Shadow");
        Vector3[] vertices = ShadowMesh("Caster_Shadow").vertices;
        // The shadow is a box of 8 corners that runs from the caster's far face at z 3.5 to the
        // wall's near face at z 7.5.
        Assert.Equal(8, vertices.Length);
        Assert.Equal(4, vertices.Count(v => v.z == 7.5f));
        Assert.Equal(4, vertices.Count(v => v.z == 3.5f));
        Assert.True(shadow.GetComponent<MeshCollider>().enabled);
        // The collider shares the filter's mesh, so collisions use the same shape that is drawn.
        Assert.Equal(shadow.GetComponent<MeshFilter>().mesh, shadow.GetComponent<MeshCollider>().sharedMesh);
        LineRenderer outline = caster.GetComponent<LineRenderer>();
        // The caster's LineRenderer outline is expected to have 6 points, with the second one at
        // the wall's depth.
        Assert.Equal(6, outline.numPositions);
        Assert.Equal(7.5f, outline.GetPosition(1).z);

        // No Engine.Step follows DeactivateLight or ActivateLight, so the mesh must be cleared and
        // rebuilt within the call itself.
        source.DeactivateLight();
        Assert.Empty(ShadowMesh("Caster_Shadow").vertices);
        Assert.False(shadow.GetComponent<MeshCollider>().enabled);

        source.ActivateLight();
        Assert.Equal(8, ShadowMesh("Caster_Shadow").vertices.Length);
        Assert.True(shadow.GetComponent<MeshCollider>().enabled);
    }

    /// <summary>A thin mirror 4 high facing that way.</summary>
    static GameObject Mirror(string name, Vector3 center, float width, Vector3 forward)
    {
        var mirror = Block(name, center, new Vector3(width, 4, 0.2f), "Default", "Mirror");
        mirror.transform.forward = forward;
        mirror.AddComponent<ShadowMirror>();
        return mirror;
    }

    [Fact]
    public void AMirrorWhereTheShadowLandsReflectsItAndIsClearedWithIt()
    {
        BuildLight();
        // Forward (1,0,1) is a 45 degree normal. Reflecting +z off it gives (0,0,1) -
        // 2·(1/√2)·(1,0,1)/√2 = (-1,0,0), so the reflected shadow runs toward -x and ends on the
        // side wall's face at x -5.5.
        GameObject mirror = Mirror("Mirror", new Vector3(0, 1, 8), 4, new Vector3(1, 0, 1));
        Block("SideWall", new Vector3(-6, 1, 8), new Vector3(1, 4, 10), "Default");
        Engine.Step();
        Vector3[] reflected = ShadowMesh("Mirror_Shadow").vertices;
        Assert.Equal(8, reflected.Length);
        Assert.Equal(4, reflected.Count(v => Mathf.Abs(v.x + 5.5f) < 1e-3f));
        Assert.Equal(mirror, caster.GetComponent<LightCollider>().Mirror);

        source.DeactivateLight();
        Assert.Empty(ShadowMesh("Mirror_Shadow").vertices);
        Assert.False(GameObject.Find("Mirror_Shadow").GetComponent<MeshCollider>().enabled);
        // Turning the light off also clears the caster's link to the mirror.
        Assert.Null(caster.GetComponent<LightCollider>().Mirror);
    }

    [Fact]
    public void MirrorsFacingEachOtherEndTheReflectionWhereItComesBack()
    {
        BuildLight();
        GameObject first = Mirror("Mirror", new Vector3(0, 1, 8), 4, new Vector3(1, 0, 1));
        // The second mirror faces +x, so it sends the reflection back toward the first. The line x
        // + z = 8 is the first mirror's plane, and the 0.2 tolerance covers the 0.1·√2 ≈ 0.14
        // offset of its front face.
        GameObject second = Mirror("Facing", new Vector3(-6, 1, 8), 6, Vector3.right);
        Engine.Step();
        Vector3[] reflected = ShadowMesh("Facing_Shadow").vertices;
        Assert.Equal(8, reflected.Length);
        Assert.Equal(4, reflected.Count(v => Mathf.Abs(v.x + v.z - 8) < 0.2f));
        Assert.Equal(second, first.GetComponent<ShadowMirror>().child);

        source.DeactivateLight();
        Assert.Empty(ShadowMesh("Facing_Shadow").vertices);
    }

    [Fact]
    public void AMovedMirrorTakesTheReflectionToItsNewPlace()
    {
        BuildLight();
        // A forward of (-1,0,1) turns +z into +x toward Second. Second turns +x back into +z
        // toward the back wall.
        GameObject first = Mirror("Mirror", new Vector3(0, 1, 8), 4, new Vector3(-1, 0, 1));
        GameObject second = Mirror("Second", new Vector3(6, 1, 8), 4, new Vector3(-1, 0, 1));
        Block("BackWall", new Vector3(6, 1, 14.5f), new Vector3(12, 4, 1), "Default");
        Engine.Step();
        second.transform.position = new Vector3(6.5f, 1, 8);
        Engine.Step();
        Vector3[] reflected = ShadowMesh("Mirror_Shadow").vertices;
        Assert.Equal(8, reflected.Length);
        // After the move, Second's centre plane is z - x = 8 - 6.5 = 1.5. Its front face, 0.1 out
        // along the normal, adds 0.1·√2 ≈ 0.14, so the first reflection must end on the moved
        // mirror at z - x ≈ 1.64.
        Assert.Equal(4, reflected.Count(v => Mathf.Abs(v.x - v.z + 1.64f) < 0.01f));
        Assert.Equal(second, first.GetComponent<ShadowMirror>().child);

        source.DeactivateLight();
        // Switching off clears the chained Second_Shadow too, and switching on rebuilds both links
        // of the chain.
        Assert.Empty(ShadowMesh("Second_Shadow").vertices);
        source.ActivateLight();
        Assert.Equal(8, ShadowMesh("Mirror_Shadow").vertices.Length);
        Assert.Equal(8, ShadowMesh("Second_Shadow").vertices.Length);
    }

    [Fact]
    public void EveryColliderInTheCastIsRebuiltWhenTheLightMovesOrComesBackOn()
    {
        // The light spans x -1 to 5, so crate A (x 0 to 1) and crate B (x 3 to 4) are both in its
        // cast at different depths. Each crate's shadow is checked after the move and again after
        // the off-and-on toggle.
        source = Source(new Vector3(2, 1.5f, -1), new Vector3(6, 2, 1));
        Crate("A", new Vector3(0.5f, 1.5f, 4), Vector3.one);
        Crate("B", new Vector3(3.5f, 1.5f, 6), new Vector3(1, 1, 2));
        Block("Wall", new Vector3(2, 1.5f, 10.5f), new Vector3(12, 5, 1), "Default");
        Engine.Step();
        source.transform.position += Vector3.up;
        Engine.Step();
        Assert.Contains(ShadowMesh("A_Shadow").vertices, v => v.y == 1.5f);
        Assert.Contains(ShadowMesh("B_Shadow").vertices, v => v.y == 1.5f);

        source.DeactivateLight();
        source.ActivateLight();
        Assert.NotEmpty(ShadowMesh("A_Shadow").vertices);
        Assert.NotEmpty(ShadowMesh("B_Shadow").vertices);
    }

    [Fact]
    public void ASweepingLightCastsTheAngledShadowOntoTheWall()
    {
        source = Source(Vector3.zero, Vector3.one);
        source.Sweeping = true;
        source.lightRadius = 7;
        Crate("Crate", new Vector3(1, 1, 4), Vector3.one);
        // The wall's near face is at z 9. Half of the sweeping light's shadow vertices are
        // expected on it, whatever the total count.
        Block("Wall", new Vector3(0, 1, 9.5f), new Vector3(20, 20, 1), "Default");
        Engine.Step();
        Vector3[] vertices = ShadowMesh("Crate_Shadow").vertices;
        Assert.NotEmpty(vertices);
        Assert.Equal(vertices.Length / 2, vertices.Count(v => Mathf.Abs(v.z - 9) < 1e-4f));
    }
}
