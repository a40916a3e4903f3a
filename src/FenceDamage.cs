/*
 * Dents meshes, mesh colliders and transforms around each contact of a collision, then can spring
 * them back. lateStart snapshots every vertex array and node pose, and OnCollisionEnter pushes
 * what lies within deformRadius of each non-wheel contact along the scaled impact velocity, capped
 * at maxDeform from that snapshot. While awake and allowed to bounce, Update eases meshes and
 * nodes back toward the snapshot each frame. Once all have settled it sleeps, snaps the nodes
 * exactly and rebuilds the colliders.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FenceDamage : MonoBehaviour {

	public bool autoBounce;
	public bool allDamageInwards;

	public List<MeshFilter> DeformMeshes;
	public List<Transform> DeformNodes;
	public List<MeshCollider> DeformColliders;
	/// <summary>
	/// Vertex snapshots kept in the same order as DeformMeshes and DeformColliders and indexed per
	/// vertex, so each mesh must keep the vertex count it had at lateStart.
	/// </summary>
	VertexData[] m_meshData;
	VertexData[] m_colliderData;
	
	Vector3[] m_permaNodes;
	Vector3[] m_permaNodeAngles;
	/// <summary>
	/// Reset on each collision so that a node near several contacts is moved only once.
	/// </summary>
	bool[] m_nodeModified;
	
	public float minForce = 1f;
	public float multiplier = 0.1f;
	public float deformRadius = 1f;
	public float deformNoise = 0.1f;
	public float deformNodeRadius = 0.5f;
	public float maxDeform = 0.5f;
	public float maxNodeRotationStep = 10;
	public float maxNodeRotation = 14;

	public float bounceBackSpeed = 2f;
	public float bounceBackSleepCap = 0.002f;

	public bool doRecalculateNormals = true;
	public bool doRecalculateBounds = true;
	
	/// <summary>
	/// True when nothing needs bouncing; a hit or DoBounce wakes it, and Update sets it again once
	/// every mesh and node has settled.
	/// </summary>
	bool m_sleep = true;
	bool m_doBounce;
	
	/// <summary>
	/// DoTempBounce saves the real flags here so that a one-step snap-back can run and then hand
	/// back the previous state.
	/// </summary>
	bool tempBounce;
	bool old_m_doBounce;
	bool old_m_sleep;

	class VertexData {
		public Vector3[] permaVerts;
	};

	void Start () {
		lateStart();
	}
	
	/// <summary>
	/// Running this again re-snapshots the current shapes, so any damage present at that moment
	/// becomes the new undamaged state.
	/// </summary>
	public void lateStart(bool doubleDecker = false){
		m_meshData = new VertexData[DeformMeshes.Count];
		for(int h=0; h<DeformMeshes.Count; h++){
			m_meshData[h] = new VertexData ();
			m_meshData[h].permaVerts = DeformMeshes[h].mesh.vertices;
		}
		
		m_colliderData = new VertexData[DeformColliders.Count];
		for(int c=0; c<DeformColliders.Count; c++){
			m_colliderData[c] = new VertexData ();
			m_colliderData[c].permaVerts = DeformColliders[c].sharedMesh.vertices;
		}
		
		m_permaNodes = new Vector3[DeformNodes.Count];
		m_permaNodeAngles = new Vector3[DeformNodes.Count];
		m_nodeModified = new bool[DeformNodes.Count];
		
		for(int n=0; n<DeformNodes.Count; n++){
			m_permaNodes[n] = DeformNodes[n].localPosition;
			m_permaNodeAngles[n] = AnglesToVector(DeformNodes[n].localEulerAngles);
		}
	}

	/// <summary>
	/// Edits a copy of the vertex array and assigns it back once, after all contacts. Each contact
	/// is taken into localTransform's space to match the vertex coordinates, and the push falls off
	/// linearly: with deformRadius 1, a vertex 0.25 away gets 0.75 of contactForce, plus noise of
	/// length deformNoise.
	/// </summary>
	void DeformMesh(Mesh mesh, Vector3[] originalMesh, Transform localTransform, ContactPoint[] contactPoints, Vector3 contactForce){
		Vector3[] vertices = mesh.vertices;
		
		foreach(ContactPoint contact in contactPoints) {
			
			if(contact.thisCollider.GetType() == typeof(WheelCollider)) continue; // don't care about wheel colliders!
			
			Vector3 relativePoint = localTransform.InverseTransformPoint(contact.point);
			
			for (int i=0; i<vertices.Length; i++) {
				float dist = (relativePoint - vertices[i]).magnitude;
				if (dist < deformRadius) {
					if(allDamageInwards){
						// Inward mode ignores the force direction and pushes the vertex toward the
						// mesh's local origin by the force's length.
						Vector3 forcenormal = vertices[i].normalized * contactForce.magnitude * -1;
						vertices[i] += forcenormal * (deformRadius - dist) / deformRadius + UnityEngine.Random.onUnitSphere * deformNoise;
					
					} else{
						vertices[i] += contactForce * (deformRadius - dist) / deformRadius + UnityEngine.Random.onUnitSphere * deformNoise;
					}
					// Caps total drift from the snapshot: with maxDeform 0.5, an offset of 0.8 is
					// cut to 0.5 in the same direction.
					Vector3 diff = vertices[i] - originalMesh[i];
					if (diff.magnitude > maxDeform)
						vertices[i] = originalMesh[i] + (diff.normalized * maxDeform);
				}
			}
		
		}
		
		mesh.vertices = vertices;
		if(doRecalculateNormals)mesh.RecalculateNormals ();
		if(doRecalculateBounds)mesh.RecalculateBounds ();
	}
	
	/// <summary>
	/// Returns true if the node was moved or turned; distance is measured in this object's space,
	/// as is the contact point passed in.
	/// </summary>
	bool DeformNode(Transform T, Vector3 originalLocalPos, Vector3 originalLocalRot, Vector3 contactPoint, Vector3 contactVector){
		
		bool returnValue = false;
		
		Vector3 rPoint = transform.InverseTransformPoint(T.position);
		float dist = (contactPoint - rPoint).magnitude;
		float d = 0;
		
		if (dist < deformRadius){
			d = (deformRadius - dist) / deformRadius;
			T.localPosition += contactVector * d + UnityEngine.Random.onUnitSphere * deformNoise;
			Vector3 diff = T.localPosition - originalLocalPos;
			
			if (diff.magnitude > maxDeform)
				T.localPosition = originalLocalPos + (diff.normalized * maxDeform);
			
			returnValue = true;
		}
		
		// d stays 0 for a node outside deformRadius, so a node only within deformNodeRadius gets
		// no new turn, just the clamp to maxNodeRotation degrees of its snapshot on each axis.
		if (dist < deformNodeRadius){
			Vector3 angles = AnglesToVector(T.localEulerAngles);
			Vector3 addAngles = new Vector3(maxNodeRotation,maxNodeRotation,maxNodeRotation);
			Vector3 aPlus = originalLocalRot + addAngles;
			Vector3 aMinus = originalLocalRot - addAngles;
			angles += d * UnityEngine.Random.onUnitSphere * maxNodeRotationStep;
			
			T.localEulerAngles = new Vector3(
				Mathf.Clamp(angles.x, aMinus.x,aPlus.x),
				Mathf.Clamp(angles.y, aMinus.y,aPlus.y),
				Mathf.Clamp(angles.z, aMinus.z,aPlus.z));

			returnValue = true;
		}
		return returnValue;
	}

	/// <summary>
	/// Moves each vertex bounceDelta of the way home and returns true only if every vertex was
	/// already within bounceBackSleepCap before this step.
	/// </summary>
	bool BounceMesh(Mesh mesh, Vector3[] originalMesh, float bounceDelta){
		
		bool returnValue = true;

		Vector3[] vertices = mesh.vertices;
		for(int i=0; i<vertices.Length; i++){
			Vector3 diff = originalMesh[i] - vertices[i];
			vertices[i] += diff * bounceDelta;
			if(diff.magnitude >= bounceBackSleepCap){
				returnValue = false;
			}
		}
		
		mesh.vertices = vertices;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		
		return returnValue;
	}

    public void fixCar(){
    }
	
	/// <summary>
	/// Angles use twice the sleep cap as their settle threshold.
	/// </summary>
	bool BounceNode(Transform T, Vector3 originalLocalPos, Vector3 originalLocalAngles, float bounceDelta){
		Vector3 diff = originalLocalPos - T.localPosition;
		T.localPosition += diff * bounceDelta;
		
		Vector3 angles = AnglesToVector(T.localEulerAngles);
		Vector3 adiff = originalLocalAngles - angles;
		angles += adiff * bounceDelta;
		T.localEulerAngles = angles;
		
		return (diff.magnitude < bounceBackSleepCap) && (adiff.magnitude < bounceBackSleepCap *2 );
	}
	
	void RestoreNode(Transform T, Vector3 originalLocalPos, Vector3 originalLocalAngles){
		T.localPosition = originalLocalPos;
		T.localEulerAngles = originalLocalAngles;
	}

	/// <summary>
	/// Maps 0 to 360 Euler angles into -180 to 180, so 350 becomes -10 and clamping around the
	/// snapshot doesn't jump across the wrap.
	/// </summary>
	Vector3 AnglesToVector(Vector3 Angles){
		if(Angles.x>180){Angles.x = -360 + Angles.x;}
		if(Angles.y>180){Angles.y = -360 + Angles.y;}
		if(Angles.z>180){Angles.z = -360 + Angles.z;}
		return Angles;
	}

	/// <summary>
	/// Collider meshes get no easing; they are rebuilt from their snapshot and the current
	/// triangles, and the centre of mass is put back because a collider change can make the
	/// rigidbody recompute it.
	/// </summary>
	void RestoreColliders(){
		if(DeformColliders.Count>0){
			Vector3 R = this.rigidbody.centerOfMass;
			for(int i=0; i<DeformColliders.Count; i++){
				Mesh mesh = new Mesh();
				mesh.vertices = m_colliderData[i].permaVerts;
				mesh.triangles = DeformColliders[i].sharedMesh.triangles;
				mesh.RecalculateNormals();
				mesh.RecalculateBounds();
				
				DeformColliders[i].sharedMesh = mesh;
			}
			
			this.rigidbody.centerOfMass = R;
		}
	}
	
	protected void OnCollisionEnter (Collision collision){
		
		float magnitude = collision.relativeVelocity.magnitude;
		if (magnitude >= minForce) {
			
			m_sleep = false;
			
			// Relative velocity in local space times multiplier times 0.1: 20 units/s with
			// multiplier 0.1 gives a push of 0.2.
			Vector3 localVel = transform.InverseTransformDirection (collision.relativeVelocity) * multiplier * 0.1f;

			// meshes do this:
			for(int i=0; i<DeformMeshes.Count; i++){
				DeformMesh (DeformMeshes[i].mesh, m_meshData[i].permaVerts, DeformMeshes[i].transform, collision.contacts, localVel);
			}

			// mesh colliders do this:
			if(DeformColliders.Count>0){
				Vector3 R = this.rigidbody.centerOfMass;
				
				for(int i=0; i<DeformColliders.Count; i++){
					Mesh colmesh = new Mesh();
					colmesh.vertices = DeformColliders[i].sharedMesh.vertices;
					colmesh.triangles = DeformColliders[i].sharedMesh.triangles;
					DeformMesh (colmesh, m_colliderData[i].permaVerts, DeformColliders[i].transform, collision.contacts, localVel);
					DeformColliders[i].sharedMesh = colmesh;
				}
				
				this.rigidbody.centerOfMass = R;
			}
			
			// nodes do this
			for(int i=0; i<DeformNodes.Count; i++){
				m_nodeModified[i] = false;
			}
			
			bool hit = false;
			for(int i=0; i<collision.contacts.Length; i++){
				if(collision.contacts[i].thisCollider.GetType() != typeof(WheelCollider)){
					hit = true;
					
					Vector3 contactpoint = transform.InverseTransformPoint(collision.contacts[i].point);
					
					for(int j=0; j<DeformNodes.Count; j++){
						if(!m_nodeModified[j]){
							m_nodeModified[j] = DeformNode(DeformNodes[j], m_permaNodes[j], m_permaNodeAngles[j], contactpoint, localVel);
						}
					}
				}
			}
			
			if(hit){
			}
		}
	}
	
	public void DoBounce (){
		m_doBounce = true;
		m_sleep = false;
	}
	
	public void DoTempBounce (){
		old_m_sleep = m_sleep;
		old_m_doBounce = m_doBounce;
		
		m_doBounce = true;
		m_sleep = false;
		
		tempBounce = true;
		
		Debug.Log("DoTempBounce...");
	}
	
	void Update(){
		
		if(!m_sleep){
			
		}

		// perma do a bounce!
		if(!m_sleep){
			if(autoBounce || m_doBounce){
				if(bounceBackSpeed > 0 || tempBounce){
					
					// Fraction of the remaining offset removed this frame; deltaTime 0.02 and
					// speed 2 remove 4%. A temporary bounce uses 1 to snap back in one step.
					float delta = Time.deltaTime * bounceBackSpeed;
					m_sleep = true;
					
					if(tempBounce){
						delta = 1f;
					}
					
					
					for(int i=0; i<DeformMeshes.Count; i++){
						if(!BounceMesh(DeformMeshes[i].mesh, m_meshData[i].permaVerts, delta)) m_sleep = false;
					}
					
					for(int i=0; i<DeformNodes.Count; i++){
						if(!BounceNode(DeformNodes[i], m_permaNodes[i], m_permaNodeAngles[i], delta)) m_sleep = false;
					}
					
					if(m_sleep){
						
						// then we have finished the bounce so restore to the original values
						m_doBounce = false;

						for(int i=0; i<DeformNodes.Count; i++){
							RestoreNode(DeformNodes[i], m_permaNodes[i], m_permaNodeAngles[i]);
						}
						
						RestoreColliders();
					}
					
					// Restores the flags saved by DoTempBounce, leaving the earlier pending or
					// sleeping state as it was.
					if(tempBounce){
						m_doBounce = old_m_doBounce;
						m_sleep = old_m_sleep;
					}
					tempBounce = false;
					
				}
			}
		}
	}

}
