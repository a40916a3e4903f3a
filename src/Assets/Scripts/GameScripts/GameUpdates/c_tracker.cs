/*
 * Watches the player car each physics step and turns its movement into combo events. It adds the
 * flat x–z distance moved to Instructor.distanceDriven, sums per-step pitch and roll into full
 * flips and rolls, notices a boost starting, and passes a pending fence hit on. Events go to the
 * Combo_Handler given through storeBonusHandler; without one, only the distance is counted.
 */
using UnityEngine;

public class c_tracker : MonoBehaviour
{
	public static c_tracker Instance;
	
	Combo_Handler bonusHandler;
	
	bool hasLast;
	Vector3 lastPosition;
	Quaternion lastRotation;
	float lastBoost;
	float pitchSum;
	float rollSum;
	
	void Awake()
	{
		Instance = this;
	}
	
	public void storeBonusHandler(GameObject inObj)
	{
		bonusHandler = inObj.GetComponent<Combo_Handler>();
	}
	
	static float signedAngle(float angle)
	{
		// Maps an Euler angle from 0..360 to −180..180, so 350 becomes −10.
		return angle > 180f ? angle - 360f : angle;
	}
	
	void FixedUpdate()
	{
		if(GameManager.Instance == null || !GameManager.Instance.playerInGame || Motorcycle_Controller.playerCar == null)
		{
			// Clearing hasLast keeps the first step after a pause from counting the jump as
			// distance or rotation.
			hasLast = false;
			return;
		}
		
		Transform car = Motorcycle_Controller.playerCar.transform;
		Vector3 position = car.position;
		Quaternion rotation = car.rotation;
		float boost = Motorcycle_Controller.playerCar.boostTime;
		
		if(hasLast)
		{
			Instructor.distanceDriven += new Vector3(position.x - lastPosition.x, 0f, position.z - lastPosition.z).magnitude;
			
			Vector3 turn = (Quaternion.Inverse(lastRotation) * rotation).eulerAngles;
			pitchSum += signedAngle(turn.x);
			rollSum += signedAngle(turn.z);
			
			// A total of ±360 degrees counts as one flip and starts the sum over; positive pitch
			// counts as a front flip.
			if(Mathf.Abs(pitchSum) >= 360f)
			{
				if(bonusHandler)
				{
					if(pitchSum > 0) bonusHandler.addFrontFlip();
					else bonusHandler.addBackFlip();
				}
				pitchSum = 0;
			}
			if(Mathf.Abs(rollSum) >= 360f)
			{
				if(bonusHandler)
				{
					if(rollSum > 0) bonusHandler.addLeftRoll();
					else bonusHandler.addRightRoll();
				}
				rollSum = 0;
			}
			
			// Counts only the step where boostTime goes from zero or less to above zero.
			if(lastBoost <= 0 && boost > 0 && bonusHandler) bonusHandler.addBoost();
		}
		
		if(FenceCollider.pendingHit)
		{
			FenceCollider.pendingHit = false;
			if(bonusHandler) bonusHandler.addHit();
		}
		
		hasLast = true;
		lastPosition = position;
		lastRotation = rotation;
		lastBoost = boost;
	}
}
