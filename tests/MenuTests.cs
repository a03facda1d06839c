// The title, Help, Settings, the online menu, the choice of driver and of cup.
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the menu scenes with scripted input and checks the globals, loaded scenes and GUI
/// controls that each step leaves behind. Every test begins with Play.Start, which resets shared
/// static state and loads a scene, so no test relies on an earlier one. Private fields of
/// ChooseCharacter are read and written by reflection through Play.Get and Play.Set. Chooser finds
/// the live component by name, so it is only valid once ChooseCharacter has loaded.
/// </summary>
public class MenuTests
{
	/// <summary>
	/// Looks the object up again on each call; after the scene is reloaded, the tests call it again
	/// for the new component.
	/// </summary>
	static ChooseCharacter Chooser() { return GameObject.Find("ChooseCharacter").GetComponent<ChooseCharacter>(); }

	[Fact]
	public void TitleScreen_VerticalPicksTwoPlayersAndFire2GoesToChooseCharacter()
	{
		Play.Start();
		Assert.Equal("Start", Play.Text("StartText"));
		// The axis is held for one frame and released before Fire2, so the selection moves once;
		// the asserts show that one move lands on two players split above and below.
		Play.Run("axis Vertical -1", "frames 1", "axis Vertical 0", "button Fire2", "frames 5");
		Assert.Equal(2, Globals.playersOnDevice);
		Assert.Equal(MainGame.SPLITSCREEN.ABOVE_BELOW, MainGame.splitScreen);
		Assert.Equal("ChooseCharacter", Play.Loaded);
		// The first player enters character choice unlocked.
		Assert.False((bool)Play.Get(Chooser(), "lockPlayer"));
	}

	[Fact]
	public void TitleScreen_AClickPicksTheModeAndCOrEscapeLeave()
	{
		Play.Start();
		// A click picks a mode directly, with no keyboard selection; this point lands on opposite
		// split screen.
		Play.Run("click 512 230");
		Assert.Equal(MainGame.SPLITSCREEN.OPPOSITE, MainGame.splitScreen);
		Assert.Equal("ChooseCharacter", Play.Loaded);
		// Play.Start restores the title before each key, so C and Escape are each tried from a
		// fresh title screen.
		Play.Start();
		Play.Run("key C");
		Assert.Equal("ConnectLAN", Play.Loaded);
		Play.Start();
		Play.Run("key Escape");
		// Escape on the title is seen only through Host.quit.
		Assert.True(Host.quit);
	}

	[Fact]
	public void Help_ShowsBothPlayersAndOkGivesTheTitleBack()
	{
		Play.Start();
		Play.Run("click 115 76", "frames 1");
		// Help loads on top of the title, so both scenes are listed, the title first.
		Assert.Equal("TitleScreen,Instructions", Play.Loaded);
		Assert.Equal("Player 2", Play.Text("Player2"));
		// This click misses the OK control and Help stays open; the next one closes it, leaving
		// only the title.
		Play.Run("click 512 460");
		Assert.Equal("TitleScreen,Instructions", Play.Loaded);
		Play.Run("click 512 153");
		Assert.Equal("TitleScreen", Play.Loaded);
		// Once Help is closed, the title takes clicks again and this one goes on to
		// ChooseCharacter.
		Play.Run("click 512 460");
		Assert.Equal("ChooseCharacter", Play.Loaded);
	}

	[Fact]
	public void Settings_CheckboxTurnsTheAccelerometerOnAndOffAndEscapeCloses()
	{
		Play.Start();
		// The first click opens Settings; the checkbox then flips on each click, so two clicks
		// give on and then off.
		Play.Run("click 908 76", "frames 1", "click 512 460");
		Assert.True(MainGame.USE_ACCELEROMETER);
		Play.Run("click 512 460");
		Assert.False(MainGame.USE_ACCELEROMETER);
		// Escape inside Settings only closes it, unlike Escape on the bare title, which sets
		// Host.quit.
		Play.Run("key Escape");
		Assert.Equal("TitleScreen", Play.Loaded);
		Assert.False(Host.quit);
	}

	[Fact]
	public void OnlineMenu_CreateARoomAndStartItsGame()
	{
		Play.Start();
		// gui presses the control with that name and type fills in the text; here a room is named
		// and created, which makes this instance the server.
		Play.Run("key C", "gui world", "type My room", "gui Create");
		Assert.True(Network.isServer);
		Assert.Contains("label: Room: My room", GUI.controls);
		Assert.Contains("label: 1) You", GUI.controls);
		// Sixty frames let the registration reach MasterServer, where the room is then listed by
		// its name.
		Play.Run("frames 60");
		Assert.Contains(MasterServer.PollHostList(), h => h.gameName == "My room");
		// flag starts the game; with one player on the device, numberOfPlayers is 1.
		Play.Run("gui flag", "frames 1");
		Assert.True(Globals.multiplayer);
		Assert.Equal(1, Globals.numberOfPlayers);
		Assert.Equal("ChooseCharacter", Play.Loaded);
	}

