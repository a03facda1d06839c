// The track tools, the effects and the editor's gizmos.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks the track-building tools, the visual effects and the editor gizmos, mostly on a one-map
/// race from Play.Race and once on a bare Mesh built for the welding routine. Across gives a
/// point's distance from the vertical axis, ignoring height; the road and blimp tests use it to
/// check that they stay near a radius of 10.
/// </summary>
public class ToolTests
{
	static float Across(Vector3 p) { return new Vector3(p.x, 0, p.z).magnitude; }

	[Fact]
	public void TrackTools_ARoadAlongThePathItsWaypointsAndAMover()
	{
		MainGame game = Play.Race(Globals.GIRAFFE, 0);
		GameObject road = Globals.GetChild(game.map[0], "Road");
		Mesh mesh = road.GetComponent<MeshFilter>().mesh;
		Assert.Same(mesh, road.GetComponent<MeshCollider>().sharedMesh);
		// The road mesh is shared with its collider and has 18 vertices and 48 triangle indexes,
		// that is 16 triangles. Every vertex lies between 8.4 and 11.6 from the axis, a ring 3.2
		// wide.
		Assert.Equal(18, mesh.vertices.Length);
		Assert.Equal(48, mesh.triangles.Length);
		foreach (Vector3 v in mesh.vertices) Assert.InRange(Across(v), 8.4f, 11.6f);
		Transform blimp = Globals.GetChild(game.map[0], "Blimp").transform;
		Vector3 before = blimp.position;
		// In 30 frames the blimp moves, yet stays within 0.1 of radius 10.
		Play.Run("frames 30");
		Assert.InRange(Across(blimp.position), 9.9f, 10.1f);
		Assert.NotEqual(before, blimp.position);
	}

	[Fact]
	public void Bezier_PointListHasStepsPointsPerSegmentAndNoneWithoutSteps()
	{
		MainGame game = Play.Race(Globals.GIRAFFE, 0);
		Bezier path = game.guideBezier;
		// A looped path gives 40 points at ten steps, so four segments of ten each. Unlooped, it
		// loses the closing segment and gives 30, and zero steps give none. With four steps, point
		// 0 is Node0 and point 4 is Node1.
		Assert.Equal(40, path.GetPointList(10).Count);
		path.loop = false;
		Assert.Equal(30, path.GetPointList(10).Count);
		Assert.Empty(path.GetPointList(0));
		List<Vector3> points = path.GetPointList(4);
		Assert.Equal(Globals.GetChild(path.gameObject, "Node0").transform.position, points[0]);
		Assert.Equal(Globals.GetChild(path.gameObject, "Node1").transform.position, points[4]);
	}

