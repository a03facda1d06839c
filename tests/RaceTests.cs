// The race, the items and the podium, and the rules they rest on.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Runs races in MainGame, mostly through Play.Race on a single map, and checks the mode, the
/// per-car state in the private carsData array, the HUD texts and the item effects. Many tests
/// first run 400 frames so the race is under way before they act. Others set lap, waypoint or score
/// fields by hand and call private methods such as FindNearestWaypoint, GetOrder, hasCarFinished
/// and CalcFinalScores through Play.Call, so each rule is checked on its own. Mode reads the
/// private mode enum by name, and Drive is one steering and throttle input that takes a car round
/// the track.
/// </summary>
public class RaceTests
{
	static string Mode(MainGame game) { return Play.Get(game, "mode").ToString(); }
	static List<Vector3> Waypoints(MainGame game) { return (List<Vector3>)Play.Get(game, "waypoints"); }
	static readonly string[] Drive = { "axis Horizontal 0.3333", "axis Vertical 1" };

	[Fact]
	public void Race_IntroCountdownThenLapsByInputWithAiCarsAlong()
	{
		Play.Start();
		// The clicks go from title to driver to cup and on into MainGame, which begins in INTRO;
		// after 200 frames it is in COUNTDOWN with the first light red.
		Play.Run("click 512 460", "frames 1", "click 512 400", "frames 2", "click 512 460", "frames 1");
		MainGame game = MainGame.instance;
		Assert.Equal("INTRO", Mode(game));
		Play.Run("frames 200");
		Assert.Equal("COUNTDOWN", Mode(game));
		Assert.Equal(Color.red, GameObject.Find("Light1").renderer.material.color);
		Play.Run(Drive);
		// After 900 frames of Drive, the player and every other car have crossed the line at least
		// once, and the lap text agrees with the player's lap.
		Play.Run("frames 900");
		Assert.Equal("RACE", Mode(game));
		Car[] cars = Play.Cars(game);
		int lap = cars[MainGame.YOUR_CAR].lap;
		Assert.True(lap >= 1);
		Assert.Equal("Lap " + lap + "/3", Play.Text("lapsText"));
		Assert.Matches("^[1-9][0-9]*km/h$", Play.Text("speedText"));
		for (int i = 0; i < 6; i++) Assert.True(cars[i].lap >= 1, "car " + i + " has not crossed the line");
		// Escape during a race returns to ChooseRace.
		Play.Run("key Escape");
		Assert.Equal("ChooseRace", Play.Loaded);
	}

	[Fact]
	public void Race_TheCupsLastRaceEndsOnThePodium()
	{
		// With a single map, this race is the cup's last one, so finishing leads to the podium.
		MainGame game = Play.Race(Globals.HIPPO, 0);
		Play.Run(Drive);
		Play.Run("frames 1700");
		Assert.Equal("Winner!", Play.Text("WinText"));
		Assert.Equal("END", Mode(game));
		// While isClient is set, the scene stays on MainGame even after 400 frames; once it is
		// cleared, one frame is enough to load Podium.
		MainGame.isClient = true;
		Play.Run("frames 400");
		Assert.Equal("MainGame", Play.Loaded);
		MainGame.isClient = false;
		Play.Run("frames 1");
		Assert.Equal("Podium", Play.Loaded);
		Assert.Equal(Globals.HIPPO, Globals.scoreOrder[0].carNumber);
		// scoreOrder is sorted by score, highest first, and the hippo that won is at the top.
		for (int i = 1; i < 6; i++) Assert.True(Globals.scoreOrder[i - 1].score >= Globals.scoreOrder[i].score);
	}

