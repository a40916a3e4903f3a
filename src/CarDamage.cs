/*
 * Wraps an outside hit as a one-contact Collision on the first Collider in its hierarchy and feeds
 * it to the inherited OnCollisionEnter.
 */
using UnityEngine;

public class CarDamage : FenceDamage {

	public void externalDamage(Vector3 point, Vector3 force){
		ContactPoint contact = new ContactPoint();
		contact.point = point;
		contact.thisCollider = GetComponentInChildren<Collider>();
		
		Collision collision = new Collision();
		collision.relativeVelocity = force;
		collision.contacts = new ContactPoint[] { contact };
		
		OnCollisionEnter(collision);
	}
}
