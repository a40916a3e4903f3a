// The start: does the Unity player's part for this game and no more. Engine scenes and art are not written:
// it builds, in code, only the objects that the scripts look up, load or need to start, each a blank placeholder
// but for the game's own components on it, registers the scenes and Resources, loads scene_Main and runs frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Player
{
	/// <summary>
	/// Each name is both a key in templates and the name of a public GameManager field that
	/// BuildMain fills by reflection, so a new name here needs a field of the same name there;
	/// Type.GetField gives null for a missing one, and the SetValue call on it then throws
	/// NullReferenceException.
	/// </summary>
	public static readonly string[] ScreenPrefabs = {
		"RootUI", "Loading_Prefab", "MainMenu_Prefab", "Controls_Prefab", "MobileHUD_Prefab", "BackScreen_Prefab",
		"LevelEnd_Prefab", "BonusText_Prefab", "ComboText_Prefab", "ConfirmLevelEnd_Prefab", "VehicleSel_Prefab",
		"CarSelect_Prefab", "Debug_Prefab", "ConfirmVehicleSelect_Prefab", "Radio_Prefab", "LoadingAd_Prefab" };

	/// <summary>
	/// Setup fills this before scene_Main is loaded, and BuildMain reads it when that scene is
	/// built, so Setup has to run first.
	/// </summary>
	public static Dictionary<string, GameObject> templates;
	/// <summary>
	/// A car's position in this list is its car ID: CarSelect button i sends myInt i, its
	/// ClickyUnlocky gets myCarID i, and IAB_Manager makes product ID "bought_car_" + i for each
	/// entry of GameManager.availableVehicles, which is copied from this list.
	/// </summary>
	public static List<GameObject> vehicles;

	/// <summary>Sets the game up as the player starts it: templates, scenes, Resources, then scene_Main.</summary>
	public static void Setup()
	{
		templates = new Dictionary<string, GameObject>();
		foreach (string name in ScreenPrefabs) templates[name] = Template(name);
		templates["RootUI"].AddComponent<DebugLogger>();
		BuildHUD(templates["MobileHUD_Prefab"]);
		BuildBonusText(templates["BonusText_Prefab"]);
		vehicles = new List<GameObject>();
		for (int i = 0; i < 3; i++) vehicles.Add(Car("Car_" + i, i));
		// Must follow the vehicle loop, since BuildCarSelect makes one car button per entry in
		// vehicles; with an empty list no car buttons would exist.
		BuildCarSelect(templates["CarSelect_Prefab"]);
		BuildDebug(templates["Debug_Prefab"]);
		BuildResources();

		Host.RegisterScene("scene_Main", BuildMain);
		// Both level scenes share the one BuildLevel builder, so they get identical objects.
		Host.RegisterScene("scene_TheCity", () => BuildLevel());
		Host.RegisterScene("scene_TheCrazy", () => BuildLevel());
		// scene_LevelEnd is registered with an empty builder, so its builder creates nothing.
		Host.RegisterScene("scene_LevelEnd", () => { });
		// Comes last, after every template, Resource and scene builder above is in place.
		Application.LoadLevel("scene_Main");
	}

	static GameObject Template(string name)
	{
		// A template is inactive and marked DontDestroyOnLoad, so it stays out of the active
		// hierarchy and outlives scene loads.
		GameObject g = new GameObject(name);
		g.SetActive(false);
		Object.DontDestroyOnLoad(g);
		return g;
	}

	static GameObject Child(GameObject parent, string name, float x = 0, float y = 0, float z = 0)
	{
		GameObject g = new GameObject(name);
		// The parent setter keeps the world position, so the offset is applied afterwards as
		// localPosition to place the child relative to its parent; in the other order the child
		// would sit at that point in world space instead.
		g.transform.parent = parent.transform;
		g.transform.localPosition = new Vector3(x, y, z);
		return g;
	}

	static UILabel Label(GameObject parent, string name)
	{
		return Child(parent, name).AddComponent<UILabel>();
	}

	static ClickSendString Button(GameObject parent, string name, GameObject target, string message)
	{
		ClickSendString button = Child(parent, name).AddComponent<ClickSendString>();
		button.targetObject = target;
		button.myString = message;
		return button;
	}

	static void BuildHUD(GameObject hud)
	{
		// Instructor.Start fetches the UILabel on its own object, so it is added to a label's
		// object rather than to the HUD root.
		Label(hud, "Instructor").gameObject.AddComponent<Instructor>();
		UILabel score = Label(hud, "Score");
		score.gameObject.AddComponent<UITweener>();
		Score_Handler scoreHandler = score.gameObject.AddComponent<Score_Handler>();
		scoreHandler.prependScoreLabel = true;
		scoreHandler.animateScoreUpdate = true;
	}

	static void BuildBonusText(GameObject bonus)
	{
		// Combo_Handler.Update writes bonusText and bonusNumber every frame, so these labels must
		// be assigned before it runs.
		Combo_Handler combo = bonus.AddComponent<Combo_Handler>();
		combo.bonusNumber = Label(bonus, "BonusNumber");
		combo.bonusText = Label(bonus, "BonusText");
		combo.bonusCombo = Label(bonus, "BonusCombo");
		combo.bonusNumberTween = combo.bonusNumber.gameObject.AddComponent<UITweener>();
		combo.bonusTextTween = combo.bonusText.gameObject.AddComponent<UITweener>();
		combo.bonusComboTween = combo.bonusCombo.gameObject.AddComponent<UITweener>();
	}

	static GameObject Car(string name, int index)
	{
		GameObject car = Template(name);
		car.AddComponent<Rigidbody>();
		Motorcycle_Controller controller = car.AddComponent<Motorcycle_Controller>();
		controller.isPlayerVehicle = true;
		// Index i gives speed 0.4 + 0.2i, accel 0.5 + 0.1i and traction 0.6 − 0.1i; car 2
		// therefore gets 0.8, 0.7 and 0.4.
		controller._garageSliderSpeed = 0.4f + index * 0.2f;
		controller._garageSliderAccel = 0.5f + index * 0.1f;
		controller._garageSliderTraction = 0.6f - index * 0.1f;
		GameObject collider = Child(car, "Collider");
		collider.tag = "Player";
		collider.AddComponent<Collider>();
		MeshFilter body = Child(car, "Body").AddComponent<MeshFilter>();
		body.sharedMesh = new Mesh();
		List<Vector3> corners = new List<Vector3>();
		// Bit 0 of c picks x −1 or 1, bit 1 picks y 0 or 1, and bit 2 picks z −2 or 2, giving the
		// eight corners of a 2 by 1 by 4 box; c = 5 (binary 101) gives (1, 0, 2).
		for (int c = 0; c < 8; c++) corners.Add(new Vector3((c & 1) == 0 ? -1 : 1, (c & 2) == 0 ? 0 : 1, (c & 4) == 0 ? -2 : 2));
		body.sharedMesh.vertices = corners.ToArray();
		body.gameObject.AddComponent<Renderer>();
		// A name ending in L puts the wheel at x −1, else at x 1, and its character at index 6 (F
		// or R) puts it at z 1.5 or −1.5; wheel_RL lands at (−1, 0, −1.5).
		foreach (string wheel in new[] { "wheel_FL", "wheel_FR", "wheel_RL", "wheel_RR" })
			Child(car, wheel, wheel.EndsWith("L") ? -1 : 1, 0, wheel[6] == 'F' ? 1.5f : -1.5f).AddComponent<WheelCollider>();
		CarDamage damage = car.AddComponent<CarDamage>();
		// Only the body mesh is listed for deformation; the node and collider lists are empty, not
		// null.
		damage.DeformMeshes = new List<MeshFilter> { body };
		damage.DeformNodes = new List<Transform>();
		damage.DeformColliders = new List<MeshCollider>();
		car.AddComponent<CarDestroy>();
		return car;
	}

	static void BuildCarSelect(GameObject select)
	{
		// Moo_Purchase and CarDisplay, both on the CarSelect template, hold references to each
		// other.
		Moo_Purchase purchase = select.AddComponent<Moo_Purchase>();
		CarDisplay display = select.AddComponent<CarDisplay>();
		purchase.carDisplay = display;
		display.mooPurchase = purchase;
		purchase.sub_cars = Child(select, "sub_cars");
		purchase.sub_connecting = Child(select, "sub_connecting");
		purchase.sub_avail = Child(select, "sub_avail");
		purchase.sub_buying = Child(select, "sub_buying");
		purchase.sub_error = Child(select, "sub_error");
		purchase.sub_bought = Child(select, "sub_bought");
		purchase.txt_error = Label(purchase.sub_error, "txt_error");
		purchase.txt_connecting = Label(select, "txt_connecting");
		purchase.sprite_connecting = Child(select, "sprite_connecting");
		Button(purchase.sub_error, "back_error", select, "back_error");
		Button(purchase.sub_bought, "back_carbought", select, "back_carbought");
		Button(purchase.sub_buying, "back_purchasing_or_restoring", select, "back_purchasing_or_restoring");

		purchase.carButtons = Child(purchase.sub_cars, "carButtons");
		display.centerComponent = purchase.carButtons.AddComponent<UICenterOnChild>();
		display.dragButtons = new List<GameObject>();
		for (int i = 0; i < vehicles.Count; i++)
		{
			// Car buttons send an int, not a string: useString is false, myInt is the car's index,
			// and the message is left null.
			ClickSendString drag = Button(purchase.carButtons, "car_" + i, select, null);
			drag.useString = false;
			drag.myInt = i;
			display.dragButtons.Add(drag.gameObject);
			ClickyUnlocky unlocky = drag.gameObject.AddComponent<ClickyUnlocky>();
			unlocky.myCarID = i;
			unlocky.subObject = Child(drag.gameObject, "lock");
		}
		display.btn_play = Button(purchase.sub_cars, "btn_play", select, "playCar").gameObject;
		// The buy button's message starts as the product ID of car 1, in the same "bought_car_" +
		// index form that IAB_Manager builds.
		display.buyButtonString = Button(purchase.sub_cars, "btn_buy", select, "bought_car_1");
		display.btn_buy = display.buyButtonString.gameObject;
		Button(purchase.sub_cars, "prev", select, "prev");
		Button(purchase.sub_cars, "next", select, "next");
		Button(purchase.sub_cars, "back_normal", select, "back_normal");
		Button(purchase.sub_cars, "restore_purchases", select, "restore_purchases");
		display.txt_bought = Label(purchase.sub_cars, "txt_bought");
		display.txt_unlocked = Label(purchase.sub_cars, "txt_unlocked");
		display.txt_locked = Label(purchase.sub_cars, "txt_locked");
		display.infoLabel = Label(purchase.sub_cars, "infoLabel");
		display.sliderSpeed = Child(purchase.sub_cars, "sliderSpeed").AddComponent<UISlider>();
		display.sliderAccel = Child(purchase.sub_cars, "sliderAccel").AddComponent<UISlider>();
		display.sliderClimb = Child(purchase.sub_cars, "sliderClimb").AddComponent<UISlider>();
		// The turntable sits 10 units along z from the CarSelect root, and spawnPoint is its child
		// at its origin.
		display.turntable = Child(select, "turntable", 0, 0, 10).transform;
		display.spawnPoint = Child(display.turntable.gameObject, "spawnPoint").transform;
	}

	static void BuildDebug(GameObject debug)
	{
		debug.AddComponent<DebugHandler>();
		// Each debug button targets the debug object itself and sends its own name as the message.
		foreach (string command in new[] { "clear_settings", "unlock_all", "add_distance", "sub_distance" })
			Button(debug, command, debug, command);
	}

	static void BuildResources()
	{
		foreach (string name in new[] { "puff_source", "puff_source_red", "puff_source_water", "puff_source_mud", "puff_spin_wide" })
			Resource(name).AddComponent<Puff>();
		// Five groups times two states give ten templates, wheel_0_new through wheel_4_collected,
		// all built alike.
		for (int group = 0; group < 5; group++)
			foreach (string state in new[] { "_new", "_collected" })
			{
				GameObject zombie = Resource("wheel_" + group + state);
				zombie.AddComponent<Rigidbody>();
				zombie.AddComponent<Collider>();
				zombie.AddComponent<Animation>();
				zombie.AddComponent<AudioSource>();
				CZombie z = zombie.AddComponent<CZombie>();
				// Three WheelColliders: one at the object's origin, one 0.5 along z, and one 0.5
				// along both y and z.
				z.wheel_down = Child(zombie, "wheel_down").AddComponent<WheelCollider>();
				z.wheel_proj = Child(zombie, "wheel_proj", 0, 0, 0.5f).AddComponent<WheelCollider>();
				z.wheel_forwards = Child(zombie, "wheel_forwards", 0, 0.5f, 0.5f).AddComponent<WheelCollider>();
			}
		Resource("cone_source").AddComponent<FlyingCone>();
		GameObject car = Resource("car_source");
		car.AddComponent<Rigidbody>();
		// The Renderer handed to Puff is on the same object, not on a child.
		car.AddComponent<Puff>().subObjectRenderer = car.AddComponent<Renderer>();
		// mine_source is registered with nothing on it but its Transform.
		Resource("mine_source");
	}

	static GameObject Resource(string name)
	{
		GameObject g = Template(name);
		Host.RegisterResource(name, g);
		return g;
	}

	static void BuildMain()
	{
		GameObject core = new GameObject("GameCore");
		GameManager game = core.AddComponent<GameManager>();
		// The templates themselves are assigned, not copies, so GameManager's fields and templates
		// point at the same objects.
		foreach (string name in ScreenPrefabs)
			typeof(GameManager).GetField(name).SetValue(game, templates[name]);
		// A new list holding the same car templates, so adding or removing cars in GameManager's
		// list leaves vehicles unchanged.
		game.availableVehicles = new List<GameObject>(vehicles);
		game.stuntsEnabled = true;
		game.combosEnabled = true;
		game.MoreGames_URL = "https://play.google.com/store/search?q=drift&c=apps";
		core.AddComponent<Screen_Manager>();
		core.AddComponent<IAB_Manager>();
		core.AddComponent<DebugLogger>();
		// on the core object, as both must outlive the debug screen that removeAllPrefabs takes away
		core.AddComponent<DebugClear>();
		core.AddComponent<ClearSettings>();
		GameObject camera = new GameObject("Main Camera");
		camera.AddComponent<Camera>();
		camera.AddComponent<GarageCamera>();
	}

	static void BuildLevel()
	{
		new GameObject("start_drift").transform.position = new Vector3(90, 1.68f, -190);
		new GameObject("start_stunt").transform.position = new Vector3(0, 2, 0);
		GameObject camera = new GameObject("Level Camera");
		camera.transform.position = new Vector3(0, 5, -10);
		camera.AddComponent<Camera>().fieldOfView = 50;
		camera.AddComponent<CamEffects>();
		// Combo_Handler.Start needs c_tracker.Instance to be set, and BuildLevel is where the
		// c_tracker comes from, so the bonus text can reach its tracker only once a level scene
		// has been built.
		camera.AddComponent<c_tracker>();
		new GameObject("PoolManager").AddComponent<PoolManager>();
		new GameObject("CObjectManager").AddComponent<CObjectManager>();
	}

	/// <summary>Starts the game and runs it for the seconds given (3 by default), then prints what the screen holds.</summary>
	public static int Main(string[] args)
	{
		// The optional first argument is parsed in invariant culture, so "2.5" means 2.5 seconds
		// on any locale; text that is not a number throws FormatException.
		float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 3f;
		Host.SetScreen(1280, 720);
		Setup();
		Host.Run(seconds);
		PlayerPrefs.Save();

		// GameManager.Instance tests false when it is null or destroyed, so a run that never made
		// a GameManager prints "none".
		GameObject root = GameManager.Instance ? GameManager.Instance.UIContain : null;
		Console.WriteLine("--- screen after " + seconds + " s ---");
		Console.WriteLine("UI root: " + (root ? root.name : "none"));
		// Only direct children of the UI root are listed, and a child is shown when its own active
		// flag is set, whatever the state of its parents.
		if (root)
			foreach (Transform child in root.transform)
				if (child.gameObject.activeSelf) Console.WriteLine("  " + child.name);
		foreach (UILabel label in Object.FindObjectsOfType<UILabel>())
			Console.WriteLine("Label " + label.name + ": " + label.text);
		Console.WriteLine("Banner: " + (AdHandler.bannerShowing ? "shown" : "hidden"));
		// The exit code is 1 when Host recorded any error during the run, and 0 otherwise.
		return Host.Errors.Count == 0 ? 0 : 1;
	}
}
