// Scene 1, the menu: the kart picker's models and a camera with bloom.
using UnityEngine;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Builds the menu scene: a camera with optimized bloom, plus a kart manager that gets a slim kart
/// prefab, a render texture and that bloom.
/// </summary>
static class Menu
{
	public static void Build()
	{
		GameObject cam = Parts.Make("Menu Camera", null, 0, 1, -4);
		cam.AddComponent<Camera>();
		var bloom = cam.AddComponent<BloomOptimized>();

		var manager = Parts.Add<MenuKartManager>("Menu Karts");
		manager.kartPrefab = KartPrefab();
		manager.rendTex = new RenderTexture { name = "Kart Picker" };
		manager.bloom = bloom;
	}

	static GameObject KartPrefab()
	{
		// The menu kart has only a visual root, an engine point, a body and four wheel renderers,
		// with no physics or input. Its seat is 0.1 lower than the race kart's.
		bool making = Host.makingAssets;
		Host.makingAssets = true;
		var kart = Parts.Add<MenuKart>("Menu Kart");
		Transform visual = Parts.Make("Visual", kart.transform).transform;
		kart.engine = Parts.Make("Engine", visual, 0, 0.3f, -0.8f).transform;
		kart.bodyMeshes = new[] { Parts.Add<MeshRenderer>("Body", visual) };
		kart.wheelMeshes = new MeshRenderer[4];
		for (int i = 0; i < 4; i++) kart.wheelMeshes[i] = Parts.Add<MeshRenderer>("Wheel " + i, visual);
		kart.seatPos = new Vector3(0, 0.4f, -0.2f);
		Host.makingAssets = making;
		return kart.gameObject;
	}
}