	[Fact]
	public void Race_TwoPlayersShareTheScreenAndTheRunnersUpGet30Seconds()
	{
		Globals.mapSet = new[] { 0 };
		Globals.playersOnDevice = Globals.numberOfPlayers = 2;
		MainGame.splitScreen = MainGame.SPLITSCREEN.ABOVE_BELOW;
		MainGame.YOUR_CAR = Globals.GIRAFFE;
		MainGame.YOUR_CAR2 = Globals.ZEBRA;
		// Two drivers are human, playing as players 0 and 1, and -1 marks every other animal as
		// computer-driven.
		for (int i = 0; i < 6; i++) Globals.animalToPlayer[i] = i < 2 ? i : -1;
		Play.Start("MainGame");
		MainGame game = MainGame.instance;
		Play.Run(Drive);
		// Player two reverses while player one drives, so after 1700 frames only the first has
		// finished. The mode is RUNNERS_UP, and both halves show the same clock of 1 to 30
		// seconds.
		Play.Run("axis Vertical2 -1", "frames 1700");
		Assert.Equal("RUNNERS_UP", Mode(game));
		Assert.Equal("Finished!", Play.Text("lapsText"));
		Assert.StartsWith("Lap", Play.Text("lapsText_2"));
		Assert.InRange(int.Parse(Play.Text("countdownClock")), 1, 30);
		Assert.Equal(Play.Text("countdownClock"), Play.Text("countdownClock_2"));
	}

	[Fact]
	public void Race_TouchMouseDragAndTiltSteer()
	{
		MainGame game = Play.Race(Globals.GIRAFFE, 0);
		// A touch dragged 100 pixels right steers right by more than 0.3, and a mouse drag of 200
		// pixels left steers left by more than 0.3.
		Play.Run("frames 400", "touch 0 300 400", "touch 0 400 400");
		Car car = Play.Cars(game)[Globals.GIRAFFE];
		Assert.True(car.lastleftright > 0.3f);
		Play.Run("lift 0", "down 400 400", "move 200 400");
		Assert.True(car.lastleftright < -0.3f);
		Play.Run("up", "frames 200");
		// With the accelerometer on, a tilt of -1 gives almost full left steering within one
		// frame; tilt 0 afterwards resets the input.
		MainGame.USE_ACCELEROMETER = true;
		Play.Run("tilt -1", "frames 1");
		Assert.True(car.lastleftright < -0.9f);
		Play.Run("tilt 0");
	}

	[Fact]
	public void Items_DiamondAndQuestionMarkOnTheWay()
	{
		MainGame game = Play.Race(Globals.LION, 0);
		Play.Run(Drive);
		// 560 frames of Drive reach the diamond, which gives 5 points and a top speed of 6.1; 80
		// more frames reach the question mark, which gives an item.
		Play.Run("frames 560");
		Car car = Play.Cars(game)[Globals.LION];
		Assert.Equal("5 Points", Play.Text("scoreText"));
		Assert.Equal(6.1f, car.topSpeed, 3);
		Play.Run("frames 80");
		Assert.NotEqual(Car.ITEMS.NONE, car.item);
		string[] icons = { null, null, "rocketIcon", "bananaIcon", "hammerIcon", "bubbleIcon", "spikeIcon" };
		// Only the icon of the held item is shown; entries 0 and 1 have no icon and are skipped.
		for (int i = 2; i <= 6; i++) Assert.Equal(i == (int)car.item, GameObject.Find(icons[i]) != null);
	}

	[Fact]
	public void Items_RocketFliesOnAndExplodesAfterThreeSeconds()
	{
		MainGame game = Play.Race(Globals.GIRAFFE, 0);
		Play.Run("frames 400");
		Play.Cars(game)[Globals.GIRAFFE].item = Car.ITEMS.ROCKET;
		// Fire2 launches the held rocket. It covers more than 3 units in 30 frames and still
		// exists after 179, is gone after 181 leaving an explosion, and that explosion is removed
		// within 90 more frames.
		Play.Run("button Fire2");
		GameObject rocket = GameObject.Find("Rocket");
		Vector3 start = rocket.transform.position;
		Play.Run("frames 30");
		Assert.True((rocket.transform.position - start).magnitude > 3);
		Play.Run("frames 149");
		Assert.True(rocket != null);
		Play.Run("frames 2");
		Assert.True(rocket == null);
		Assert.NotNull(GameObject.Find("explosion(Clone)"));
		Play.Run("frames 90");
		Assert.Null(GameObject.Find("explosion(Clone)"));
	}

