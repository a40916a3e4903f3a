/*
 * Wipes purchases and PlayerPrefs, opens the console and hides cameras, removes prefabs, then
 * quits after a countdown.
 */
using UnityEngine;

public class DebugClear : MonoBehaviour
{
	/// <summary>
	/// The value -1 means idle. OnClick sets 4, and FixedUpdate quits once it falls to -1, about
	/// five seconds later.
	/// </summary>
	float ticking = -1;
	public void OnClick()
	{
		if(ticking > -1) return;
		
		DebugLogger.forceOpen();
		DebugLogger.forceHideCameras();
		// Consumes bought_car_1 through bought_car_N, where N is the item count.
		for (int i =1; i <= IAB_Manager.Instance.ItemDetailsList.Count; i++)
		{
			GoogleIAB.Instance().Consume("bought_car_" + i);
			 
		}
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
		
		Debug.Log("The game will close momentarily.");
		Debug.Log("The game will close momentarily.");
		Debug.Log("The game will close momentarily.");
		Debug.Log("The game will close momentarily.");
		
		GameManager.Instance.removeAllPrefabs();
		
		ticking = 4;
	}
	
	public void FixedUpdate()
	{
		if(ticking > -1)
		{
			ticking -= Time.fixedDeltaTime;
			if(ticking <= -1)
			{
				Application.Quit();
			}
		}
	}
}
