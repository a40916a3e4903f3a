/*
 * Pooled cone launched by doBlip that drifts, falls, spins and shrinks each frame, then goes back
 * to the pool after m_TimeoutTime seconds.
 */
using UnityEngine;

public class FlyingCone : Poolable {

	private Vector3 _velocity = Vector3.zero;
	private Vector3 _rotation = Vector3.zero;
	
	public float m_TimeoutTime = 5.0f;
	private float _endTime;

	// Use this for initialization
	public override void resetPoolable () {
		base.resetPoolable();
	}
	
	public void doBlip(Vector3 inPos, Vector3 inVelocity, Vector3 inRotation){
		resetPoolable();
		_velocity = inVelocity;
		_rotation = inRotation;
		_endTime = Time.time + m_TimeoutTime;
		transform.localScale = Vector3.one;
		transform.position = inPos;
	}
	
	void Update () {
		
		// _velocity is a per-frame displacement, and the downward pull adds 0.1 × deltaTime to it
		// each frame.
		_velocity += (Vector3.up * -Time.deltaTime * 0.1f);
		transform.position += _velocity;
		transform.localEulerAngles += _rotation;
		transform.localScale *= (1-Mathf.Clamp01(Time.deltaTime * 0.5f));
		
		if(Time.time > _endTime){
			PoolManager.unMake(gameObject);
		}
	}
}
