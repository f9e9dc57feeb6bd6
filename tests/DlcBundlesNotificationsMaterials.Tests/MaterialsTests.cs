/*
 * Checks how ArtMaterialComponent treats the meshes of a Node3D. After an update, submeshes of
 * meshes outside ExceptNodes get an ArtMaterial built from their original CommonMaterial, with the
 * albedo taken from its diffuse texture and the glossiness from the component's path. Excepted
 * meshes keep their material, a later property change rebuilds from the original, and removing the
 * component restores the original.
 */
using Lime;
using ModelMaterialsLibrary.Components;
using ModelMaterialsLibrary.Materials;
using Xunit;

public class MaterialsTests
{
	/// <summary>
	/// Each call adds a new Mesh3D with one submesh and returns that submesh, so the test can read
	/// its Material later.
	/// </summary>
	private static Submesh3D AddMesh(Node parent, string id, IMaterial material)
	{
		var mesh = new Mesh3D { Id = id };
		var submesh = new Submesh3D { Material = material };
		mesh.Submeshes.Add(submesh);
		parent.Nodes.Add(mesh);
		return submesh;
	}

	[Fact]
	public void ArtMaterialComponentReplacesAndRestoresSubmeshMaterials()
	{
		var model = new Node3D();
		var albedo = new SerializableTexture("albedo");
		var original = new CommonMaterial { DiffuseTexture = albedo };
		var covered = AddMesh(model, "body", original);
		// Both meshes share the same original instance, so only the exception list tells them
		// apart.
		var excepted = AddMesh(model, "glass", original);
		var component = new ArtMaterialComponent { GlossinessTexture = "gloss" };
		component.ExceptNodes.Add(new SubmeshMaterialComponent.Element { Id = "glass" });
		model.Components.Add(component);
		// The component replaces materials during this update.
		model.Update(0);

		var art = Assert.IsType<ArtMaterial>(covered.Material);
		Assert.Same(albedo, art.Albedo);
		Assert.Equal("gloss", art.Glossiness.SerializationPath);
		Assert.Same(original, excepted.Material);

		// A changed property rebuilds from the original, so materials never stack.
		component.DiffuseColor = Color4.Red;
		// The albedo is still the original texture, which shows the new material was built from
		// the original, not from the previous ArtMaterial.
		Assert.Equal(Color4.Red, ((ArtMaterial)covered.Material).DiffuseColor);
		Assert.Same(albedo, ((ArtMaterial)covered.Material).Albedo);

		model.Components.Remove(component);
		// The same instance comes back, not a copy.
		Assert.Same(original, covered.Material);
	}
}