	[Fact]
	public void Items_BananaDropsBehindAndTheBubblePopsClearingTheItem()
	{
		MainGame game = Play.Race(Globals.GIRAFFE, 0);
		Play.Run("frames 400");
		Car car = Play.Cars(game)[Globals.GIRAFFE];
		Transform body = game.cars[Globals.GIRAFFE].transform;
		car.item = Car.ITEMS.BANANA;
		Play.Run("button Fire2");
		// The banana is parented to collectHolder, not to the car, and lies behind the car: its
		// offset has a negative dot product with the car's forward direction.
		Transform banana = GameObject.Find("bananaskin").transform;
		Assert.Equal(game.collectHolder.transform, banana.parent);
		Assert.True(Vector3.Dot(banana.position - body.position, body.forward) < 0);
		// Fire2 starts the bubble; the item is still BUBBLE after 30 frames and NONE by frame 70,
		// with the Bubble child inactive and its icon gone.
		game.ChangeItemIcon(Globals.GIRAFFE, (int)(car.item = Car.ITEMS.BUBBLE));
		Play.Run("frames 20", "button Fire2", "frames 30");
		Assert.Equal(Car.ITEMS.BUBBLE, car.item);
		Play.Run("frames 40");
		Assert.Equal(Car.ITEMS.NONE, car.item);
		GameObject bubble = Globals.GetChild(game.cars[Globals.GIRAFFE], "Bubble");
		Assert.False(bubble.active);
		Assert.Null(GameObject.Find("bubbleIcon"));
		game.ChangeItemIcon(Globals.GIRAFFE, (int)(car.item = Car.ITEMS.BUBBLE));
		Play.Run("frames 60", "button Fire2", "frames 20");
		Assert.True(bubble.animation["Bubble expand"].time > 0);
		// Switching the icon to NONE while the bubble expands resets its animation time to 0.
		game.ChangeItemIcon(Globals.GIRAFFE, (int)Car.ITEMS.NONE);
		Assert.Equal(0, bubble.animation["Bubble expand"].time);
	}

	[Fact]
	public void Items_HammerAndSpikesStealUpTo25Points()
	{
		MainGame game = Play.Race(Globals.GIRAFFE, 0);
		Play.Run("frames 400");
		Car[] cars = Play.Cars(game);
		// A hit from the zebra's hammer swing moves up to 25 points from victim to attacker. Here
		// that is all 10 the hippo has, and the hippo spins out.
		game.StartHammer(Globals.ZEBRA, 0);
		GameObject swing = Globals.GetChild(game.cars[Globals.ZEBRA], "hammer");
		cars[Globals.ZEBRA].totalScore = 0;
		cars[Globals.HIPPO].totalScore = 10;
		game.HitCollectable(Globals.GetChild(swing, "hammer"), game.cars[Globals.HIPPO]);
		Assert.Equal(0, cars[Globals.HIPPO].totalScore);
		Assert.Equal(10, cars[Globals.ZEBRA].totalScore);
		Assert.Equal(Car.MODE.SPINOUT, cars[Globals.HIPPO].mode);
		game.ChangeItemIcon(Globals.ZEBRA, (int)Car.ITEMS.SPIKES);
		GameObject spikes = Globals.GetChild(game.cars[Globals.ZEBRA], "Spikes");
		Assert.True(spikes.active);
		// The spikes take the full 25 from 40 points: the hippo is left with 15 and the zebra
		// rises from 10 to 35.
		cars[Globals.HIPPO].totalScore = 40;
		game.HitCollectable(spikes, game.cars[Globals.HIPPO]);
		Assert.Equal(15, cars[Globals.HIPPO].totalScore);
		Assert.Equal(35, cars[Globals.ZEBRA].totalScore);
		// The hammer swing is destroyed within 40 frames.
		Play.Run("frames 40");
		Assert.True(swing == null);
	}

	[Fact]
	public void Items_QuestionMarkNeverGivesTheSameItem()
	{
		MainGame game = Play.Race(Globals.GIRAFFE, 0);
		Car car = Play.Cars(game)[Globals.GIRAFFE];
		GameObject question = Globals.GetChild(game.map[0], "questionmark");
		// Forty hits in a row each change the held item and keep it between ROCKET and SPIKES.
		for (int i = 0; i < 40; i++)
		{
			Car.ITEMS before = car.item;
			game.HitCollectable(question, game.cars[Globals.GIRAFFE]);
			Assert.NotEqual(before, car.item);
			Assert.InRange((int)car.item, (int)Car.ITEMS.ROCKET, (int)Car.ITEMS.SPIKES);
		}
	}

