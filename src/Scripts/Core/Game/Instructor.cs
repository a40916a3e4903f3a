/*
 * Shows short flash messages on its HUD label and decides which cars are unlocked. flash keeps the
 * three latest lines, which are shown together until 3 seconds pass after the last flash. A car is
 * unlocked when it is car 0, when its product is owned, when collected coins reach 10 per car ID,
 * or when distanceDriven, which c_tracker adds to and PlayerPrefs stores, reaches 5000 per car ID.
 * forceCheck flashes a notice when the unlocked count has grown since it was last taken.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class Instructor : MonoBehaviour
{
	static List<string> lines = new List<string>();
	static bool showing;
	static float lastFlashTime;
	static int unlockedCount;
	
	UILabel label;
	
	public static float distanceDriven
	{
		get { return PlayerPrefs.GetFloat("distance_driven"); }
		set { PlayerPrefs.SetFloat("distance_driven", value); }
	}
	
	public static bool carUnlocked(int carID)
	{
		if(carID == 0) return true;
		if(IAB_Manager.CheckPurchase(IAB_Manager.Instance.ItemDetailsList[carID].ProductID)) return true;
		// Car 2, for example, unlocks at 20 coins or 10000 units driven.
		return CollectyCoin.getNumCollectedCoins(0) >= carID * 10 || distanceDriven >= carID * 5000;
	}
	
	public static string getErrorForCar(int carID)
	{
		if(carUnlocked(carID)) return string.Empty;
		// Car 2 with 15 coins and 7000 driven reads "Kill 5 more zombies or drive 3.0 km more to
		// unlock!".
		int zombies = carID * 10 - CollectyCoin.getNumCollectedCoins(0);
		float km = (carID * 5000 - distanceDriven) / 1000f;
		return "Kill " + zombies + " more zombies or drive " + km.ToString("0.0", CultureInfo.InvariantCulture) + " km more to unlock!";
	}
	
	public static void tryCar(int carID, bool continueAnyway)
	{
		if(!continueAnyway && !carUnlocked(carID)) return;
		GameManager.cachedVehicleID = carID;
		Screen_Manager.Instance.Screen_MainGame(Screen_Manager.currentlyStunt);
	}
	
	public static void flash(string text, bool a = false, bool b = false)
	{
		lines.Add(text);
		if(lines.Count > 3) lines.RemoveAt(0);
		showing = true;
		lastFlashTime = Time.time;
	}
	
	public static void stopFlashing()
	{
		showing = false;
	}
	
	static int countUnlocked()
	{
		int count = 0;
		for(int i = 0; i < GameManager.Instance.availableVehicles.Count; i++)
			if(carUnlocked(i)) count++;
		return count;
	}
	
	public static void forceCheck()
	{
		int count = countUnlocked();
		if(count > unlockedCount) flash("New car unlocked!");
		unlockedCount = count;
	}
	
	void Start()
	{
		label = GetComponent<UILabel>();
		unlockedCount = countUnlocked();
	}
	
	void Update()
	{
		if(showing && Time.time - lastFlashTime >= 3f) showing = false;
		label.text = showing ? string.Join("\n", lines) : string.Empty;
	}
}
