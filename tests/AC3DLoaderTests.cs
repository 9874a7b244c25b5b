using System.IO;
using com.evnero.loaders.ac3d;
using UnityEngine;
using Xunit;

public class AC3DLoaderTests
{
    [Fact]
    public void AnAc3dFileBecomesNamedPlacedMeshObjects()
    {
        // on a device whose numbers have a decimal comma the file's numbers keep their dots
        GameObject root = null;
        Game.InCommaLocale(() => root = new AC3DLoader().load(Game.Data("heli.ac")).createGameObject());

        Assert.Equal("heli", root.name);
        Transform body = root.transform.Find("body");
        Transform rotor = body.Find("rotor");
        Assert.Equal(1, root.transform.childCount);
        // the file is right-handed; the engine is left-handed, so z turns round
        Assert.Equal(new Vector3(1, 2, -3), body.localPosition);
        Assert.Equal(new Vector3(0, 0.5f, 0), rotor.localPosition);
        Mesh mesh = body.GetComponent<MeshFilter>().sharedMesh;
        // six shaded quads as twelve triangles; the line is left out
        Assert.Equal(36, mesh.triangles.Length);
        Assert.Equal(new Vector3(2, 1, 4), mesh.bounds.size);
        Assert.Equal(3, rotor.GetComponent<MeshFilter>().sharedMesh.vertexCount);
        // trans 0: opaque
        Assert.Equal(new Color(1, 0, 0, 1), body.GetComponent<MeshRenderer>().sharedMaterial.color);
        Object.Destroy(root);
    }

    [Fact]
    public void AFileThatIsNotAc3dLoadsNoModel()
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, "solid cube\nendsolid cube\n");
        Assert.Null(new AC3DLoader().load(path));
        File.Delete(path);
    }
}