	[Fact]
	public void MeshOnBezier_AutoWeldMergesOnlyVerticesEqualInPlaceAndUv()
	{
		Mesh mesh = new Mesh();
		mesh.vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 0, 1), new Vector3(1, 0, 0), new Vector3(0, 0, 1), new Vector3(1, 0, 1), new Vector3(1, 0, 1) };
		mesh.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 2) };
		mesh.triangles = new[] { 0, 2, 1, 3, 4, 5, 4, 6, 5 };
		// Vertices 1 and 3, and 2 and 4, match in both place and UV and are merged. Vertices 5 and
		// 6 share a place but differ in UV, so they stay apart. Seven vertices become five, and
		// the indexes are renumbered, for example 5 becomes 3 and 6 becomes 4.
		MeshOnBezier.AutoWeld(mesh, 0.001f, 1.0f);
		Assert.Equal(5, mesh.vertices.Length);
		Assert.Equal(new[] { 0, 2, 1, 1, 2, 3, 2, 4, 3 }, mesh.triangles);
	}

	[Fact]
	public void Effects_TitleCloudsShiftAndTheLogoLoops()
	{
		Play.Start();
		Material clouds = GameObject.Find("Clouds").renderer.material;
		Vector2 offset = clouds.mainTextureOffset;
		// Seven frames move the cloud texture offset while its y stays between -1 and 0.
		Play.Run("frames 7");
		Assert.NotEqual(offset, clouds.mainTextureOffset);
		Assert.InRange(clouds.mainTextureOffset.y, -1f, 0f);
		AnimationState bounce = GameObject.Find("Logo").animation["bounce"];
		Assert.Equal(WrapMode.Loop, bounce.wrapMode);
	}

	[Fact]
	public void Effects_DiamondsTurnBoostersRollKartsAreTintedCamerasLitAndTextsShadowed()
	{
		MainGame game = Play.Race(Globals.GIRAFFE, 0);
		Transform diamond = Globals.GetChild(game.map[0], "Diamond").transform;
		Material booster = Globals.GetChild(game.map[0], "Booster").renderer.material;
		Quaternion turn = diamond.rotation;
		Vector2 roll = booster.mainTextureOffset;
		// Five frames turn the diamond and roll the booster texture.
		Play.Run("frames 5");
		Assert.NotEqual(turn.eulerAngles, diamond.rotation.eulerAngles);
		Assert.NotEqual(roll, booster.mainTextureOffset);
		GameObject kart = Globals.GetChild(game.cars[Globals.ZEBRA], "gokart");
		// The kart's material carries the colour set on its SetMaterialColor.
		Assert.Equal(kart.GetComponent<SetMaterialColor>().color, kart.renderer.material.color);
		GameObject light = Globals.GetChild(game.cars[Globals.GIRAFFE], "Directional light");
		// The car's light, switched off, is back on after one frame.
		light.active = false;
		Play.Run("frames 1");
		Assert.True(light.active);
		Play.Run("frames 400");
		GameObject speed = GameObject.Find("speedText");
		// The speed text has four shadow copies, each showing the same text and placed
		// textshadow.off away from it.
		List<GameObject> shadows = Host.SceneObjects().FindAll(go => go.name == "speedText(Clone)");
		Assert.Equal(4, shadows.Count);
		foreach (GameObject s in shadows)
		{
			Assert.Equal(speed.GetComponent<TextMesh>().text, s.GetComponent<TextMesh>().text);
			Assert.Equal(textshadow.off, (s.transform.position - speed.transform.position).magnitude, 3);
		}
	}

	[Fact]
	public void Effects_ButtonsShrinkWhilePressed()
	{
		Play.Start("ChooseRace");
		Play.Run("frames 150", "down 512 307");
		// While held down, the button is scaled to 0.97; releasing it triggers it and loads
		// MainGame.
		Assert.Equal(0.97f, GameObject.Find("Button3").transform.localScale.x, 3);
		Play.Run("up");
		Assert.Equal("MainGame", Play.Loaded);
		Play.Start("ChooseRace");
		Play.Run("down 115 652");
		// Held down, the back button shrinks to 0.93, as the podium's close button does below.
		Assert.Equal(0.93f, GameObject.Find("backButton").transform.localScale.x, 3);
		Play.Run("up");
		Play.Start("Podium");
		Play.Run("frames 150", "down 819 614");
		Transform close = GameObject.Find("Close Button").transform;
		Assert.Equal(0.93f, close.localScale.x, 3);
	}

	[Fact]
	public void Effects_MusicStartsOnceAndThePodiumLightsCycle()
	{
		Play.Start("ChooseRace");
		GameObject playing = GameObject.Find("MusicBox");
		Play.Run("click 115 652", "frames 2", "click 512 460", "frames 2");
		Assert.Equal("ChooseRace", Play.Loaded);
		// Going back and forth keeps exactly one music box, the original; MainGame has none.
		Assert.Equal(new[] { playing }, Host.SceneObjects().FindAll(go => go.name.StartsWith("MusicBox")));
		Play.Run("frames 150", "click 512 460");
		Assert.Equal("MainGame", Play.Loaded);
		Assert.Null(GameObject.Find("MusicBox"));
		Play.Start("Podium");
		Material lights = GameObject.Find("Podium Lights").renderer.material;
		Color before = lights.color;
		Play.Run("frames 1");
		// The podium lights' red changes every frame, while alpha stays at 0.5.
		Assert.NotEqual(before.r, lights.color.r);
		Assert.Equal(0.5f, lights.color.a);
	}

	[Fact]
	public void Gizmos_PathLinesGroundPreviewTileSnappingAndColourPreview()
	{
		MainGame game = Play.Race(Globals.GIRAFFE, 0);
		GameInfo info = game.map[0].GetComponent<GameInfo>();
		info.plane.renderer.sharedMaterial = null;
		info.plane.transform.localPosition = new Vector3(0, 5, 0);
		Transform tile = Globals.GetChild(game.map[0], "Tile").transform;
		GameObject road = Globals.GetChild(game.map[0], "Road");
		Mesh built = road.GetComponent<MeshFilter>().mesh;
		// Drawing the gizmos puts back the plane's ground material and its height of -1, snaps the
		// tile's scale and position, and sets each kart's shared material colour. It also rebuilds
		// the road, destroying the earlier mesh, and the new road again has 18 vertices.
		Assert.Equal("gizmos: 88 lines drawn", Play.Run("gizmos"));
		Assert.Same(info.groundMaterial, info.plane.renderer.sharedMaterial);
		Assert.Equal(-1, info.plane.transform.localPosition.y);
		Assert.Equal(new Vector3(1.015625f, 1, 1.015625f), tile.localScale);
		Assert.Equal(new Vector3(0.2734375f, 0, 0.2734375f), tile.localPosition);
		Assert.Equal(12.8f, tile.renderer.sharedMaterial.mainTextureScale.x, 3);
		GameObject kart = Globals.GetChild(game.cars[Globals.HIPPO], "gokart");
		Assert.Equal(kart.GetComponent<SetMaterialColor>().color, kart.renderer.sharedMaterial.color);
		Assert.NotSame(built, road.GetComponent<MeshFilter>().mesh);
		Assert.True(built == null, "the last build's mesh is left behind");
		Assert.Equal(18, road.GetComponent<MeshFilter>().mesh.vertices.Length);
	}
}
