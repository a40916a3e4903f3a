/*
 * Drives the game's screens through Screen_Manager and the host loop, checking the UI prefabs
 * under the GameManager's UI container, analytics hits, the loaded level and ad state. Each test
 * starts from Start.Fresh or Start.Game. It then alternates Screen_Manager calls with Host.Frame
 * or Host.Run, so queued loads and timers get time to progress. Most tests end by requiring
 * Host.Errors to be empty. Names and Top read the container's children in order, and the tests
 * treat the last one as the topmost overlay.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameFlowTests
{
	static Screen_Manager S { get { return Screen_Manager.Instance; } }
	static Transform UI { get { return GameManager.Instance.UIContain.transform; } }
	static List<string> Hits { get { return GoogleAnalytics.Instance.hits; } }
	/// <summary>
	/// Joins child names in child order with "(Clone)" removed, e.g.
	/// "MobileHUD_Prefab,BonusText_Prefab,ComboText_Prefab"; an empty container gives "".
	/// </summary>
	static string Names() { return string.Join(",", UI.Cast<Transform>().Select(t => t.name.Replace("(Clone)", ""))); }
	/// <summary>
	/// With no children, Split yields one empty piece, so this gives "" rather than throwing.
	/// </summary>
	static string Top() { return Names().Split(',').Last(); }
	static string Instructor() { return GameObject.Find("Instructor").GetComponent<UILabel>().text; }

	[Fact]
	public void Job01_Game_start()
	{
		Start.Fresh();
		// Starting from 6, startup must count exactly one more play, giving 7.
		PlayerPrefs.SetInt("totalplays", 6);
		Player.Setup();
		Host.Run(0.5f);
		GameManager g = GameManager.Instance;
		Assert.Equal(7, PlayerPrefs.GetInt("totalplays"));
		Assert.Equal(1, g.selectedVehicle);
		Assert.Equal("red", g.selectedColour);
		Assert.True(AdHandler.initialised);
		Assert.Equal("RootUI(Clone)", g.UIContain.name);
		// UIContain must be a new instance of the RootUI template, not the template object itself.
		Assert.NotSame(Player.templates["RootUI"], g.UIContain);
		Assert.Equal("MainMenu_Prefab", Names());
		Assert.True(AdHandler.bannerShowing);
		Assert.True(StateManager.carSelectAvailable);
		Assert.Contains("Screen: Menu", Hits);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Job02_Play_a_level()
	{
		Start.Game();
		GameManager.cachedVehicleID = 2;
		S.Screen_MainGame(true);
		Assert.Equal("Loading_Prefab", Names());
		// One frame is not enough for the level load; the loading screen must still be showing.
		Host.Frame();
		Assert.Equal("Loading_Prefab", Names());
		Host.Run(0.5f);
		Assert.Equal("scene_TheCrazy", Host.loadedLevelName);
		// The spawned car follows cachedVehicleID (2), while the analytics hit below reports
		// vehicle 1.
		Assert.Equal("Car_2(Clone)", GameManager.lastCar.name);
		Assert.Equal(GameObject.Find("start_stunt").transform.position, GameManager.lastCar.transform.position);
		Assert.Equal("Controls_Prefab", Names());
		Assert.Equal(GameManager.Instance.selectedVehicle, PlayerPrefs.GetInt("selectedVehicle"));
		Assert.Contains("Selected Vehicle: Vehicle ID: 1", Hits);
		Assert.Contains("Screen: Stunt Game", Hits);
		S.Element_MobileHUD();
		Host.Frame();
		Assert.Equal("MobileHUD_Prefab,BonusText_Prefab,ComboText_Prefab", Names());
		Assert.Equal("Score: 0", GameObject.Find("Score").GetComponent<UILabel>().text);
		// Passing false instead of true leads to scene_TheCity, with the car placed at start_drift
		// rather than start_stunt.
		S.Screen_MainGame(false);
		Host.Run(0.5f);
		Assert.Equal("scene_TheCity", Host.loadedLevelName);
		Assert.Equal(GameObject.Find("start_drift").transform.position, GameManager.lastCar.transform.position);
		Assert.Contains("Screen: Drift Game", Hits);
		// no CObject in this level: the car crossing cells, then the other level, logs no error
		for (int x = 0; x < 500; x += 50) { GameManager.lastCar.transform.position = new Vector3(x, 1, x); Host.Frame(); }
		S.Screen_MainGame(true);
		Host.Run(0.5f);
		Assert.Equal("scene_TheCrazy", Host.loadedLevelName);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Job03_Screens_and_overlays()
	{
		Start.Game();
		// With loading marked as started, the garage request must be ignored: the main menu stays
		// and playerInGarage stays false.
		StateManager.loadingStarted();
		S.Screen_Garage();
		Host.Run(0.5f);
		Assert.Equal("MainMenu_Prefab", Names());
		Assert.False(GameManager.Instance.playerInGarage);
		S.Screen_MainMenu();
		Host.Run(0.5f);
		// Reopening the menu must log its own hit, making two in all by this point.
		Assert.Equal(2, Hits.Count(h => h == "Screen: Menu"));
		S.Screen_Garage();
		Host.Run(0.5f);
		Assert.Equal("CarSelect_Prefab", Names());
		Assert.Contains("Screen: Garage", Hits);
		S.openDebug();
		Host.Run(0.5f);
		Assert.Equal("Debug_Prefab", Names());
		S.Screen_VehicleSelection();
		Host.Run(0.5f);
		Assert.Equal("scene_TheCity", Host.loadedLevelName);
		Assert.Equal("Controls_Prefab", Names());
		S.Element_MobileHUD();
		S.Element_ConfirmEndLevel();
		// A second confirm request must not add a second ConfirmLevelEnd overlay.
		S.Element_ConfirmEndLevel();
		Assert.Equal("MobileHUD_Prefab,BonusText_Prefab,ComboText_Prefab,ConfirmLevelEnd_Prefab", Names());
		// Returning to the game removes only the top overlay, leaving ComboText_Prefab on top.
		S.Screen_ReturnToGame();
		Assert.Equal("ComboText_Prefab", Top());
		S.Element_ConfirmEndLevel();
		Assert.Equal("ConfirmLevelEnd_Prefab", Top());
		S.Screen_ReturnToGame();
		S.Element_ConfirmVehicleSelect();
		S.Element_ToggleRadio();
		Assert.Equal("Radio_Prefab", Top());
		// The second toggle closes the radio, and each toggle logs its own hit.
		S.Element_ToggleRadio();
		Assert.Equal("ConfirmVehicleSelect_Prefab", Top());
		Assert.Contains("Radio Show/Hide: Radio Shown", Hits);
		Assert.Contains("Radio Show/Hide: Radio Hidden", Hits);
		S.Element_RemoveLast();
		Assert.Equal("ComboText_Prefab", Top());
		string log = "";
		// Collects each log condition so the URL-opening message can be checked.
		Application.RegisterLogCallback((c, s, t) => log += c + "\n");
		S.Element_MoreGames();
		Assert.Contains("MoreGames Clicks: Game start screen", Hits);
		Assert.Contains("Opening URL: " + GameManager.Instance.MoreGames_URL, log);
		S.Element_ChangeControls();
		Assert.Equal("Controls_Prefab", Names());
		PlayerPrefs.SetInt("tutorial", 3);
		// Expects the tutorial pref to go from 3 to 2 and the UI to reset to the three HUD
		// prefabs.
		S.Element_ManualTutorial();
		Assert.Equal(2, PlayerPrefs.GetInt("tutorial"));
		Assert.Equal("MobileHUD_Prefab,BonusText_Prefab,ComboText_Prefab", Names());
		Host.Frame();
		S.Element_ConfirmEndLevel();
		S.Screen_LevelEnd();
		// After 1 s the level-end scene is loaded behind the loading screen, with an interstitial
		// ready; after 1.5 s more the LevelEnd screen replaces it.
		Host.Run(1f);
		Assert.Equal("scene_LevelEnd", Host.loadedLevelName);
		Assert.Equal("Loading_Prefab", Names());
		Assert.True(AdHandler.interstitialReady);
		Host.Run(1.5f);
		Assert.Equal("LevelEnd_Prefab", Names());
		Assert.Contains("Screen: Level End", Hits);
		// Retrying hides the banner and goes back through loading and scene_LevelEnd to
		// scene_TheCity.
		S.Element_RetryLevel();
		Assert.False(AdHandler.bannerShowing);
		Host.Run(1f);
		Assert.Equal("Loading_Prefab", Names());
		Assert.Equal("scene_LevelEnd", Host.loadedLevelName);
		Host.Run(1.5f);
		Assert.Equal("scene_TheCity", Host.loadedLevelName);
		Assert.Equal("Controls_Prefab", Names());
		S.Element_MobileHUD();
		S.Element_ConfirmEndLevel();
		Assert.Equal("ConfirmLevelEnd_Prefab", Top());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Job04_Periodic_ads()
	{
		Start.Game();
		S.Screen_MainGame(true);
		Host.Run(0.5f);
		S.Element_MobileHUD();
		Host.Frame();
		Assert.False(AdHandler.interstitialReady);
		// At 4.5 the ad timer is close enough that 0.1 s later interstitialReady must be true.
		GameManager.lastInterstitialDisplayTime = 4.5f;
		Host.Run(0.1f);
		Assert.True(AdHandler.interstitialReady);
		Host.Run(1f);
		Assert.Equal("Ad in 4...", Instructor());
		Host.Run(4f);
		// The Instructor label keeps earlier countdown lines, so after 4 s more it holds three
		// lines, with the LoadingAd overlay on top.
		Assert.Equal("Ad in 2...\nAd in 1...\nAd loading...", Instructor());
		Assert.Equal("LoadingAd_Prefab", Top());
		Assert.Equal(0, AdHandler.interstitialsShown);
		Host.Run(2.5f);
		Assert.Equal(1, AdHandler.interstitialsShown);
		Assert.Equal("ComboText_Prefab", Top());
		Assert.InRange(GameManager.lastInterstitialDisplayTime, 119f, 119.9f);
		Assert.Equal("", Instructor());
		// Owning bought_car_1 must switch off periodic interstitials: the timer stays at 4.5 and
		// no second ad is shown.
		GoogleIAB.Instance().SetOwned("bought_car_1");
		GameManager.lastInterstitialDisplayTime = 4.5f;
		Host.Run(6f);
		Assert.False(GameManager.Instance.showPeriodicInterstitials);
		Assert.Equal(4.5f, GameManager.lastInterstitialDisplayTime);
		Assert.Equal(1, AdHandler.interstitialsShown);
		Assert.Equal("", Instructor());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void StateManager_keeps_screens_from_opening_over_each_other()
	{
		Start.Game();
		S.Screen_MainGame(true);
		Host.Run(1f);
		// Entering the game sets the timer to 120.
		Assert.Equal(120f, GameManager.lastInterstitialDisplayTime);
		S.Element_MobileHUD();
		S.Element_ChangeControls();
		GameObject controls = UI.GetChild(0).gameObject;
		S.Element_ChangeControls();
		// The second ChangeControls call must leave the controls object alive; a destroyed Unity
		// object tests false.
		Assert.True(controls);
		S.Element_MobileHUD();
		// While an advert is open, the timer must stay at exactly 4.5 through a whole second.
		StateManager.advertOpened();
		GameManager.lastInterstitialDisplayTime = 4.5f;
		Host.Run(1f);
		Assert.Equal(4.5f, GameManager.lastInterstitialDisplayTime);
		StateManager.advertClosed();
		Host.Run(0.1f);
		Assert.InRange(GameManager.lastInterstitialDisplayTime, 4.8f, 4.99f);
		// Once the main menu starts loading, the overlay and controls requests must be ignored,
		// leaving only Loading_Prefab.
		S.Screen_MainMenu();
		S.Element_ConfirmEndLevel();
		S.Element_ChangeControls();
		Assert.Equal("Loading_Prefab", Names());
		Host.Run(0.5f);
		Assert.Equal("MainMenu_Prefab", Names());
		Assert.Empty(Host.Errors);
	}
}