	[Fact]
	public void OnlineMenu_AHostCountsItsPlayersOnTheDevice()
	{
		Play.Start();
		// The click sets two players on the device and Escape leads back to the title, so C opens
		// the online menu; it reports both players, and starting gives numberOfPlayers 2.
		Play.Run("click 512 345", "frames 1", "key Escape", "key C", "gui world");
		Assert.Contains("label: (2 players)", GUI.controls);
		Play.Run("gui flag", "frames 1");
		Assert.Equal(2, Globals.numberOfPlayers);
		Assert.Equal("ChooseCharacter", Play.Loaded);
	}

	[Fact]
	public void OnlineMenu_JoinAnOpenGameLeaveItAndEscapeBack()
	{
		Play.Start();
		Play.Run("key C", "gui world");
		Assert.Contains("label: -------No Open Games------", GUI.controls);
		// A room registered directly under ConnectLAN.GAME_NAME must appear in the list within
		// sixty frames, counted with one player.
		MasterServer.RegisterHost(ConnectLAN.GAME_NAME, "Their room", "Public Room");
		Play.Run("frames 60");
		Assert.Contains(GUI.controls, c => c.StartsWith("label: Their room 1 / "));
		Play.Run("gui JOIN");
		Assert.True(Network.isClient);
		Assert.Contains("label: Waiting for Host to start game", GUI.controls);
		// Leaving clears MainGame.isClient; after a second join, Escape returns to the public
		// list, and a further Escape returns to the title.
		Play.Run("gui Leave Game");
		Assert.False(MainGame.isClient);
		Play.Run("gui JOIN", "key Escape");
		Assert.Contains("label: Join Public Game", GUI.controls);
		Play.Run("key Escape");
		Assert.Equal("TitleScreen", Play.Loaded);
	}

	[Fact]
	public void OnlineMenu_AfterJoiningASinglePlayerGameRaces()
	{
		// Resets MainGame's primitive and enum statics to their declared values, so races run by
		// other tests do not carry over into this one.
		Play.Declared(typeof(MainGame));
		Play.Start();
		MasterServer.RegisterHost(ConnectLAN.GAME_NAME, "Their room", "Public Room");
		// Escape leaves the joined room before flag starts a game of its own; the first Fire2
		// confirms the driver and the second, two frames later, the cup.
		Play.Run("key C", "gui world", "frames 60", "gui JOIN", "key Escape", "gui flag", "frames 1", "button Fire2", "frames 2", "button Fire2");
		Assert.Equal("MainGame", Play.Loaded);
		Play.Run("axis Vertical 1", "frames 500");
		Assert.Matches("^[1-9][0-9]*km/h$", Play.Text("speedText"));
		// Only one speed text exists, so a single player gets no split screen.
		Assert.Null(GameObject.Find("speedText_2"));
	}

	[Fact]
	public void OnlineMenu_PrivateGameTakesARoomName()
	{
		Play.Start();
		Play.Run("key C", "gui flagPrivate", "type Secret");
		Assert.Equal(new[] { "label: Enter name of game to connect to", "field: Secret" }, GUI.controls);
		Assert.Equal("Secret", ConnectLAN.roomName);
	}

	[Fact]
	public void ChooseDriver_TwoPlayersTurnAndLockThenChooseRace()
	{
		Play.Start();
		Play.Run("click 512 345", "frames 1");
		ChooseCharacter choose = Chooser();
		// animals maps each carousel slot to an animal id, and the slot a player stands on decides
		// their entry in Globals.playerToAnimal.
		int[] animals = (int[])Play.Get(choose, "animals");
		int first = (int)Play.Get(choose, "currentCharacter");
		Play.Run("axis Horizontal -1", "frames 1", "axis Horizontal 0", "axis Horizontal2 1", "frames 1", "axis Horizontal2 0", "frames 1");
		// Horizontal -1 steps back one slot of six, hence (first + 5) % 6: from slot 0 the result
		// is 5. Player two's slot is read after its step rather than computed.
		int one = (first + 5) % 6, two = (int)Play.Get(choose, "currentCharacter2");
		Assert.Equal(one, (int)Play.Get(choose, "currentCharacter"));
		Assert.Equal(animals[one], Globals.playerToAnimal[0]);
		Assert.Equal(animals[two], Globals.playerToAnimal[1]);
		// Fire2 locks only the first player and the scene stays; Fire2_2 locks the second, and
		// then ChooseRace loads with both cars set.
		Play.Run("button Fire2");
		Assert.True((bool)Play.Get(choose, "lockPlayer"));
		Assert.Equal("ChooseCharacter", Play.Loaded);
		Play.Run("button Fire2_2");
		Assert.Equal("ChooseRace", Play.Loaded);
		Assert.Equal(animals[one], MainGame.YOUR_CAR);
		Assert.Equal(animals[two], MainGame.YOUR_CAR2);
	}

