/*
 * Drives the garage screen (CarSelect_Prefab) by invoking its buttons' ClickSendString.OnClick
 * directly and checking which car is previewed, which panels and labels show, and which level and
 * car a play or purchase leads to. OpenGarage stores the screen instance in select, and the other
 * helpers search beneath it. GoogleIAB.Instance(), IAB_Manager, CollectyCoin and Instructor are
 * set up to cover owned, purchased, unlocked and failing store cases.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class GarageTests
{
	/// <summary>
	/// Set by OpenGarage; Get, Press, Previewing and Txt all search beneath it, so OpenGarage must
	/// run first.
	/// </summary>
	static GameObject select;

	/// <summary>
	/// Depth-first search starting with t itself, returning the first match in child order, or null
	/// if none matches.
	/// </summary>
	static Transform Find(Transform t, string name)
	{
		if (t.name == name) return t;
		foreach (Transform c in t) { Transform f = Find(c, name); if (f) return f; }
		return null;
	}

	/// <summary>
	/// Throws if no object of that name exists under the garage screen.
	/// </summary>
	static GameObject Get(string name) { return Find(select.transform, name).gameObject; }

	/// <summary>
	/// Calls OnClick even when the button is inactive, then lets 0.1 s of host time pass.
	/// </summary>
	static void Press(string name) { Get(name).GetComponent<ClickSendString>().OnClick(); Host.Run(0.1f); }

	static void OpenGarage()
	{
		Screen_Manager.Instance.Screen_Garage();
		Host.Run(0.5f);
		select = Find(GameManager.Instance.UIContain.transform, "CarSelect_Prefab(Clone)").gameObject;
	}

	/// <summary>
	/// True only when the spawn point's parent has exactly two children and a Car_N(Clone) sits
	/// somewhere under it.
	/// </summary>
	static bool Previewing(int car)
	{
		Transform table = select.GetComponent<CarDisplay>().spawnPoint.parent;
		return table.childCount == 2 && Find(table, "Car_" + car + "(Clone)");
	}

	static string Txt(string name) { return Get(name).GetComponent<UILabel>().text; }

	static void AssertLevelWith(int car, string scene)
	{
		// Gives the load 2 s, then expects the scene, cached id, spawned car and a time scale back
		// at 1.
		Host.Run(2f);
		Assert.Equal(scene, Host.loadedLevelName);
		Assert.Equal(car, GameManager.cachedVehicleID);
		Assert.Equal("Car_" + car + "(Clone)", GameManager.lastCar.name);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void Job05_Garage()
	{
		Start.Game();
		GoogleIAB.Instance().SetOwned("bought_car_2");
		GameManager.cachedVehicleID = 2;
		OpenGarage();
		CarDisplay display = select.GetComponent<CarDisplay>();
		Assert.True(Previewing(2));
		Host.Run(2f);
		Motorcycle_Controller car = Player.vehicles[2].GetComponent<Motorcycle_Controller>();
		// After 2 s the sliders must be within 0.01 of the car's targets: just below for speed and
		// accel, just above for climb.
		Assert.InRange(display.sliderSpeed.value, car._garageSliderSpeed - 0.01f, car._garageSliderSpeed);
		Assert.InRange(display.sliderAccel.value, car._garageSliderAccel - 0.01f, car._garageSliderAccel);
		Assert.InRange(display.sliderClimb.value, car._garageSliderTraction, car._garageSliderTraction + 0.01f);
		Assert.Same(display.dragButtons[2].transform, display.centerComponent.centeredOn);
		Assert.True(Get("txt_bought").activeSelf);
		Assert.Equal(TT.green("Unlocked!"), Txt("infoLabel"));
		Assert.True(Get("btn_play").activeSelf);

		// From car 2, next wraps to car 0 and prev goes back to car 2 and then to car 1.
		Press("next");
		Assert.True(Previewing(0));
		Assert.False(Get("btn_buy").activeSelf);
		Assert.True(Get("btn_play").activeSelf);
		Press("prev");
		Assert.True(Previewing(2));
		Press("prev");
		Assert.True(Previewing(1));
		Assert.False(Get("btn_play").activeSelf);
		Assert.True(Get("btn_buy").activeSelf);
		// Car 1 is locked here; the zombie count and distance match the Job07 thresholds.
		Assert.Equal("Kill 10 more zombies or drive 5.0 km more to unlock!\n(Or buy now!)", Txt("infoLabel"));

		// The hidden btn_play is still invoked: scene_Main must load with the garage alive and the
		// cached id still 2.
		Press("btn_play");
		Host.Run(1f);
		Assert.Equal("scene_Main", Host.loadedLevelName);
		Assert.True(select);
		Assert.Equal(2, GameManager.cachedVehicleID);

		Press("back_normal");
		AssertLevelWith(2, "scene_TheCrazy");

		Screen_Manager.Instance.Screen_MainMenu();
		Host.Run(1f);
		// Reopening previews the cached car 2; next then moves to 0, and playing starts the level
		// with car 0.
		OpenGarage();
		Assert.True(Previewing(2));
		Press("next");
		Press("btn_play");
		AssertLevelWith(0, "scene_TheCrazy");
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Job06_Buying_a_car()
	{
		Start.Game();
		OpenGarage();
		Assert.Equal(TT.green("Connected to Google Play!"), Txt("txt_connecting"));
		// From the default preview, prev lands on car 2, whose buy button carries bought_car_2.
		Press("prev");
		Assert.Equal("bought_car_2", Get("btn_buy").GetComponent<ClickSendString>().myString);
		// No purchase was set to complete, so buying fails with the device message.
		Press("btn_buy");
		Assert.True(Get("sub_error").activeSelf);
		Assert.False(Get("sub_cars").activeSelf);
		Assert.Equal("Purchase failed: this device has no payment method set up for bought_car_2", Txt("txt_error"));
		Press("back_error");
		Assert.True(Get("sub_cars").activeSelf);
		Assert.False(Get("sub_error").activeSelf);

		GoogleIAB.Instance().SetOwned("bought_car_2");
		Press("btn_buy");
		Assert.True(Get("sub_error").activeSelf);
		Assert.Equal("You already have this!", Txt("txt_error"));
		Press("back_error");
		Assert.True(Get("sub_cars").activeSelf);
		// After the already-owned error, the buy button stays hidden for the owned car.
		Assert.False(Get("btn_buy").activeSelf);

		Press("prev");
		// Lets the next purchase succeed, so buying car 1 shows the bought panel and
		// back_carbought starts its level.
		GoogleIAB.Instance().CompleteNextPurchase();
		Press("btn_buy");
		Assert.True(Get("sub_bought").activeSelf);
		Assert.False(Get("sub_cars").activeSelf);
		Press("back_carbought");
		AssertLevelWith(1, "scene_TheCrazy");
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Biller_error_shows_red_and_retries_after_8_scaled_s()
	{
		Start.Game();
		IAB_Manager._billerNoError = false;
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		// Console output is captured, and finally restores it even if an assertion fails.
		try
		{
			OpenGarage();
			Assert.Equal(TT.red("Can't connect to Google Play!"), Txt("txt_connecting"));
			Host.Run(3.5f);
			Assert.DoesNotContain("Retrying init.", log.ToString());
			Host.Run(0.6f);
		}
		finally { Console.SetOut(console); }
		Assert.Contains("Biller error - Retrying init.", log.ToString());
		// Splitting on the message yields one more piece than there are occurrences, so 3 pieces
		// mean it was printed twice.
		Assert.Equal(2, log.ToString().Split("Biller error - waiting 8 seconds").Length - 1);
	}

	[Fact]
	public void Job07_Car_unlocks()
	{
		// Each row locks then unlocks car 1 in a different way: nine kills then a tenth, 4999 then
		// 5000 distance (5.0 km), or owning bought_car_1.
		Action[][] ways = {
			new Action[] { () => { for (int i = 0; i < 9; i++) CollectyCoin.addCoin(0); }, () => CollectyCoin.addCoin(0) },
			new Action[] { () => Instructor.distanceDriven = 4999, () => Instructor.distanceDriven = 5000 },
			new Action[] { () => { }, () => GoogleIAB.Instance().SetOwned("bought_car_1") } };
		foreach (Action[] way in ways)
		{
			Start.Game();
			OpenGarage();
			GameObject sign = Find(Get("car_1").transform, "lock").gameObject;
			Assert.True(Instructor.carUnlocked(0));
			Assert.False(Find(Get("car_0").transform, "lock").gameObject.activeSelf);
			way[0]();
			Host.Run(1.1f);
			Assert.False(Instructor.carUnlocked(1));
			Assert.NotEmpty(Instructor.getErrorForCar(1));
			Assert.True(sign.activeSelf);
			way[1]();
			// Unlocking must take effect at once, while the lock sign only hides after 1.1 s more.
			Assert.True(Instructor.carUnlocked(1));
			Assert.Empty(Instructor.getErrorForCar(1));
			Host.Run(1.1f);
			Assert.False(sign.activeSelf);
		}
		// select still refers to the last loop's garage; tryCar must load scene_Main while keeping
		// cached id 0.
		Instructor.tryCar(2, false);
		Host.Run(1f);
		Assert.Equal("scene_Main", Host.loadedLevelName);
		Assert.Equal(0, GameManager.cachedVehicleID);
		// With currentlyStunt false, playing car 1 must lead to scene_TheCity.
		Screen_Manager.currentlyStunt = false;
		Press("next");
		Press("btn_play");
		AssertLevelWith(1, "scene_TheCity");
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Moo_Purchase_buttonPressed_paths()
	{
		Start.Game();
		OpenGarage();
		Press("next");
		foreach (string back in new[] { "back_purchasing_or_restoring", "gotoMain", "back_loading" })
		{
			Press("restore_purchases");
			Assert.True(Get("sub_buying").activeSelf);
			Assert.False(Get("sub_cars").activeSelf);
			Assert.False(Get("carButtons").activeSelf);
			// Each back message sent by SendMessage must restore the car panels and keep car 1
			// previewed.
			select.SendMessage("buttonPressed", back);
			Assert.True(Get("sub_cars").activeSelf);
			Assert.True(Get("carButtons").activeSelf);
			Assert.False(Get("sub_buying").activeSelf);
			Assert.True(Previewing(1));
		}
	}

	[Fact]
	public void Zombie_count_follows_debug_unlock_all_after_a_kill()
	{
		Start.Game();
		CollectyCoin.addCoin(0);
		Assert.False(Instructor.carUnlocked(1));
		Screen_Manager.Instance.openDebug();
		Host.Run(1f);
		// Clicks unlock_all directly, with no host time, after one kill; car 2 must then be
		// unlocked.
		Find(GameManager.Instance.UIContain.transform, "unlock_all").GetComponent<ClickSendString>().OnClick();
		Assert.True(Instructor.carUnlocked(2));
	}
}
