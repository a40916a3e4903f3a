/*
 * Keeps this object level with the player car on one axis while the player is within 50 units on
 * another. matchX checks the x distance and copies the player's z plus offset, matchZ does the
 * reverse, and matchY copies y. FixedUpdate makes the decision and caches the transforms, and
 * Update moves the object.
 */
using UnityEngine;

public class SidePortal : MonoBehaviour {
	public bool matchX;
	public bool matchY;
	public bool matchZ;
	Vector3 pv = Vector3.zero;
	
	public Vector3 offsetVector = Vector3.up;


	bool doUpdate = false;

	Transform pt, mt;
	void FixedUpdate() {
		if(GameManager.self!=null && Motorcycle_Controller.playerCar!=null) {
			if(mt==null) {
				mt = transform;
			}
			pt = Motorcycle_Controller.playerCar.transform;
			
			pv = pt.position;
			float distX = Mathf.Abs(pv.x - mt.position.x);
			float distZ = Mathf.Abs(pv.z - mt.position.z);
			doUpdate = false;
			if(matchX) {
				if(distX< 50) {
					doUpdate = true;
				}
			}
			if(matchZ) {
				if(distZ< 50) {
					doUpdate = true;				
				}
			}

			
		}
	}

	void Update() {
		if(!doUpdate) {
			return ;
		}
		Vector3 v = mt.position;
		if(matchX) {
			v.z = pt.position.z + offsetVector.z;
		}
		if(matchY) {
			v.y = pt.position.y + offsetVector.y;
		}
		if(matchZ) {
			v.x = pt.position.x + offsetVector.x;
		}
		this.transform.position = v;
	}
}
