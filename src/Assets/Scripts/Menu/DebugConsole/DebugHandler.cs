using UnityEngine;

public class DebugHandler : MonoBehaviour
{
	public void buttonPressed(string inString)
	{
		if(inString == "clear_settings") //sendMessage is case sensative
		{
			ClearSettings.forceClear = true;
		}
		if(inString == "unlock_all") //sendMessage is case sensative
		{
			CollectyCoin.setHighestNosCache(0, 150);
			CollectyCoin.cacheDirty = true;
			DebugLogger.forceOpen();
			Debug.Log("Got 150 NOS");
		}
		if(inString == "add_distance") //sendMessage is case sensative
		{
			Instructor.distanceDriven += 5000;
			DebugLogger.forceOpen();
			Debug.Log("Added 5km. Distance is now " + Instructor.distanceDriven);
		}
		if(inString == "sub_distance") //sendMessage is case sensative
		{
			Instructor.distanceDriven -= 5000;
			DebugLogger.forceOpen();
			Debug.Log("Removed 5km. Distance is now " + Instructor.distanceDriven);
		}
	}
}
