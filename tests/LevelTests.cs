/*
 * Drives a started game through the test Host: each test builds a level with Level, moves or
 * rotates the returned car directly, advances simulated time with Host.Frame or Host.Run, and then
 * checks HUD text, labels, saved prefs, the loaded scene and object state. Text compares the combo
 * line as the player sees it. All tests but the one on finishing a combo end by checking that
 * Host.Errors stayed empty.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
	// A stunt level with its HUD, as the menu and controls screens start it; returns the spawned car.
	static GameObject Level(bool stunts = true)
	{
		Start.Game();
		GameManager.Instance.stuntsEnabled = stunts;
		Screen_Manager.Instance.Screen_MainGame(true);
		// Time passes before and after the HUD element is added, so the level and the HUD have
		// both run their start-up frames before the car is read.
		Host.Run(0.5f);
		Screen_Manager.Instance.Element_MobileHUD();
		Host.Run(0.1f);
		return GameManager.lastCar;
	}

	// the combo text as shown: with no current stunt it ends in an empty colour tag, which shows nothing
	static string Text { get { return Combo_Handler.Instance.bonusText.text.Replace(TT.blue(""), ""); } }

	static Collider CarCollider(GameObject car)
	{
		// Child 0 of the car holds the collider that the tests pass to triggers as the car's hit.
		return car.transform.GetChild(0).GetComponent<Collider>();
	}

	static GameObject Make<T>(string name, Vector3 at) where T : Component, new()
	{
		// The component is added to an object that is already active, so it starts on the next
		// frame the Host runs.
		GameObject g = new GameObject(name);
		g.transform.position = at;
		g.AddComponent<T>();
		return g;
	}

	// a zombie's coin, placed as level content; its Start spawns the zombie
	static CollectyCoin Coin(string name, Vector3 at)
	{
		GameObject disc = new GameObject("disc");
		disc.transform.position = at;
		// The disc stays inactive until the collider, the coin and myName are in place, so the
		// coin's start-up already sees its name.
		disc.SetActive(false);
		disc.AddComponent<Collider>();
		CollectyCoin coin = disc.AddComponent<CollectyCoin>();
		coin.myName = name;
		disc.SetActive(true);
		return coin;
	}

	[Fact]
	public void Job08_Stunt_combo()
	{
		GameObject car = Level();
		// The first 12 steps pitch by 30° up to 360°, a full flip, and the next 12 roll by 30° up
		// to 360°. Each step also moves 100/24 forward, so the car travels 100 units in all, which
		// is what distanceDriven is checked against.
		for (int i = 1; i <= 24; i++)
		{
			car.transform.rotation = i <= 12 ? Quaternion.Euler(i * 30, 0, 0) : Quaternion.Euler(0, 0, (i - 12) * 30);
			car.transform.position += new Vector3(0, 0, 100 / 24f);
			Host.Frame(0.02f);
		}
		// Either flip direction and either roll direction is accepted.
		Assert.Matches("(Backflip|FrontFlip) x 1 . (Left|Right) Roll x 1", Text);
		Assert.InRange(Instructor.distanceDriven, 99.9f, 100.1f);

		GameObject ring = Make<Ring_Handler>("ring", Vector3.zero);
		// The ring shows its name as the current stunt and hides itself. The text is still there
		// after 2.2s and gone after 2.4s.
		ring.SendMessage("OnTriggerEnter", CarCollider(car));
		Host.Frame();
		Assert.Contains(TT.blue("ring"), Text);
		Assert.False(ring.activeSelf);
		Host.Run(2.2f);
		Assert.NotEqual("", Text);
		Host.Run(0.2f);
		Assert.Equal("", Text);

		GameObject hint = new GameObject("hint");
		// The handler and its label are added while the object is inactive, so hintLabel is set
		// before the handler starts.
		hint.SetActive(false);
		RingHint_Handler handler = hint.AddComponent<RingHint_Handler>();
		handler.hintLabel = hint.AddComponent<UILabel>();
		hint.SetActive(true);
		Host.Frame();
		Assert.False(handler.hintLabel.enabled);
		RingHint_Handler.Instance.showHint();
		// The hint is still shown at 4.9s and hidden by 5.1s. A second showHint turns it on again
		// at once.
		Host.Run(4.9f);
		Assert.True(handler.hintLabel.enabled);
		Host.Run(0.2f);
		Assert.False(handler.hintLabel.enabled);
		RingHint_Handler.Instance.showHint();
		Host.Frame();
		Assert.True(handler.hintLabel.enabled);
		Host.Run(5.1f);
		Assert.False(handler.hintLabel.enabled);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Job09_Score()
	{
		Level();
		Score_Handler score = Score_Handler.Instance;
		UILabel label = score.GetComponent<UILabel>();
		Assert.Equal("Score: 0", label.text);
		score.increaseScore(5);
		Assert.Equal("Score: 5", label.text);
		// Each increaseScore plays the label's tweener once.
		Assert.Equal(1, score.GetComponent<UITweener>().timesPlayed);

		PlayerPrefs.SetInt("highscore", 42);
		GameObject best = new GameObject("best");
		best.SetActive(false);
		best.AddComponent<UILabel>();
		// A Score_Handler marked as highscore shows the saved "highscore" pref with no prefix.
		best.AddComponent<Score_Handler>().highscore = true;
		best.SetActive(true);
		Host.Frame();
		Assert.Equal("42", best.GetComponent<UILabel>().text);

		// Without stunts the level has an Instructor but no Score_Handler.
		Level(false);
		Assert.NotNull(Object.FindObjectsOfType<Instructor>().SingleOrDefault());
		Assert.Empty(Object.FindObjectsOfType<Score_Handler>());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Job10_Health()
	{
		Level();
		// While healthEnabled is off, health 0 keeps the level loaded. Once it is on, 30 still
		// keeps it, and 0 loads scene_LevelEnd.
		Combo_Handler.Instance.healthReceiver(0);
		Host.Run(0.2f);
		Assert.Equal("scene_TheCrazy", Host.loadedLevelName);
		GameManager.Instance.healthEnabled = true;
		Combo_Handler.Instance.healthReceiver(30);
		Host.Run(0.2f);
		Assert.Equal("scene_TheCrazy", Host.loadedLevelName);
		Combo_Handler.Instance.healthReceiver(0);
		Host.Run(0.2f);
		Assert.Equal("scene_LevelEnd", Host.loadedLevelName);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Job11_Zombies()
	{
		GameObject car = Level();
		// The car stands 6 units along x from the coin, so the spawned zombie has something near
		// to turn toward and close in on.
		car.transform.position = new Vector3(16, 1, 10);
		CollectyCoin coin = Coin("z1", new Vector3(10, 0, 10));
		Host.Frame();
		GameObject zombie = coin.subObject;
		Assert.Equal("Zombie_Group_0_woo!", zombie.name);
		CZombie z = zombie.GetComponent<CZombie>();

		z.wheel_down.isGrounded = true;
		z.wheel_proj.isGrounded = true;
		float far = Vector3.Distance(zombie.transform.position, car.transform.position);
		Host.Run(1f);
		// With both wheels grounded, one second is enough for the zombie to turn between 5° and
		// 90° and to close more than one unit on the car.
		Assert.InRange(zombie.transform.localEulerAngles.y, 5f, 90f);
		Assert.True(Vector3.Distance(zombie.transform.position, car.transform.position) < far - 1);

		MeshFilter body = car.transform.GetChild(1).GetComponent<MeshFilter>();
		Vector3[] before = body.mesh.vertices;
		z.wheel_forwards.isGrounded = true;
		// The forward wheel hitting the car collider at local (1,1,2) dents the body mesh on child
		// 1: vertex 7 moves while vertex 0 stays.
		z.wheel_forwards.groundHit = new WheelHit { collider = CarCollider(car), point = car.transform.TransformPoint(new Vector3(1, 1, 2)) };
		Host.Run(1.5f);
		Vector3[] after = body.mesh.vertices;
		Assert.NotEqual(before[7], after[7]);
		Assert.Equal(before[0], after[0]);

		// A hit at relative speed 5 releases the coin pref, shows the kill count on the
		// Instructor, makes four red puffs and renames the zombie as knocking out.
		zombie.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = new Vector3(0, 0, 5) });
		Host.Frame();
		Assert.Equal(1, PlayerPrefs.GetInt("collected_coin_release_z1"));
		string shown = Object.FindObjectsOfType<Instructor>()[0].GetComponent<UILabel>().text;
		Assert.Contains("Zombies" + TT.white(" Killed!"), shown);
		Assert.Contains(TT.blue("1") + TT.white(" of ") + TT.blue("1"), shown);
		Assert.Equal(4, Object.FindObjectsOfType<Puff>().Count(p => p.name == "puff_source_red"));
		Assert.EndsWith("_knockingout", zombie.name);
		Instructor.stopFlashing();
		Host.Frame();
		Assert.Equal("", Object.FindObjectsOfType<Instructor>()[0].GetComponent<UILabel>().text);

		// Four seconds with the car far away deactivate the zombie. When the car returns, the coin
		// makes a new zombie that is already knocked out.
		car.transform.position = new Vector3(10, 1, 300);
		Host.Run(4.1f);
		Assert.False(zombie.activeSelf);
		car.transform.position = new Vector3(16, 1, 10);
		Host.Run(0.1f);
		Assert.NotEqual(zombie, coin.subObject);
		Assert.True(coin.subObject.GetComponent<CZombie>().isKnockedOut);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Job12_Grid_culling()
	{
		GameObject car = Level();
		Transform cam = CamEffects.currentCamera.transform;
		Renderer[] r = new Renderer[3];
		// The first two points fall in the same grid cell as (1050, 1050); the third lies in
		// another cell.
		Vector3[] at = { new Vector3(1010, 0, 1010), new Vector3(1090, 0, 1050), new Vector3(-1500, 0, -1500) };
		for (int i = 0; i < 3; i++)
		{
			GameObject g = Make<CNetworkCoin>("coin" + i, at[i]);
			r[i] = g.AddComponent<Renderer>();
		}
		Host.Frame();
		int cell = GridCulling.getGridForPosition(1050, 1050), other = GridCulling.getGridForPosition(-1500, -1500);
		CObject[] o = r.Select(x => x.GetComponent<CObject>()).ToArray();
		Assert.Equal(new[] { o[0], o[1] }, CObjectManager.gridObjects[cell]);
		Assert.Equal(new[] { o[2] }, CObjectManager.gridObjects[other]);
		Assert.All(r, x => Assert.False(x.enabled));

		car.transform.position = new Vector3(1050, 1, 1050);
		cam.position = new Vector3(1050, 5, 1040);
		Host.Frame();
		Assert.True(r[0].enabled && r[1].enabled);
		Assert.False(r[2].enabled);

		// moveObject takes o[1] out of its cell list, so it is no longer hidden with that cell.
		// r[0] stays on for 3.3s after the car leaves and is off by 3.5s.
		CObjectManager.moveObject(o[1]);
		car.transform.position = new Vector3(0, 1, 0);
		cam.position = new Vector3(0, 5, -10);
		Host.Run(3.3f);
		Assert.True(r[0].enabled);
		Host.Run(0.2f);
		Assert.False(r[0].enabled);
		Assert.True(r[1].enabled);
		Assert.DoesNotContain(o[1], CObjectManager.gridObjects[cell]);

		// four zombies of one cell in view: each frame ticks all shown zombies, and the cell one in four more
		CZombie[] zombies = new CZombie[4];
		for (int i = 0; i < 4; i++)
		{
			CollectyCoin coin = Coin("grid" + i, new Vector3(2 + i, 0, 3));
			Host.Frame();
			zombies[i] = coin.subObject.GetComponent<CZombie>();
		}
		Host.Run(0.1f, 0.02f);
		// spinVal is private, so it is read by reflection.
		var spin = typeof(CObject).GetField("spinVal", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		foreach (CZombie z in zombies) z.m_spins = true;
		// Four frames of 0.02 give 0.08s, yet each zombie reaches 0.1: the extra 0.02 is its one
		// cell tick within those four frames.
		Host.Run(0.08f, 0.02f);
		Assert.All(zombies, z => Assert.Equal(0.1f, (float)spin.GetValue(z), 4));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Combo_Handler_finishing_a_combo()
	{
		Level();
		Combo_Handler c = Combo_Handler.Instance;
		c.addBackFlip();
		c.addBackFlip();
		c.addFrontFlip();
		c.addLeftRoll();
		Host.Frame();
		// The tricks are merged by kind with counts, in a fixed order, each joined by its own
		// letter.
		Assert.Equal("Backflip x 2 b FrontFlip x 1 c Left Roll x 1", Text);
		Assert.Equal("", c.bonusNumber.text);
		c.stuntRegister("Wheelie", 2.5f);
		Host.Frame();
		Assert.Equal("Backflip x 2 b FrontFlip x 1 c Left Roll x 1 h " + TT.blue("Wheelie"), Text);
		// The bonus number stays empty until a stunt is registered. The totals go 400.00 → 702.50,
		// that is 400 plus the finished Wheelie's 2.50 plus 300 for the added roll, boost and
		// smash.
		Assert.Equal("400.00 + 2.50", c.bonusNumber.text);
		// stuntFinish moves Wheelie into the trick list, and Jump becomes the current stunt.
		c.stuntFinish();
		c.stuntRegister("Jump", 1.5f);
		c.addRightRoll();
		c.addBoost();
		c.addHit();
		Host.Frame();
		Assert.Equal("Backflip x 2 b FrontFlip x 1 c Left Roll x 1 d Right Roll x 1 e Boost x 1 f Smash x 1 g Wheelie h " + TT.blue("Jump"), Text);
		Assert.Equal("702.50 + 1.50", c.bonusNumber.text);

		c.comboFinish();
		Host.Frame();
		Assert.Equal("", Text);
		Assert.False(c.isComboRunning);
		// After comboFinish a new combo starts from an empty list.
		c.addRightRoll();
		c.stuntRegister("Jump", 1f);
		Host.Frame();
		Assert.Equal("Right Roll x 1 h " + TT.blue("Jump"), Text);
	}

	[Fact]
	public void c_tracker_feeds_the_combo()
	{
		GameObject car = Level();
		GameObject fence = Make<FenceCollider>("fence", new Vector3(3, 0, 3));
		Host.Frame();
		// A fence hit at relative speed 5 adds nothing. At 6 it adds a Smash and gives the fence a
		// Rigidbody.
		fence.SendMessage("OnCollisionEnter", new Collision { gameObject = car, relativeVelocity = new Vector3(0, 0, 5) });
		Host.Frame(0.02f);
		Assert.Equal("", Text);
		fence.SendMessage("OnCollisionEnter", new Collision { gameObject = car, relativeVelocity = new Vector3(0, 0, 6) });
		Host.Frame(0.02f);
		Assert.Equal("Smash x 1", Text);
		Assert.NotNull(fence.GetComponent<Rigidbody>());

		Motorcycle_Controller mc = car.GetComponent<Motorcycle_Controller>();
		mc.boostTime = 2;
		// Boost time held during 0.2s of frames adds a Boost ahead of the Smash.
		Host.Run(0.2f, 0.02f);
		Assert.Equal("Boost x 1 f Smash x 1", Text);

		// At 45° pitch, the forward grip of the wheel colliders on children 2 to 5 falls into
		// 0.2–0.4.
		car.transform.rotation = Quaternion.Euler(45, 0, 0);
		Host.Frame(0.02f);
		for (int i = 2; i < 6; i++)
			Assert.InRange(car.transform.GetChild(i).GetComponent<WheelCollider>().forwardFriction.stiffness, 0.2f, 0.4f);
		Assert.Empty(Host.Errors);
	}
}
