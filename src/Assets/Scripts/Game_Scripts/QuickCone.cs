/*
 * On any trigger contact outside the ground_terrain and bases layers, replaces this cone with a
 * flying one launched mostly along -x and +y, then destroys itself.
 */
using UnityEngine;

public class QuickCone : MonoBehaviour {

	void OnTriggerEnter(Collider otherCollider)
	{
		if (otherCollider != null
		   && otherCollider.gameObject.layer != LayerMask.NameToLayer("ground_terrain")
		   && otherCollider.gameObject.layer != LayerMask.NameToLayer("bases"))
		{
			
			// Each axis gets its base value plus a jitter of up to ±0.0124.
			Vector3 direction = new Vector3( -.1248f + (.5f-Random.value)*0.0248f, .1f + (.5f-Random.value)*0.0248f, -.084f + (.5f-Random.value)*0.0248f);
			Vector3 rotation = new Vector3( rv(), rv(), rv())*0.5f;
			Puff.makeCone(transform.position, direction, rotation);
			Destroy(this.gameObject);
		}
		
	}

	float rv() {
		return(0.5f-Random.value);
	}
}