	[Fact]
	public void Items_JumpOnlyFromTheGround()
	{
		MainGame game = Play.Race(Globals.GIRAFFE, 0);
		Play.Run("frames 400");
		Transform body = game.cars[Globals.GIRAFFE].transform;
		float ground = body.position.y;
		// Jump lifts the car more than 0.12 above the ground within 10 frames; a second Jump in
		// the air adds no upward speed, so the vertical velocity only falls.
		Play.Run("button Jump", "frames 10");
		Assert.True(body.position.y > ground + 0.12f);
		float rising = body.gameObject.rigidbody.velocity.y;
		Play.Run("button Jump");
		Assert.True(body.gameObject.rigidbody.velocity.y < rising);
	}

	[Fact]
	public void Race_LapsCountForwardAndBackAcrossTheLine()
	{
		MainGame game = Play.Race(Globals.GIRAFFE, 0);
		List<Vector3> waypoints = Waypoints(game);
		int n = waypoints.Count;
		Car car = Play.Cars(game)[Globals.GIRAFFE];
		// Starting from the last waypoint, a move to waypoint 1 crosses the line forward and gives
		// lap 1; a move back to n - 2 crosses it backwards and takes that lap away.
		car.nearestWP = n - 1;
		game.cars[Globals.GIRAFFE].transform.position = waypoints[1];
		Play.Call(game, "FindNearestWaypoint", Globals.GIRAFFE);
		Assert.Equal(1, car.lap);
		Assert.Equal(1, car.nearestWP);
		Assert.Equal("Lap 1/3", Play.Text("lapsText"));
		game.cars[Globals.GIRAFFE].transform.position = waypoints[n - 2];
		Play.Call(game, "FindNearestWaypoint", Globals.GIRAFFE);
		Assert.Equal(0, car.lap);
		Assert.Equal("Lap 0/3", Play.Text("lapsText"));
	}

	[Fact]
	public void Race_OrderIsByLapThenWaypointThenDistanceToTheNext()
	{
		MainGame game = Play.Race(Globals.GIRAFFE, 0);
		List<Vector3> waypoints = Waypoints(game);
		Car[] cars = Play.Cars(game);
		// The order is by lap, then nearestWP, then distance to nextWP. Car 3, on lap 2, is 1st;
		// car 1 (lap 1, waypoint 10) beats car 4 (lap 1, waypoint 5). Of the three cars on lap 0
		// at waypoint 0, car 2 sits on its next waypoint, car 0 one step back and car 5 two steps
		// back, which gives places 4, 5 and 6.
		int[] laps = { 0, 1, 0, 2, 1, 0 }, nearest = { 0, 10, 0, 0, 5, 0 };
		for (int i = 0; i < 6; i++)
		{
			cars[i].lap = laps[i];
			cars[i].nearestWP = nearest[i];
			cars[i].nextWP = nearest[i] + 1;
		}
		game.cars[0].transform.position = waypoints[0];
		game.cars[2].transform.position = waypoints[1];
		game.cars[5].transform.position = waypoints[0] - (waypoints[1] - waypoints[0]);
		int[] places = { 5, 2, 4, 1, 3, 6 };
		for (int i = 0; i < 6; i++) Assert.Equal(places[i], (int)Play.Call(game, "GetOrder", i));
	}

	[Fact]
	public void Race_FinishersScoreByPlaceAndTheRestByRunningOrder()
	{
		MainGame game = Play.Race(Globals.GIRAFFE, 0);
		Play.Run("frames 400");
		Car[] cars = Play.Cars(game);
		int[] before = new int[6];
		for (int i = 0; i < 6; i++) before[i] = cars[i].totalScore;
		// Lap 4 in a three-lap race finishes car 0, which earns 1000 points, shows Winner! and
		// ends the race.
		cars[0].lap = 4;
		Play.Call(game, "hasCarFinished", 0);
		Assert.True(cars[0].finished);
		Assert.Equal(before[0] + 1000, cars[0].totalScore);
		Assert.Equal("Winner!", Play.Text("WinText"));
		Assert.Equal("END", Mode(game));
		int[] laps = { 4, 3, 2, 1, 1, 0 };
		for (int i = 1; i < 6; i++) cars[i].lap = laps[i];
		cars[4].nearestWP = cars[3].nearestWP + 5;
		// The second call must add nothing more. Places score 1000, 750, 500, 250, 100 and 0: car
		// 0 finished first and the rest follow their running order, with car 4 ahead of car 3 on
		// the same lap because it is five waypoints further on.
		Play.Call(game, "CalcFinalScores");
		Play.Call(game, "CalcFinalScores");
		int[] points = { 1000, 750, 500, 100, 250, 0 };
		for (int i = 0; i < 6; i++) Assert.Equal(before[i] + points[i], cars[i].totalScore);
	}

