// The scenes, built in code as the engine would load them from its scene files: only the objects
// that the scripts look up by name, reach through their fields, click or need to run. Art is a
// blank placeholder: a named empty texture or material, a clip with a name and a length, a
// few-vertex mesh. Cameras that must not see each other's objects stand apart.
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// Indexed two ways below: through Slots on the turntable, and directly by car, character or
	/// podium index, so cars[i] and the podium's cars[i] carry the name Animals[i].
	/// </summary>
	static readonly string[] Animals = Globals.animalNames;
	/// <summary>The animal that each turntable slot gives, in ChooseCharacter's slot order.</summary>
	static readonly int[] Slots = { Globals.GIRAFFE, Globals.HIPPO, Globals.RHINO, Globals.ZEBRA, Globals.LION, Globals.ELEPHANT };
	/// <summary>The radius of the one track shape that serves every map; a car holding Horizontal at 1/3 with full Vertical drives it round.</summary>
	const float Radius = 10;

	/// <summary>
	/// Program calls this before loading TitleScreen; each builder is registered under the scene
	/// name it makes.
	/// </summary>
	public static void Register()
	{
		Host.RegisterScene("TitleScreen", TitleScreen);
		Host.RegisterScene("Instructions", Instructions);
		Host.RegisterScene("Settings", Settings);
		Host.RegisterScene("ConnectLAN", ConnectLAN);
		Host.RegisterScene("ChooseCharacter", ChooseCharacter);
		Host.RegisterScene("ChooseRace", ChooseRace);
		Host.RegisterScene("MainGame", MainGame);
		Host.RegisterScene("Podium", Podium);
	}

	// Building blocks.

	static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = new GameObject(name);
		// Parenting comes before the position is set, so x, y and z are local to the parent:
		// Obj("LeftGUI", gui, -13) under a GUIHolder at y 1000 sits at world (-13, 1000, 0).
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, z);
		// Rotation and scale are reset after parenting, so every built object starts unrotated and
		// at unit scale relative to its parent.
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		return go;
	}

	static GameObject Inactive(GameObject go) { go.SetActive(false); return go; }

	/// <summary>
	/// The material and its 1×1 texture share the given name.
	/// </summary>
	static Material Mat(string name) { return new Material(name) { mainTexture = new Texture2D(1, 1) { name = name } }; }

	static GameObject Shown(GameObject go)
	{
		// The material takes the object's name: Shown(Obj("Fade")) gets a material and texture
		// both called "Fade".
		go.AddComponent<Renderer>().sharedMaterial = Mat(go.name);
		return go;
	}

	static GameObject Box(GameObject go, float sx, float sy, float sz, bool trigger = false)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(sx, sy, sz);
		// isTrigger is set only for the pickup and item boxes; buttons, ground and cars stay
		// solid.
		box.isTrigger = trigger;
		return go;
	}

	static TextMesh Text(string name, GameObject parent, float x, float y, string text = "")
	{
		TextMesh t = Shown(Obj(name, parent, x, y)).AddComponent<TextMesh>();
		// Text left empty is skipped by Commands.Show, so StartText and similar labels appear only
		// once something writes to them.
		t.text = text;
		return t;
	}

	static TextMesh Shadowed(TextMesh t)
	{
		// The shadow gets a material of its own, named "shadow", apart from the text's.
		t.gameObject.AddComponent<textshadow>().shadow_material = Mat("shadow");
		return t;
	}

	static Camera Cam(string name, GameObject parent, float x, float y, float z, float orthoSize = 0)
	{
		Camera c = Obj(name, parent, x, y, z).AddComponent<Camera>();
		// A size of 0, the default, gives a perspective camera; only orthographic cameras have
		// their colliders listed as click points by Commands.Show.
		c.orthographic = orthoSize > 0;
		c.orthographicSize = orthoSize;
		return c;
	}

	static AudioSource Sound(GameObject go) { return go.AddComponent<AudioSource>(); }

	static AudioClip Clip(string name) { return new AudioClip(name); }

	/// <summary>Placeholder clips of one second; the first is the default clip.</summary>
	static Animation Anim(GameObject go, bool playAutomatically, params string[] clips)
	{
		Animation a = go.AddComponent<Animation>();
		a.playAutomatically = playAutomatically;
		foreach (string name in clips)
		{
			AnimationClip clip = new AnimationClip(name);
			a.AddClip(clip, name);
			// Only the first clip becomes the default, so Play() and autoplay start it: Anim(go,
			// true, "cheering2", "driving") plays cheering2.
			if (a.clip == null) a.clip = clip;
		}
		return a;
	}

	static AudioClip[] Clips(string name, int n)
	{
		AudioClip[] clips = new AudioClip[n];
		// Names run from name0 upward: Clips("squark", 6) gives squark0 through squark5.
		for (int i = 0; i < n; i++) clips[i] = Clip(name + i);
		return clips;
	}

	static GameObject Prefab(GameObject go)
	{
		// Returns the same object so a prefab can be made and assigned in one expression.
		Host.MakePrefab(go);
		return go;
	}

	/// <summary>A button of the kind that shrinks while pressed.</summary>
	static GameObject BackButton(GameObject parent, float x, float y)
	{
		// A 2×2×1 solid box with a material, so the button is both seen and hit by a ray from its
		// GUI camera.
		GameObject back = Shown(Box(Obj("backButton", parent, x, y), 2, 2, 1));
		back.AddComponent<CustomButton>();
		return back;
	}

	/// <summary>A camera and a left anchor on a GUI plane of its own, far from the rest.</summary>
	static Camera GuiPlane(string name, float x, float size, out GameObject left)
	{
		// Each plane sits at its own x, such as 500 or 600, far from the scenery near the origin,
		// so its orthographic camera 10 units behind it shows only the plane's objects.
		GameObject plane = Obj(name, null, x, 0, 0);
		// LeftGUI sits size units left of the camera's center: with x 500 and size 5 it is at
		// world x 495, and BackButton(…, 1.5, 3.5) lands at (496.5, 3.5).
		left = Obj("LeftGUI", plane, -size, 0, 0);
		return Cam(name + " Camera", plane, 0, 0, -10, size);
	}

	// TitleScreen: the three modes, Help and Settings.

	static void TitleScreen()
	{
		// Tagged MainCamera, orthographic with half-height 10, at z -10 in front of the menu.
		Cam("Main Camera", null, 0, 0, -10, 10).gameObject.tag = "MainCamera";
		GameObject go = Obj("TitleScreen");
		Sound(go);
		TitleScreen title = go.AddComponent<TitleScreen>();
		// Fade at z -5 lies between the camera and the buttons at z 0; it has no collider, so rays
		// from the camera still reach the buttons.
		title.fade = Shown(Obj("Fade", null, 0, 0, -5));
		string[] modes = { "SinglePlayerButton", "TwoPlayerButton", "OppositeButton" };
		title.buttons = new GameObject[3];
		// y = 2 - 3i puts the three mode buttons at y 2, -1 and -4, each a solid 6×2 box.
		for (int i = 0; i < 3; i++) title.buttons[i] = Shown(Box(Obj(modes[i], null, 0, 2 - 3 * i), 6, 2, 1));
		title.titleText = Text("Title", null, 0, 7, "Wild animal racing").gameObject;
		title.startText = Text("StartText", null, 0, -7).gameObject;
		title.LeftGUI = Obj("LeftGUI");
		title.RightGUI = Obj("RightGUI");
		// Help and Settings carry colliders but no renderer or script; both anchors sit at the
		// origin, so they land at (3, -8) and (-3, -8).
		Box(Obj("Help Button", title.LeftGUI, 3, -8), 2, 2, 1);
		Box(Obj("Settings Button", title.RightGUI, -3, -8), 2, 2, 1);
		// Clouds at z 5 stand behind the buttons.
		Shown(Obj("Clouds", null, 0, 0, 5)).AddComponent<ShiftTexture>();
		GameObject logo = Shown(Obj("Logo", null, 0, 9));
		Anim(logo, true, "bounce");
		logo.AddComponent<LoopAnimation>();
	}

	static void Instructions()
	{
		// x 1000 keeps the help screen out of the title camera's view; its own camera is at world
		// (1000, 0, -10).
		GameObject level = Obj("InstructionLevel", null, 1000, 0, 0);
		Instructions help = level.AddComponent<Instructions>();
		help.InstructionLevel = level;
		help.guiCamera = Cam("Help Camera", level, 0, 0, -10, 10);
		help.player1 = Text("Player1", level, -6, 4);
		help.player2 = Text("Player2", level, 6, 4);
		help.ping = Clip("ping");
		// OK has no script of its own, only a solid 4×2 box, so Show lists it as a click point.
		Shown(Box(Obj("OK", level, 0, -6), 4, 2, 1));
	}

	static void Settings()
	{
		// The same layout as Instructions, moved to x 2000.
		GameObject level = Obj("SettingsLevel", null, 2000, 0, 0);
		Settings settings = level.AddComponent<Settings>();
		settings.SettingsLevel = level;
		settings.guiCamera = Cam("Settings Camera", level, 0, 0, -10, 10);
		settings.ping = Clip("ping");
		settings.checkbox = Shown(Box(Obj("Accelerometer", level, 0, 2), 2, 2, 1));
		Checkbox box = settings.checkbox.AddComponent<Checkbox>();
		// The checkbox gets the settings screen's own camera, plus two materials named yes and no.
		box.guiCamera = settings.guiCamera;
		box.matYes = Mat("yes");
		box.matNo = Mat("no");
		Shown(Box(Obj("OK", level, 0, -6), 4, 2, 1));
	}

	static void ConnectLAN()
	{
		// No camera or collider here: this screen shows only through Show's gui lines, and each
		// texture's name is what GUILayout.Button(texture) records and what "gui NAME" must match.
		GameObject go = Obj("ConnectLAN");
		go.AddComponent<NetworkView>();
		ConnectLAN menu = go.AddComponent<ConnectLAN>();
		menu.skin = new GUISkin { name = "skin" };
		menu.flagTexture = new Texture2D(1, 1) { name = "flag" };
		menu.flagPrivateTexture = new Texture2D(1, 1) { name = "flagPrivate" };
		menu.world = new Texture2D(1, 1) { name = "world" };
		menu.googleSignIn = new Texture2D(1, 1) { name = "googleSignIn" };
	}

	// ChooseCharacter: the turntable of six drivers.

	static void ChooseCharacter()
	{
		GameObject go = Obj("ChooseCharacter");
		go.AddComponent<NetworkView>();
		Sound(go);
		ChooseCharacter choose = go.AddComponent<ChooseCharacter>();
		choose.turntable = Obj("Turntable");
		choose.characters = new GameObject[6];
		choose.PP = new GameObject[6];
		choose.bubbles = new GameObject[6];
		for (int i = 0; i < 6; i++)
		{
			// Slots are 60° apart on a circle of radius 2: i = 0 is at (0, 0, -2), nearest cam1 at
			// (0, 2, -6); i = 3 is at (0, 0, 2).
			float a = i * Mathf.PI / 3;
			// The object is named Animals[Slots[i]], so slot 0 carries Globals.GIRAFFE's name
			// rather than Animals[0].
			GameObject animal = Shown(Obj(Animals[Slots[i]], choose.turntable, 2 * Mathf.Sin(a), 0, -2 * Mathf.Cos(a)));
			Anim(animal, false, "driving", "cheering2");
			// Each animal gets two bubbles: an empty "Bubble" at its center and the shown "Taken"
			// marker 1.5 above it, which goes in bubbles[i].
			Obj("Bubble", animal);
			choose.characters[i] = animal;
			// P1 to P6 all sit at the turntable's center, with no offset.
			choose.PP[i] = Shown(Obj("P" + (i + 1), choose.turntable));
			choose.bubbles[i] = Shown(Obj("Taken" + i, animal, 0, 1.5f));
		}
		choose.AnimalSounds = Obj("AnimalSounds");
		Sound(choose.AnimalSounds);
		choose.squarks = Clips("squark", 6);
		choose.click = Clip("click");
		choose.origin = Obj("origin");
		choose.origin2 = Obj("origin2");
		choose.cam1 = Cam("cam1", choose.origin, 0, 2, -6);
		// Inactive returns the object, so .camera gets the component back; the second player's
		// camera and GUI start switched off.
		choose.cam2 = Inactive(Cam("cam2", choose.origin2, 0, 2, -6).gameObject).camera;
		choose.guiCamera = GuiPlane("GUI", 500, 5, out choose.LeftGUI);
		// GUI2 at x 600 keeps the second GUI plane apart from the first at 500; both get a
		// BackButton at the same local spot.
		choose.guiCamera2 = Inactive(GuiPlane("GUI2", 600, 5, out GameObject left2).gameObject).camera;
		BackButton(choose.LeftGUI, 1.5f, 3.5f);
		BackButton(left2, 1.5f, 3.5f);
		// The title text at (700, 4) is seen only by fontTextCam1 at x 700; a half-height of 5
		// keeps y 4 in view.
		choose.fontTextCam1 = Cam("fontTextCam1", null, 700, 0, -10, 5);
		choose.fontTextCam2 = Inactive(Cam("fontTextCam2", null, 800, 0, -10, 5).gameObject).camera;
		choose.titleText = Text("Title", null, 700, 4).gameObject;
	}

	// ChooseRace: the four cups.

	static void ChooseRace()
	{
		// Orthographic half-height 5, so the cup buttons at y 3 down to -3 fit; each CustomButton2
		// is given this camera.
		Camera main = Cam("Main Camera", null, 0, 0, -10, 5);
		main.gameObject.tag = "MainCamera";
		GameObject go = Obj("ChooseRace");
		GameObject musicBox = Obj("MusicBox");
		Sound(musicBox);
		// The music box is made a prefab and handed to StartMusic.
		go.AddComponent<StartMusic>().MusicBox = Prefab(musicBox);
		go.AddComponent<NetworkView>();
		Sound(go);
		ChooseRace race = go.AddComponent<ChooseRace>();
		race.click = Clip("click");
		race.buttons = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			// y = 3 - 2i gives 3, 1, -1 and -3.
			GameObject button = Obj("Button" + (i + 1), null, 0, 3 - 2 * i);
			// The caption starts empty, so Show lists none until a script writes it.
			Text("Text", button, 0, 0);
			// The solid Border child, not the button, carries the collider, so Show's click lines
			// name it "ButtonN/Border".
			Shown(Box(Obj("Border", button), 6, 1.6f, 0.2f));
			button.AddComponent<CustomButton2>().guiCamera = main;
			race.buttons[i] = button;
		}
		race.GUICamera = GuiPlane("GUI", 500, 5, out race.LeftGUI);
		BackButton(race.LeftGUI, 1.5f, 3.5f);
		race.shadow2 = Shown(Obj("shadow2", null, -4, -3, 2));
		race.characters = new GameObject[6];
		// All six characters stand at the same spot, (4, 0, 2), indexed by animal number rather
		// than by slot.
		for (int i = 0; i < 6; i++) race.characters[i] = Shown(Obj(Animals[i], null, 4, 0, 2));
	}

	// MainGame: the race, with its 19 maps, six cars, GUI and items.

	static void MainGame()
	{
		GameObject go = Obj("MainGame");
		go.AddComponent<NetworkView>();
		Sound(go);
		MainGame game = go.AddComponent<MainGame>();
		// The loading camera sits far off at y 3000 and starts inactive.
		game.loadingCamera = Inactive(Cam("Loading Camera", null, 0, 3000, -10).gameObject).camera;
		game.readySound1 = Clip("ready"); game.goSound = Clip("go"); game.swoosh = Clip("swoosh"); game.pop = Clip("pop");
		game.explosionSound = Clip("explosion"); game.coinSound = Clip("coin"); game.brakingSound = Clip("braking");

		// The race GUI lives at y 1000 with an orthographic camera of half-height 10; LeftGUI at x
		// -13 and RightGUI at 13 put children with local x 3 and -3 at world x -10 and 10.
		GameObject gui = game.GUIHolder = Obj("GUIHolder", null, 0, 1000, 0);
		Cam("Camera", gui, 0, 0, -10, 10);
		GameObject left = game.LeftGUI = Obj("LeftGUI", gui, -13);
		GameObject right = game.RightGUI = Obj("RightGUI", gui, 13);
		game.speedText = Shadowed(Text("speedText", left, 3, -8)).gameObject;
		game.speedhand = Shown(Obj("speedhand", left, 3, -6));
		game.geerStick = Shown(Obj("geerStick", left, 2, -4));
		game.guiMap = Shown(Obj("guiMap", left, 3, 6));
		game.mapCars = new GameObject[6];
		for (int i = 0; i < 6; i++) game.mapCars[i] = Shown(Obj("mapCar" + i, game.guiMap));
		// The item icons' missing art stands as the item's name.
		game.rocketIcon = Text("rocketIcon", left, 3, 2, "rocket").gameObject;
		// All five icons share one spot, (3, 2) under LeftGUI.
		game.bananaIcon = Text("bananaIcon", left, 3, 2, "banana").gameObject;
		game.hammerIcon = Text("hammerIcon", left, 3, 2, "hammer").gameObject;
		game.spikeIcon = Text("spikeIcon", left, 3, 2, "spikes").gameObject;
		game.bubbleIcon = Text("bubbleIcon", left, 3, 2, "bubble").gameObject;
		Shown(Box(Obj("JumpButton", left, 3, -1.5f), 2, 2, 1));
		game.clockText = Text("clockText", right, -3, 8).gameObject;
		game.lapsText = Shadowed(Text("lapsText", right, -3, 6)).gameObject;
		game.positionText = Shadowed(Text("positionText", right, -3, 4)).gameObject;
		game.scoreText = Text("scoreText", right, -3, 2).gameObject;
		// scoreBounce does not play on its own.
		Anim(game.scoreText, false, "scoreBounce");
		Shown(Box(Obj("FireButton", right, -3, -6), 2, 2, 1));
		game.completedText = Text("completedText", gui, 0, 8).gameObject;
		game.countdownClock = Text("countdownClock", gui, 0, 4).gameObject;
		game.WinText = Shadowed(Text("WinText", gui, 0, 2)).gameObject;
		game.WinTime = Text("WinTime", gui, 0, 0).gameObject;
		game.multiInfo = Text("multiInfo", gui, 0, -3).gameObject;
		game.infoText = Text("infoText", gui, 0, -5);

		game.rain = Shown(Obj("rain"));
		game.colorCube = Shown(Obj("colorCube"));
		Sound(game.music = Obj("music"));
		Sound(game.cheer = Obj("cheer"));
		game.collectHolder = Obj("collectHolder");
		game.shadows = new GameObject[6];
		for (int i = 0; i < 6; i++) game.shadows[i] = Shown(Obj("shadow" + i));
		// Sky's camera starts active and Sky2's inactive, 100 units apart; Sky returns the shown
		// background child, not the parent.
		game.background = Sky("Sky", 2000, true);
		game.background2 = Sky("Sky2", 2100, false);
		foreach (string light in new[] { "Traffic Light", "Traffic Light2" })
		{
			GameObject lights = Obj(light);
			// Three lights stacked 0.3 apart, at y 0.3, 0.6 and 0.9.
			for (int i = 1; i <= 3; i++) Shown(Obj("Light" + i, lights, 0, 0.3f * i));
		}

		GameObject holder = Obj("Map Holder");
		// One road piece is built and shared by the MeshOnBezier of all 19 maps.
		GameObject roadPiece = RoadPiece();
		game.map = new GameObject[19];
		game.mapScenes = new string[19];
		for (int i = 0; i < 19; i++)
		{
			game.map[i] = Map(holder, i, roadPiece);
			game.mapScenes[i] = string.Empty;
		}

		game.cars = new GameObject[6];
		// cars[i] is named after Animals[i], so the car index equals the animal index.
		for (int i = 0; i < 6; i++) game.cars[i] = Car(i);

		GameObject rocket = Shown(Box(Obj("rocket"), 0.2f, 0.2f, 0.4f, true));
		rocket.AddComponent<Rocket>();
		rocket.AddComponent<Collectable>();
		rocket.AddComponent<Rigidbody>();
		rocket.AddComponent<NetworkView>();
		game.rocket = Prefab(rocket);
		GameObject banana = Shown(Box(Obj("banana"), 0.3f, 0.2f, 0.3f, true));
		banana.AddComponent<Collectable>();
		banana.AddComponent<NetworkView>();
		game.banana = Prefab(banana);
		GameObject hammer = Obj("hammer");
		AnimationClip swing = Anim(hammer, true, "swing").clip;
		// The length is set before the event reads it, so DestroyMe fires at 0.5;
		// Animation.Advance fires events with time up to the length on the frame the clip reaches
		// its end, then stops the Default-mode state.
		swing.length = 0.5f;
		swing.AddEvent(new AnimationEvent { time = swing.length, functionName = "DestroyMe" });
		hammer.AddComponent<DeleteMe>();
		// The swing's trigger box is on a child also named "hammer", so it moves with the parent.
		Shown(Box(Obj("hammer", hammer), 1, 0.6f, 1, true)).AddComponent<Collectable>();
		game.hammer = Prefab(hammer);
		GameObject explosion = Shown(Obj("explosion"));
		explosion.AddComponent<NetworkView>();
		explosion.AddComponent<SpriteSheet>().destroyWhenDone = true;
		game.explosion = Prefab(explosion);
	}

	/// <summary>A background strip whose parent holds its own camera.</summary>
	static GameObject Sky(string name, float y, bool active)
	{
		GameObject sky = Obj(name, null, 0, y);
		GameObject camera = Cam("Camera", sky, 0, 0, -10, 5).gameObject;
		camera.SetActive(active);
		// The name check gives the child "background" or "background2".
		return Shown(Obj(name == "Sky" ? "background" : "background2", sky));
	}

	/// <summary>A flat strip from z=-1 to 1, x from -1 to 1: the piece that MeshOnBezier bends along the path.</summary>
	static GameObject RoadPiece()
	{
		GameObject piece = Shown(Obj("roadPiece"));
		Mesh mesh = new Mesh();
		// Two quads in one strip: rows at z -1, 0 and 1, x from -1 to 1, with v running 0, 0.5 and
		// 1 along z.
		mesh.vertices = new[] { new Vector3(-1, 0, -1), new Vector3(1, 0, -1), new Vector3(-1, 0, 0), new Vector3(1, 0, 0), new Vector3(-1, 0, 1), new Vector3(1, 0, 1) };
		mesh.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 0.5f), new Vector2(1, 0.5f), new Vector2(0, 1), new Vector2(1, 1) };
		// Four triangles, two per quad, over vertex indices 0 to 5.
		mesh.triangles = new[] { 0, 2, 1, 1, 2, 3, 2, 4, 3, 3, 4, 5 };
		piece.AddComponent<MeshFilter>().sharedMesh = mesh;
		return Prefab(piece);
	}

	/// <summary>A point on the track circle at an angle in degrees, clockwise from +z seen from above.</summary>
	static Vector3 OnTrack(float degrees, float y)
	{
		float a = degrees * Mathf.Deg2Rad;
		// 0° gives (0, y, 10), 90° gives (10, y, 0), and 180° gives (0, y, -10).
		return new Vector3(Radius * Mathf.Sin(a), y, Radius * Mathf.Cos(a));
	}

	static GameObject Map(GameObject holder, int n, GameObject roadPiece)
	{
		// A 60×1×60 ground box; its center at y -0.5 puts the top face at y 0, level with the
		// track.
		GameObject map = Box(Shown(Obj("Map " + n, holder)), 60, 1, 60);
		map.GetComponent<BoxCollider>().center = new Vector3(0, -0.5f, 0);
		GameInfo info = map.AddComponent<GameInfo>();
		info.raceName = "Race " + (n + 1);
		info.resetHeight = -1;
		info.plane = Shown(Obj("Plane", map));
		info.groundMaterial = Mat("ground");

		GameObject path = Obj("Car Path Curve", map);
		Bezier bezier = path.AddComponent<Bezier>();
		bezier.loop = true;
		// 0.5523 is the usual factor for drawing a quarter circle as one cubic Bézier; with Radius
		// 10 each handle is about 5.52 long.
		float handle = Radius * 0.5523f;
		for (int i = 0; i < 4; i++)
		{
			float a = i * Mathf.PI / 2;
			// The tangent (cos a, 0, -sin a) points the way the angle grows: node 0 at (0, 0, 10)
			// faces +x, node 1 at (10, 0, 0) faces -z.
			Vector3 p = OnTrack(i * 90, 0), tangent = new Vector3(Mathf.Cos(a), 0, -Mathf.Sin(a));
			GameObject node = Obj("Node" + i, path, p.x, p.y, p.z);
			// ControlIn and ControlOut lie on the tangent line on either side of the node, so the
			// curve passes through each node without a kink.
			Obj("ControlIn", node, -tangent.x * handle, 0, -tangent.z * handle);
			Obj("ControlOut", node, tangent.x * handle, 0, tangent.z * handle);
		}
		for (int i = 0; i < 6; i++)
		{
			// Start points at -5°, -10° and on to -30°, each further behind node 0 along the
			// track.
			float degrees = -5 * (i + 1);
			Vector3 p = OnTrack(degrees, 0.55f);
			// A yaw of 90 + d faces along the tangent: d = -5 gives yaw 85, forward about (0.996,
			// 0, 0.087), which is (cos 5°, 0, sin 5°).
			Obj("Start" + i, map, p.x, p.y, p.z).transform.eulerAngles = new Vector3(0, 90 + degrees, 0);
		}
		// Pickups sit at 45°, 135° and 225° round the track, 0.3 above it.
		Pickup(map, "Diamond", 45).AddComponent<RotateMe>();
		Pickup(map, "questionmark", 135);
		Pickup(map, "Booster", 225).AddComponent<RollTexture>();

		GameObject road = Shown(Obj("Road", map));
		// The road starts with an empty MeshFilter and MeshCollider; MeshOnBezier gets the shared
		// piece, the curve and a width of 1.5.
		road.AddComponent<MeshFilter>();
		road.AddComponent<MeshCollider>();
		MeshOnBezier mesh = road.AddComponent<MeshOnBezier>();
		mesh.roadPiece = roadPiece;
		mesh.bezier = bezier;
		mesh.width = 1.5f;
		mesh.showTrackInEditor = true;
		// The blimp is given the path object, not its Bezier component.
		Shown(Obj("Blimp", map, 0, 6)).AddComponent<MoveAlongBezier>().bezier = path;
		Shown(Obj("Tile", map, 0.3f, 0, 0.3f)).AddComponent<TileScript>();
		return map;
	}

	static GameObject Pickup(GameObject map, string name, float degrees)
	{
		Vector3 p = OnTrack(degrees, 0.3f);
		GameObject c = Shown(Box(Obj(name, map, p.x, p.y, p.z), 1, 1, 1, true));
		c.AddComponent<Collectable>();
		c.AddComponent<NetworkView>();
		return c;
	}

	static GameObject Car(int i)
	{
		GameObject car = Obj(Animals[i] + " car", null, 0, 0.05f, 0);
		car.AddComponent<Rigidbody>();
		// The box's center 0.05 above a car placed at y 0.05 gives a world center of 0.1 and, with
		// a height of 0.2, a bottom at y 0.
		Box(car, 0.4f, 0.2f, 0.6f).GetComponent<BoxCollider>().center = new Vector3(0, 0.05f, 0);
		Sound(car);
		GameObject rig = Obj("Camera", car, 0, 0.6f, -1.5f);
		// A perspective chase camera 0.6 above and 1.5 behind the car's origin, with a directional
		// light handed to SetLights.
		Cam("Camera", rig, 0, 0, 0).gameObject.AddComponent<SetLights>().activeLight = Obj("Directional light", rig);
		GameObject kart = Shown(Obj("gokart", car));
		// The color steps with the index: car 0 gets (0, 1, 0.5), car 5 gets (1, 0, 0.5).
		kart.AddComponent<SetMaterialColor>().color = new Color(i / 5f, 1 - i / 5f, 0.5f);
		Obj("Wheels", kart, 0, 0, 0.2f);
		GameObject back = Obj("Back Wheels", kart, 0, 0, -0.2f);
		// Spikes start inactive, as a trigger 0.3 behind the back wheels.
		Inactive(Box(Obj("Spikes", back, 0, 0, -0.3f), 0.6f, 0.3f, 0.3f, true)).AddComponent<Collectable>();
		Anim(Shown(Obj("driver", car, 0, 0.2f)), false, "driving", "cheering2");
		GameObject bubble = Shown(Obj("Bubble", car));
		bubble.AddComponent<Bubble>();
		AnimationClip expand = Anim(bubble, false, "Bubble expand").clip;
		// expand keeps the default length of 1, so Pop fires when the clip reaches its end at 1 of
		// clip time.
		expand.AddEvent(new AnimationEvent { time = expand.length, functionName = "Pop" });
		return car;
	}

	// Podium: the cup's ranking.

	static void Podium()
	{
		GameObject pivot = Obj("Camera Pivot");
		// Neither camera move plays on its own; the first, PodiumCameraLeft, is the default.
		Anim(pivot, false, "PodiumCameraLeft", "PodiumCameraRight");
		GameObject go = Obj("Podium Camera", pivot, 0, 2, -4);
		Camera camera = go.AddComponent<Camera>();
		Sound(go);
		// The Podium script sits on the camera object, under the pivot at (0, 2, -4).
		Podium podium = go.AddComponent<Podium>();
		podium.cameraPivot = pivot;
		podium.myCamera = camera;
		podium.clickSound = Clip("click");
		podium.cars = new GameObject[6];
		for (int i = 0; i < 6; i++)
		{
			// Podium cars are named by the animal alone and start inactive.
			GameObject car = Inactive(Obj(Animals[i]));
			// cheering2, the first clip, plays on start, and Loop makes Advance wrap it instead of
			// stopping it at the end.
			Anim(Shown(Obj("driver", car)), true, "cheering2", "driving")["cheering2"].wrapMode = WrapMode.Loop;
			podium.cars[i] = car;
		}
		Shown(Obj("Podium Lights", null, 0, 4, 4)).AddComponent<ColorCycle>().alpha = 0.5f;
		// Half-height 10 puts LeftGUI at world x 490, so the back button lands at (492, -8).
		podium.guiCamera = GuiPlane("GUI", 500, 10, out podium.leftGUI);
		BackButton(podium.leftGUI, 2, -8);
		// The window hangs on the GUI plane at (500, -8, 10), 20 units in front of the GUI camera.
		GameObject window = podium.scoresWindow = Obj("scoresWindow", podium.guiCamera.transform.parent.gameObject, 0, -8, 10);
		podium.scoreInfo = new GameObject[6];
		for (int i = 0; i < 6; i++)
		{
			// Rows sit at local y 13, 11 and on down to 3, that is world y 5 down to -5, inside
			// the camera's half-height of 10.
			podium.scoreInfo[i] = Text("Score" + (i + 1), window, 2, 13 - 2 * i).gameObject;
			// Every icon sits at the window's origin.
			Text("icon" + i, window, 0, 0, Animals[i]); // the animal's picture, missing, stands as its name
			Obj("PlayerInfo" + (i + 1), window);
		}
		// The close button lands at world (508, 6, 10), and CustomButton1 is given the GUI camera.
		Box(Obj("Close Button", window, 8, 14), 2, 2, 1).AddComponent<CustomButton1>().guiCamera = podium.guiCamera;
	}
}
