/*
 * Tests the level's single parts: flippers, portals, cones, fences and dents, pooling and puffs,
 * the car's handling and triggers, camera effects, the crash log and the debug console. Level
 * starts a game with pools of two and returns Motorcycle_Controller.self after two seconds. Add
 * places a tagged, named and yawed object with one component; the car's trigger handlers read the
 * tag and the name. Press and Tap drive the debug console through the Host, running one frame
 * after each input.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class PartsTests
{
	/// <summary>
	/// Keeps the last string or int it was sent, so the tests can check what ClickSendString
	/// delivers.
	/// </summary>
	class Receiver : MonoBehaviour { public object got; void buttonPressed(string s) { got = s; } void setCar(int i) { got = i; } }

	// A level with the car; pools of two (with poolMax 1 a pool holds only the template it copies).
	static Motorcycle_Controller Level(bool stunt = true)
	{
		Start.Game();
		// poolMax is set before the level loads, so the pools filled while loading already use it.
		PoolManager.poolMax = 2;
		Screen_Manager.Instance.Screen_MainGame(stunt);
		Host.Run(2);
		return Motorcycle_Controller.self;
	}

	/// <summary>
	/// The collider on the car's child 0, passed to triggers as the car's hit.
	/// </summary>
	static Collider Hit(Motorcycle_Controller car) => car.transform.GetChild(0).GetComponent<Collider>();

	/// <summary>
	/// A new object on the default "Untagged" tag and named "0". Some trigger tests read a number
	/// from the name, such as "600" or "20".
	/// </summary>
	static T Add<T>(Vector3 at = default, float yaw = 0, string tag = "Untagged", string name = "0") where T : Component, new()
	{
		var g = new GameObject(name) { tag = tag };
		g.transform.position = at;
		g.transform.eulerAngles = V(0, yaw, 0);
		return g.AddComponent<T>();
	}

	static Vector3 V(float x, float y, float z) => new(x, y, z);
	/// <summary>
	/// Unity's Vector3 == allows a tiny tolerance, so small float error still passes.
	/// </summary>
	static void Near(Vector3 e, Vector3 a) => Assert.True(e == a, e + " != " + a);
	/// <summary>
	/// Reads a private instance field by reflection.
	/// </summary>
	static object F(object x, string n) => x.GetType().GetField(n, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(x);
	/// <summary>
	/// Returns the visible text of the newest log entry.
	/// </summary>
	static string Last(IList logs) => ((LogStorage)logs[logs.Count - 1]).VisibleString;

	static CPortal Portal(out CPortal exit)
	{
		// The exit is yawed 90°, so a car entering along +z leaves along +x.
		exit = Add<CPortal>(V(50, 3, 50), 90);
		var portal = Add<CPortal>();
		portal.isStart = true; portal.target = exit;
		// One frame lets both portals run their start-up before a test uses them.
		Host.Frame();
		return portal;
	}

	/// <summary>
	/// The tap sequence that opens the debug console. Each digit from 1 to 4 picks one of four
	/// screen points.
	/// </summary>
	const string Code = "1234223432344234";
	static void Press(string button) { Host.PressGUI(button); Host.Frame(); }
	static void Tap(string digits)
	{
		// Digits 1 and 3 tap at x 800 and the others at 1100; digits 1 and 2 tap at y 650 and 3
		// and 4 at 450. For example, '3' taps (800, 450).
		foreach (char d in digits) { Host.Tap(d == '1' || d == '3' ? 800 : 1100, d <= '2' ? 650 : 450); Host.Frame(); }
	}

	[Fact]
	public void Job13_Special_objects()
	{
		var car = Level();
		var hit = Hit(car);
		var flipper = Add<CFlipper>(V(0, 0, 20));
		flipper.forcedExitSpeed = 30; Host.Frame();
		// The flipper sets the car's velocity to its forcedExitSpeed of 30 along +z at once. It
		// then moves out to about z 21.5–22 and is back at 20 a second later, ready to fire again.
		flipper.SendMessage("OnTriggerEnter", hit);
		Near(V(0, 0, 30), car.body.velocity);
		Host.Run(0.2f);
		Assert.InRange(flipper.transform.position.z, 21.5f, 22f);
		Host.Run(1);
		Assert.Equal(20f, flipper.transform.position.z, 4);
		car.body.velocity = Vector3.zero;
		flipper.SendMessage("OnTriggerEnter", hit);
		Near(V(0, 0, 30), car.body.velocity);

		var portal = Portal(out var exit);
		car.body.velocity = V(0, 0, 20);
		// The car arrives at the exit facing 90°, with its 20 units of speed turned onto +x and
		// one second of boost. The exit's scale pulses and falls to zero within 1.1s.
		portal.SendMessage("OnTriggerEnter", hit);
		Near(exit.transform.position, car.transform.position);
		Near(V(20, 0, 0), car.body.velocity);
		Assert.Equal(90f, car.transform.eulerAngles.y, 2);
		Assert.Equal(1f, car.boostTime);
		Host.Run(0.1f);
		Assert.InRange(exit.transform.localScale.x, 0.5f, 1.5f);
		Host.Run(1);
		Near(Vector3.zero, exit.transform.localScale);
		car.transform.position = Vector3.zero;
		portal.SendMessage("OnTriggerEnter", hit);
		Near(exit.transform.position, car.transform.position);

		var side = Add<SidePortal>(V(10, 0, 100));
		side.matchX = true;
		// The side portal follows the car's z and keeps its own x and y.
		car.transform.position = V(0, 2, 33); Host.Run(0.1f);
		Near(V(10, 0, 33), side.transform.position);

		var cone = Add<QuickCone>(V(5, 1, 5));
		// The cone is destroyed and one pooled FlyingCone named cone_source takes its place. By 4s
		// the cone is low and shrunk, and by 5.1s it is back, inactive, under the pool holder.
		cone.SendMessage("OnTriggerEnter", hit);
		Host.Frame(); Assert.True(cone == null);
		var fly = Assert.Single(Object.FindObjectsOfType<FlyingCone>());
		Assert.Equal("cone_source", fly.name);
		Host.Run(4);
		Assert.True(fly.transform.position.y < 1 && fly.transform.localScale.x < 0.5f);
		Host.Run(1.1f);
		Assert.True(!fly.gameObject.activeSelf && fly.transform.parent == PoolManager.poolHolder.transform);

		var fence = Add<FenceCollider>();
		fence.gameObject.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
		Host.Frame();
		Func<float, Collision> bump = v => new Collision { gameObject = car.gameObject, relativeVelocity = V(0, 0, v) };
		// Relative speed 5 leaves the fence frozen, while 6 frees every constraint.
		// showMesh(false) followed by showMesh(true) destroys the fence by the next frame.
		fence.OnCollisionEnter(bump(5));
		Assert.Equal(RigidbodyConstraints.FreezeAll, fence.rigidbody.constraints);
		fence.OnCollisionEnter(bump(6));
		Assert.Equal(RigidbodyConstraints.None, fence.rigidbody.constraints);
		fence.showMesh(false); fence.showMesh(true); Host.Frame();
		Assert.True(fence == null);

		var wall = Add<MeshFilter>();
		wall.sharedMesh = new Mesh { vertices = new[] { Vector3.zero, V(5, 0, 0) } };
		var damage = wall.gameObject.AddComponent<FenceDamage>();
		damage.DeformMeshes = new() { wall };
		damage.DeformNodes = new();
		damage.DeformColliders = new();
		damage.autoBounce = true; Host.Frame();
		// The contact's collider is the car's, so the wall is dented. Vertex 0 moves between 0.05
		// and 0.5, and vertex 1 at (5,0,0) stays put. autoBounce brings vertex 0 back to within
		// 0.002 in 4s.
		wall.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = V(0, 0, 20), contacts = new[] { new ContactPoint { thisCollider = hit } } });
		Vector3[] dented = wall.mesh.vertices;
		Assert.InRange(dented[0].magnitude, 0.05f, 0.5f);
		Near(V(5, 0, 0), dented[1]);
		Host.Run(4);
		Assert.InRange(wall.mesh.vertices[0].magnitude, 0f, 0.002f);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Job14_Pooling_and_puffs()
	{
		Level();
		var puff = PoolManager.make("puff_source");
		Assert.True(puff.activeSelf && puff.name == "puff_source");
		var p = puff.GetComponent<Puff>();
		p.m_startScale = 0.5f; p.doPuff(default);
		// doPuff starts the scale at a hundredth of m_startScale, 0.5 → 0.005, and it grows to
		// 0.0098 after 23 frames.
		Assert.Equal(0.005f, puff.transform.localScale.x, 5);
		for (int i = 0; i < 23; i++) Host.Frame();
		Assert.Equal(0.0098f, puff.transform.localScale.x, 5);
		Host.Run(1.5f);
		// A finished puff goes back to the pool inactive and renamed with _REPOOL. The next make
		// returns that same object.
		Assert.True(!puff.activeSelf && puff.transform.parent == PoolManager.poolHolder.transform);
		Assert.Equal("puff_source_REPOOL", puff.name);
		Assert.Same(puff, PoolManager.make("puff_source"));
		// A second make while the first copy is out gives a new object. On release the pool keeps
		// puff and destroys extra.
		var extra = PoolManager.make("puff_source");
		Assert.NotSame(puff, extra);
		PoolManager.unMake(puff); PoolManager.unMake(extra);
		Host.Frame();
		Assert.True(extra == null && !puff.activeSelf);

		Func<int> puffs = () => Object.FindObjectsOfType<Puff>().Length;
		int before = puffs();
		Puff.makePuff(default);
		Puff.makeManyPuffs(default, true);
		Puff.makePuffWide(default, Vector3.right);
		Puff.makePuffBus(default, Quaternion.identity);
		Puff.makeCar(default, Vector3.up, default, null);
		Puff.makeCone(default, Vector3.up, default);
		// Together the six helpers add 15 Puff objects. makeCar gives its car clone the velocity
		// passed in, and makeCone adds exactly one FlyingCone.
		Assert.Equal(before + 15, puffs());
		Near(Vector3.up, GameObject.Find("car_source(Clone)").rigidbody.velocity);
		Assert.Single(Object.FindObjectsOfType<FlyingCone>());

		// cleanup takes the pooled copies away, and a pooled name let go of afterwards is destroyed
		var held = PoolManager.make("puff_source");
		PoolManager.cleanup(); Host.Frame();
		Assert.Equal(0, PoolManager.poolHolder.transform.childCount);
		PoolManager.unMake(held); Host.Frame();
		Assert.True(held == null);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Job15_Vehicle()
	{
		// Without stunts the car spawns at (90, 1.68, -190); in the stunt level it spawns at (0,
		// 2, 0).
		Near(V(90, 1.68f, -190), Level(false).transform.position);
		var car = Level();
		Near(V(0, 2, 0), car.transform.position);
		var wheel = car.GetComponentInChildren<WheelCollider>();
		Func<float> grip = () => wheel.forwardFriction.stiffness;
		car.m_climbFactor = 0.5f;
		car.transform.localEulerAngles = V(32, 0, 0);
		// With m_climbFactor 0.5 at 32° pitch, grip is 0.75. hitMine lowers it to 0.5, which still
		// holds at 2.0s and is back to 0.75 at 2.2s.
		Host.Run(0.1f); Assert.Equal(0.75f, grip(), 3);
		car.hitMine();
		Host.Run(1.9f); Assert.Equal(0.5f, grip(), 3);
		Host.Run(0.2f); Assert.Equal(0.75f, grip(), 3);

		car.toggleCabin(); Assert.True(car.getCabin());
		car.toggleCabin(); Assert.False(car.getCabin());

		car.transform.localEulerAngles = Vector3.zero;
		car.body.velocity = V(0, 0, -300);
		// Moving backwards at 300 gives a negative forward speed, and speedPercentClamped stops at
		// -1.
		Assert.Equal(-300f, car.getForwardSpeed(), 3);
		Assert.Equal(-1f, car.speedPercentClamped);
		car.transform.localEulerAngles = V(20, 0, -30);
		Assert.Equal(20f, car.getPitchDegrees(), 2);
		Assert.Equal(-30f, car.getRollDegrees(), 2);

		// Boost runs out after 0.5s and stops at zero rather than going negative.
		car.boostTime = 0.5f; Host.Run(0.6f);
		Assert.Equal(0f, car.boostTime);

		car.transform.localEulerAngles = V(0, 0, 40);
		car.SendMessage("OnTriggerEnter", Add<Collider>(default, 0, "MinVeloTrigger"));
		// The trigger starts a one-second air correction. The spin it adds around z opposes the
		// roll: a roll of +40° gets negative spin, and -40° gets positive spin.
		Assert.Equal(1f, car.airCorrectTimer);
		Host.Run(0.05f);
		Assert.True(car.body.angularVelocity.z < -0.001f);
		car.transform.localEulerAngles = V(0, 0, -40);
		Host.Run(0.05f);
		Assert.True(car.body.angularVelocity.z > 0.001f);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Job16_Camera_effects()
	{
		var car = Level();
		var cam = CamEffects.currentCamera;
		// Boost widens the field of view to almost 70 over 5s, and without boost it settles back
		// near 50.
		car.boostTime = 100; Host.Run(5);
		Assert.InRange(cam.fieldOfView, 69.5f, 70f);
		car.boostTime = 0; Host.Run(5);
		Assert.InRange(cam.fieldOfView, 50f, 50.5f);

		Renderer near = Add<Renderer>(V(0, 5, 0)), far = Add<Renderer>(V(0, 5, 490));
		near.enabled = false;
		near.gameObject.AddComponent<Drawy>(); far.gameObject.AddComponent<Drawy>();
		// The Drawy near the camera switches its renderer on and removes itself. The renderer 490
		// units away ends up disabled.
		Host.Run(0.5f);
		Assert.True(near.enabled && !far.enabled && near.GetComponent<Drawy>() == null);

		var view = Add<Camera>();
		var g = view.gameObject;
		g.SetActive(false);
		// SelfCamera is set while the object is inactive, so it is in place when the component is
		// enabled on activation.
		g.AddComponent<SetCamPhysicsView>().SelfCamera = view;
		g.SetActive(true);
		Assert.Equal(100f, view.layerCullDistances[LayerMask.NameToLayer("Physics")]);

		var garage = Add<GarageCamera>(); Host.Frame();
		Assert.Same(garage, GarageCamera.self);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Job17_Crash_log()
	{
		Start.Game(); Host.Run(5);
		var hits = GoogleAnalytics.Instance.hits;
		Func<string> last = () => hits[hits.Count - 1];
		CrashLogger.registerRestore(0, V(1, 2, 3), Vector3.forward, Vector3.up);
		// Each hit holds the position, the forward and the up (or, for crashes, the direction and
		// magnitude), with two decimals each, separated by ||.
		Assert.Equal("CarRestoredNormal0: ||[[1.00||2.00||3.00||0.00||0.00||1.00||0.00||1.00||0.00||]]", last());
		// The 5.1s wait lets the next restore through. A down vector is logged as Flipped.
		Host.Run(5.1f);
		CrashLogger.registerRestore(1, default, Vector3.forward, Vector3.down);
		Assert.StartsWith("CarRestoredFlipped1: ||[[", last());
		CrashLogger.registerCrash(1, V(4, 5, 6), Vector3.right, 30);
		Assert.Equal("PlayerCrashed1: ||[[4.00||5.00||6.00||1.00||0.00||0.00||30.00||]]", last());
		// With debug boxes on, a crash adds one child under the logger. The 2.1s wait lets the
		// earlier crash's gap pass first.
		CrashLogger.Instance.useDebugBoxes = true; Host.Run(2.1f);
		CrashLogger.registerCrash(0, default, Vector3.forward, 25);
		Assert.Equal(1, CrashLogger.Instance.transform.childCount);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Job18_Debug_console()
	{
		Start.Game();
		Screen_Manager.Instance.openDebug(); Host.Run(1);
		var log = DebugLogger.Instance;
		var logs = (IList)F(log, "LogData");
		Debug.Log("kept");
		Assert.Equal("kept", Last(logs));
		Assert.True(log.IsVisible);
		Press("Close"); Assert.False(log.IsVisible);
		// Close hides the console, and the full tap code shows it again.
		Tap(Code); Assert.True(log.IsVisible);
		Press("Clear"); Assert.Empty(logs);
		var cam = GameObject.Find("Main Camera");
		Press("Hide Cam"); Assert.False(cam.activeSelf);
		Press("Unhide"); Assert.True(cam.activeSelf);
		// Move sets the private buttonToggle to 288.
		Press("Move"); Assert.Equal(288, F(log, "buttonToggle"));
		var dir = Directory.CreateDirectory("/mnt/sdcard/DCIM/Images");
		Press("Screenie");
		var shots = dir.GetFiles("DebugLogger_*.png");
		// shots is read before the files are deleted, so the count checks this run's screenshot
		// and the folder is left empty.
		foreach (var f in shots) f.Delete();
		Assert.Single(shots);

		var panel = GameManager.Instance.UIContain.transform.GetChild(0).gameObject;
		Assert.Equal("Debug_Prefab(Clone)", panel.name);
		Action<string> click = name => { foreach (Transform t in panel.transform) if (t.name == name) t.GetComponent<ClickSendString>().OnClick(); };
		// The debug panel's buttons change distanceDriven by 5000 up and back to 0. unlock_all
		// sets 150 coins and logs the count.
		click("add_distance"); Assert.Equal(5000f, Instructor.distanceDriven);
		click("sub_distance"); Assert.Equal(0f, Instructor.distanceDriven);
		click("unlock_all");
		Assert.Equal(150, CollectyCoin.getNumCollectedCoins(0));
		Assert.Equal("Got 150 NOS", Last(logs));

		GoogleIAB.Instance().SetOwned("bought_car_1");
		// DebugClear drops purchases, prefs and the UI panels, then asks to quit after 5s: not yet
		// at 4.9s, done by 5.1s.
		GameManager.Instance.GetComponent<DebugClear>().OnClick();
		Assert.False(GoogleIAB.Instance().IsOwned("bought_car_1"));
		Assert.False(PlayerPrefs.HasKey("totalplays"));
		Assert.Equal(0, GameManager.Instance.UIContain.transform.childCount);
		Host.Run(4.9f); Assert.False(Host.quitRequested);
		Host.Run(0.2f); Assert.True(Host.quitRequested);

		Start.Game();
		Screen_Manager.Instance.openDebug(); Host.Run(1);
		// A new start writes totalplays again, so clear_settings has something to remove before it
		// logs and quits.
		Assert.True(PlayerPrefs.HasKey("totalplays"));
		panel = GameManager.Instance.UIContain.transform.GetChild(0).gameObject;
		click("clear_settings");
		Host.Frame();
		Assert.False(PlayerPrefs.HasKey("totalplays"));
		Assert.Equal("Settings cleared...", Last((IList)F(DebugLogger.Instance, "LogData")));
		Assert.True(Host.quitRequested);
	}

	[Fact]
	public void Job19_Small_parts()
	{
		Start.Game();
		var panel = Add<UIPanel>().gameObject;
		panel.AddComponent<DestroyPanel>();
		var editor = Add<EditorOnly>();
		for (int i = 0; i < 24; i++) Host.Frame(0.02f);
		// After 24 frames of 0.02s the panel is still there, and the EditorOnly component is
		// already gone. The 25th frame, at 0.5s, removes both the UIPanel and the DestroyPanel.
		Assert.True(panel.GetComponent<UIPanel>() != null && editor == null);
		Host.Frame(0.02f);
		Assert.True(panel.GetComponent<UIPanel>() == null && panel.GetComponent<DestroyPanel>() == null);

		var receiver = Add<Receiver>();
		var button = Add<ClickSendString>();
		button.targetObject = receiver.gameObject;
		// By default the button sends "btn_blah" as a string; with useString off it sends myInt.
		button.OnClick();
		Assert.Equal("btn_blah", receiver.got);
		button.useString = false; button.myInt = 2; button.OnClick();
		Assert.Equal(2, receiver.got);

		var game = GameManager.Instance;
		// The out-of-range id 9 is ignored, so the selection stays 2.
		game.selectVehicle(2); game.selectVehicle(9);
		Assert.Equal(2, game.selectedVehicle);
		game.selectColour("blue"); Assert.Equal("blue", game.selectedColour);
		game.availableVehicles[2] = new GameObject("car"); game.spawnVehicle(2);
		Assert.NotNull(GameObject.Find("car(Clone)"));
		game.exitVehicleSelect(); Host.Frame();
		Assert.Equal("Controls_Prefab(Clone)", game.UIContain.transform.GetChild(0).name);
		Assert.Contains("Selected Vehicle: Vehicle ID: 2", GoogleAnalytics.Instance.hits);
		foreach (float t in new[] { 3f, 50f })
		{
			GameManager.lastInterstitialDisplayTime = t;
			game.carChanged();
			// carChanged raises lastInterstitialDisplayTime to at least 10: 3 becomes 10 and 50
			// stays 50.
			Assert.Equal(Math.Max(t, 10), GameManager.lastInterstitialDisplayTime);
		}
		Assert.Equal(2, GameManager.getScreenSize());
		Host.SetScreen(600, 400);
		// The default screen counts as size 2, and a 600×400 screen as size 1.
		Assert.Equal(1, GameManager.getScreenSize());
		var preview = new GameObject("PreviewT4M");
		GameManager.DestroyPreview(); Assert.True(preview == null);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void PoolManager_reuse_after_reload_and_no_cache()
	{
		// reuse and overflow: Job14; here after a second level load
		Level();
		// After the second load, make still gives the plain name and reuses the released copy.
		Screen_Manager.Instance.Screen_MainGame(true); Host.Run(2);
		var puff = PoolManager.make("puff_source");
		Assert.Equal("puff_source", puff.name);
		PoolManager.unMake(puff); Host.Frame();
		Assert.Same(puff, PoolManager.make("puff_source"));

		// without the cache no pools are made, and a released copy is destroyed
		Start.Game();
		// useCache is turned off before the level loads, so no pools are filled for it.
		PoolManager.useCache = false;
		Screen_Manager.Instance.Screen_MainGame(true); Host.Run(2);
		puff = PoolManager.make("puff_source");
		PoolManager.unMake(puff); Host.Frame();
		Assert.True(puff == null);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void CPortal_exit_speeds()
	{
		var car = Level();
		var portal = Portal(out var exit);
		Func<float, float> through = speed =>
		{
			// Each pass waits 1.1s so that the last pass's exit effects have finished before the
			// next starts.
			Host.Run(1.1f);
			car.body.velocity = V(0, 0, speed);
			portal.SendMessage("OnTriggerEnter", Hit(car));
			return car.body.velocity.x;
		};
		exit.forcedExitSpeed = 40;
		exit.minimum_forcedExitSpeed = 30;
		// A forcedExitSpeed above zero replaces the entry speed: 60 → 40. Without it the speed is
		// raised to the minimum (10 → 30) and kept above it (50 → 50). With no minimum, 10 stays
		// 10.
		Assert.Equal(40f, through(60), 3);
		exit.forcedExitSpeed = 0;
		Assert.Equal(30f, through(10), 3);
		Assert.Equal(50f, through(50), 3);
		exit.minimum_forcedExitSpeed = 0;
		Assert.Equal(10f, through(10), 3);
		for (int i = 0; i < 12; i++)
		{
			car.transform.eulerAngles = car.body.velocity = Vector3.zero;
			Host.Frame(0.02f);
			// For ten frames the yaw is held at the exit's 90° even though the test zeroes it each
			// frame.
			if (i < 10) Assert.Equal(90f, car.transform.eulerAngles.y, 2);
		}
		Near(Vector3.zero, car.body.velocity);
	}

	[Fact]
	public void Motorcycle_trigger_tags()
	{
		var car = Level();
		var body = car.body;
		var enter = (string tag, string name = "0", float yaw = 0) => { car.SendMessage("OnTriggerEnter", Add<Collider>(default, yaw, tag, name)); return body.velocity; };
		body.velocity = Vector3.zero;
		// FlyTriggerLeft leaves the velocity as it was, whether wheelRRdown is set or not.
		Near(V(0, 0, 12), enter("FlyTriggerForward", "600"));
		Near(V(1200, 0, 12), enter("FlyTriggerRight"));
		Near(V(0, 0, 12), enter("FlyTriggerLeft"));
		Motorcycle_Controller.wheelRRdown = true;
		Near(V(0, 0, 12), enter("FlyTriggerLeft"));

		body.velocity = V(0, 0, 10);
		// Each of these triggers sets the velocity from the trigger's own facing and its numeric
		// name. MinVeloTrigger at 90° turns 10 along +z into 10 along +x, and RedirectTrigger at
		// 180° sends 20 along -z.
		Near(V(10, 0, 0), enter("MinVeloTrigger", "0", 90));
		Near(V(-20, 0, 0), enter("NegateVeloTrigger", "20"));
		Near(V(20, 0, 0), enter("NegateVeloTrigger", "5"));
		Near(V(0, 0, -20), enter("RedirectTrigger", "0", 180));
		Near(V(0, 0, 100), enter("CannonTrigger", "100"));
		Near(Vector3.zero, body.angularVelocity);
		Add<CarMain>();
		// With a CarMain present, the same cannon gives 74.88 instead of 100.
		Near(V(0, 0, 74.88f), enter("CannonTrigger", "100"));

		foreach (var (tag, inside) in new (string, Func<bool>)[] { ("MUD", () => car._in_mud), ("LoopTrigger", () => car._in_hoop), ("GravityTrigger", () => car._in_gravity) })
		{
			Action exit = () => car.SendMessage("OnTriggerExit", Add<Collider>(default, 0, tag));
			// Two enters and one exit still count as inside, and two more exits clear it. One
			// later enter sets it again, so the extra exit is not held against the next entry.
			enter(tag); enter(tag); exit();
			Assert.True(inside());
			exit(); exit();
			Assert.False(inside());
			enter(tag);
			Assert.True(inside());
		}
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void CrashLogger_cooldowns()
	{
		Start.Fresh(); Host.Run(6, 0.1f);
		Action<float> crash = m => CrashLogger.registerCrash(0, default, Vector3.forward, m);
		Action restore = () => CrashLogger.registerRestore(0, default, Vector3.forward, Vector3.up);
		restore();
		crash(30);
		// The crash 1.8s after the first and the restore 4.8s after the first fall inside their
		// gaps.
		Host.Run(1.8f, 0.1f); crash(30);
		Host.Run(3, 0.1f); restore();
		crash(19.9f);
		Assert.Equal(2, GoogleAnalytics.Instance.hits.Count);
		// crash(19.9) and crash(20) come at the same moment, so the step from two hits to three
		// shows that 20 is the lowest magnitude logged.
		crash(20);
		Assert.Equal(3, GoogleAnalytics.Instance.hits.Count);
	}

	[Fact]
	public void DebugLogger_repeat_clamp_and_tap_code()
	{
		Start.Fresh();
		var log = Add<DebugLogger>();
		var logs = (IList)F(log, "LogData");
		for (int i = 0; i < 8; i++) Debug.Log("same");
		// Repeats of the same message stop at RepeatedMessageCutOff, and distinct lines stop at
		// MaxLinesVisible with the newest kept.
		Assert.Equal(log.Settings.RepeatedMessageCutOff, logs.Count);
		for (int i = 0; i < 30; i++) Debug.Log("line " + i);
		Assert.Equal(log.Settings.MaxLinesVisible, logs.Count);
		Assert.Equal("line 29", Last(logs));
		Press("Close");
		// One extra digit inside the code keeps the console hidden; only the exact sequence opens
		// it.
		Tap(Code.Substring(0, 8) + "1" + Code.Substring(8));
		Assert.False(log.IsVisible);
		Tap(Code); Assert.True(log.IsVisible);
	}
}