	[Fact]
	public void Race_FormatTimeShowsMinutesOnlyWhenThereAreAny()
	{
		MainGame game = Play.Race(Globals.GIRAFFE, 0);
		// 75.5 seconds has minutes and shows 1:15:50; 4.05 seconds has none and shows only seconds
		// and hundredths, 4:05.
		Assert.Equal("1:15:50", Play.Call(game, "formatTime", 75.5f));
		Assert.Equal("4:05", Play.Call(game, "formatTime", 4.05f));
	}

	[Fact]
	public void Race_OnlyTheRoadColoursOfTheGroundAreRoad()
	{
		MainGame game = Play.Race(Globals.GIRAFFE, 0);
		// With map colours on, isOffroad reads the ground texture, and the test writes pixel 0. A
		// grey of 0x5F in each channel is road, and the purple colour is offroad.
		game.map[0].GetComponent<GameInfo>().useMapColors = true;
		Color[] ground = (Color[])Play.Get(game.groundTexture, "pixels");
		ground[0] = new Color(0x5F / 255f, 0x5F / 255f, 0x5F / 255f);
		Assert.False((bool)Play.Call(game, "isOffroad", game.cars[Globals.GIRAFFE]));
		ground[0] = new Color(0x6C / 255f, 0x53 / 255f, 0x99 / 255f);
		Assert.True((bool)Play.Call(game, "isOffroad", game.cars[Globals.GIRAFFE]));
	}

	[Fact]
	public void Podium_RanksByScoreOrderPansAndClosesItsWindow()
	{
		// Six entries, highest score first; the podium labels each with its place and score.
		Globals.scoreOrder = new List<ScoreOrder> { new ScoreOrder(3000, Globals.HIPPO), new ScoreOrder(2000, Globals.LION), new ScoreOrder(1500, Globals.GIRAFFE),
			new ScoreOrder(900, Globals.ZEBRA), new ScoreOrder(500, Globals.RHINO), new ScoreOrder(100, Globals.ELEPHANT) };
		Play.Start("Podium");
		Podium podium = GameObject.Find("Podium Camera").GetComponent<Podium>();
		Assert.Equal("1st ...... 3000", Play.Text("Score1"));
		Assert.Equal("6th ...... 100", Play.Text("Score6"));
		// The winner stands at (0, 1, 3) and cheers at speed 1.25, while last place's driving
		// animation is stopped.
		Assert.Equal(new Vector3(0, 1, 3), podium.cars[Globals.HIPPO].transform.position);
		Assert.Equal(1.25f, Globals.GetChild(podium.cars[Globals.HIPPO], "driver").animation["cheering2"].speed);
		Assert.Equal(0, Globals.GetChild(podium.cars[Globals.ELEPHANT], "driver").animation["driving"].speed);
		// The scores window starts far below the view. After 150 frames it has risen to y = -8 and
		// the camera has panned back to z -7 or less. The close control drops the window again,
		// and the back control goes to ChooseRace.
		Assert.True(podium.scoresWindow.transform.position.y < -100);
		Play.Run("frames 150");
		Assert.True(podium.transform.localPosition.z <= -7);
		Assert.Equal(-8, podium.scoresWindow.transform.position.y, 3);
		Play.Run("click 819 614");
		Assert.True(podium.scoresWindow.transform.position.y < -100);
		Play.Run("click 76 76");
		Assert.Equal("ChooseRace", Play.Loaded);
		// With car -1 and score 0 as the sixth entry, the sixth info panel is placed at (-6, 3,
		// 5).
		Globals.scoreOrder[5] = new ScoreOrder(0, -1);
		Play.Start("Podium");
		Assert.Equal(new Vector3(-6, 3, 5), GameObject.Find("PlayerInfo6").transform.localPosition);
	}
}