	[Fact]
	public void ChooseDriver_TapsOnTheSidesTurnTheMiddleChoosesAndBackLeaves()
	{
		Play.Start();
		Play.Run("click 512 460", "frames 1");
		ChooseCharacter choose = Chooser();
		int first = (int)Play.Get(choose, "currentCharacter");
		// A tap on the right side steps forward and a tap on the left steps back, so the two taps
		// return to the first slot.
		Play.Run("click 900 400");
		Assert.Equal((first + 1) % 6, (int)Play.Get(choose, "currentCharacter"));
		Play.Run("click 100 400");
		Assert.Equal(first, (int)Play.Get(choose, "currentCharacter"));
		// The back control returns to the title.
		Play.Run("click 115 652");
		Assert.Equal("TitleScreen", Play.Loaded);
		// After reselecting, a click in the middle chooses the shown driver and loads ChooseRace.
		Play.Run("frames 1", "click 512 460", "frames 1", "click 512 400");
		Assert.Equal("ChooseRace", Play.Loaded);
		Play.Start();
		// Side-by-side split screen is set by hand and the scene is loaded directly. Each tap then
		// falls near the inner edge of one player's half: player one steps forward and player two
		// steps back.
		Globals.playersOnDevice = Globals.numberOfPlayers = 2;
		MainGame.splitScreen = MainGame.SPLITSCREEN.SIDE_BY_SIDE;
		Application.LoadLevel("ChooseCharacter");
		Play.Run("frames 2");
		choose = Chooser();
		first = (int)Play.Get(choose, "currentCharacter");
		int second = (int)Play.Get(choose, "currentCharacter2");
		Play.Run("click 460 400", "click 563 400");
		// splitScreen goes back to NONE before the asserts, so it is reset even if one of them
		// fails.
		MainGame.splitScreen = MainGame.SPLITSCREEN.NONE;
		Assert.Equal((first + 1) % 6, (int)Play.Get(choose, "currentCharacter"));
		Assert.Equal((second + 5) % 6, (int)Play.Get(choose, "currentCharacter2"));
	}

	[Fact]
	public void ChooseCharacter_FirstRequestWinsAndLockedSlotsAreSkipped()
	{
		Play.Start();
		Play.Run("click 512 345", "frames 1");
		ChooseCharacter choose = Chooser();
		// Player 1 asks first, so player 0's request for the same lion is refused. The lion stays
		// with player 1, who becomes locked, and player 0 stays unlocked.
		choose.RequestCharacter(1, Globals.LION);
		choose.RequestCharacter(0, Globals.LION);
		Assert.Equal(1, Globals.animalToPlayer[Globals.LION]);
		Assert.True((bool)Play.Get(choose, "lockPlayer2"));
		Assert.False((bool)Play.Get(choose, "lockPlayer"));
		// From slot 3, one step right gives 5, not 4, because the slot in between is taken by the
		// locked lion.
		Play.Set(choose, "currentCharacter", 3);
		Play.Run("axis Horizontal 1", "frames 1", "axis Horizontal 0", "frames 1");
		Assert.Equal(5, (int)Play.Get(choose, "currentCharacter"));
		Assert.Equal("ChooseCharacter", Play.Loaded);
	}

	[Fact]
	public void ChooseCup_NamesTheCupsAndFire2LoadsTheRaceWithItsMaps()
	{
		Play.Start();
		Play.Run("click 512 460", "frames 1", "click 512 400", "frames 2");
		// The second cup button's Text child names its cup, and the chosen animal's model is in
		// the scene under its name.
		Assert.Equal("World tour", Globals.GetChild(GameObject.Find("Button2"), "Text").GetComponent<TextMesh>().text);
		Assert.True(GameObject.Find(Globals.animalNames[MainGame.YOUR_CAR]) != null);
		// One step down and Fire2 pick cup 2, whose race uses maps 7, 9 and 13.
		Play.Run("axis Vertical -1", "frames 1", "axis Vertical 0", "button Fire2");
		Assert.Equal(2, Globals.cup);
		Assert.Equal(new[] { 7, 9, 13 }, Globals.mapSet);
		Assert.Equal("MainGame", Play.Loaded);
	}

	[Fact]
	public void ChooseCup_AClickLoadsItsCupRoadsItsOwnMapsAndBackGoesToChooseCharacter()
	{
		Play.Start();
		Play.Run("click 512 460", "frames 1", "click 512 400", "frames 2", "click 512 153");
		Assert.Equal(4, Globals.cup);
		Assert.Equal("MainGame", Play.Loaded);
		// After the race, Escape leads back to ChooseRace and this click picks cup 1. Its map list
		// has sixteen entries, with map 9 in it twice.
		Play.Run("frames 400", "key Escape", "frames 2", "click 512 614");
		Assert.Equal(1, Globals.cup);
		Assert.Equal(new[] { 18, 17, 13, 12, 9, 11, 10, 9, 6, 8, 5, 4, 3, 0, 1, 2 }, Globals.mapSet);
		// ChooseRace can also be opened directly, and its back control leads to ChooseCharacter.
		Play.Start("ChooseRace");
		Play.Run("click 115 652");
		Assert.Equal("ChooseCharacter", Play.Loaded);
	}
}
