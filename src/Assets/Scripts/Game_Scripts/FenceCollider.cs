/*
 * Frees a fence piece into a loose physics body when it is struck hard enough, adding a Rigidbody
 * if none exists and raising the shared pendingHit flag; a later true state change then destroys
 * the knocked piece.
 */
using UnityEngine;
public class FenceCollider : CObject {
	bool bumbled;
    public float sqrVel = 30f;
	public Rigidbody findRigidParent(Transform t) {
		if(t.rigidbody != null) { 
			return(t.rigidbody);
		}
		else if(t.parent != null) {
			return(findRigidParent(t.parent));
		}
		return(null);
	}


    public static bool pendingHit = false;

    public override void Start()
    {
        pendingHit = false;
        base.Start();
    }

	public override void stateChanged(bool currVal) {
		base.stateChanged(currVal);
		if(currVal && bumbled) {
			Destroy(this.gameObject);
		}
	}
	
	public void OnCollisionEnter(Collision c) {
		if(bumbled) {
			return;
		}
        if(c!=null && c.gameObject==null)
        {
            return;
        }
        // The threshold is compared with squared speed, so the default 30 needs a relative speed
        // above about 5.5.
        if (c ==null || (c != null && c.relativeVelocity.sqrMagnitude > sqrVel ))
        {
            pendingHit = true;
			bumbled = true;
			if(rigidbody==null) {
				gameObject.AddComponent<Rigidbody>();
			}
			rigidbody.constraints = RigidbodyConstraints.None;
			rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		}
	}
}
