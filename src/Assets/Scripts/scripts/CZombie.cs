using UnityEngine;

public class CZombie : CObject {

	public int myGroup = 0;					// which zombie stage are we on?
	public Material[] materialList;			// buncha bleh bloody material assignments for  all the things

	public CollectyCoin triggerObject;			// disc we give to the car (collision would be nice, it costed a lot to do)
												// but the disc must be triggerable, so it's not possible as a collision.
	public GameObject bangObject;				// what we're currently fighting

	private float stateChangeTimer = 0.0f;		// check period

	public bool knockingOut = false;			// playing the knock-out animation
	public bool isKnockedOut = false;			// maintain the knocked out properly, so it's on the floor
	private bool gotIdealGroundPosition = false;// zombies don't project at all, so the physical impact would allow them to travel into the air,
	// so we calulate a place they should stay when placed on the floor

	// movement and attack state
	private float addHeight;
	private bool isWalking;
	private bool lastWalking;
	private bool isAttacking;
	private bool lastAttacking;
	private float sweetSpots;
	private float groundTimer;
	private bool onGround;
	private bool inSweetSpot;
	private bool inAttackSpot;
	private bool bangingShit;

	private void StartZombieMesh() {
		SkinnedMeshRenderer myRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
		if (myRenderer != null) {
			int materialIndex = Random.Range(0, materialList.Length - 2);
			if (myGroup == 1)
			{
				materialIndex = 3;
				transform.localScale = Vector3.one * 1.8f;
			}
			if (myGroup == 3)
			{
				materialIndex = 4;
				transform.localScale = Vector3.one * 1.8f;
			}
			myRenderer.sharedMaterial = materialList[materialIndex];
		}
	}

	// start is slightly modified from CObject base class, to add zombie mesh set
	public override void Start () {

		base.Start();
		StartZombieMesh();					// get the material based on group
	}

	private float KOTime = -1.0f;
	// called by referees, to make the zombie stop being a zombie
	public void setKnockout (bool doAnimation = false) {
		if (doAnimation) {
			_thisTransform.position = idealGroundPosition;
			animation.Play ("Hit_Win");
			name += "_knockingout";
			knockingOut = true;
			KOTime = Time.time;
		} else {
			placeOnGround (true);
			if (animation != null) {
				animation.CrossFade ("Hit_Win", 0.5f);
			}
			name += "_knockedout";
			isKnockedOut = true;
			KOTime = Time.time;
		}

		if (collider) {
			collider.isTrigger = true;
		}
		if (wheel_down)
		{
			Destroy(wheel_down);
		}
		if (wheel_proj)
		{
			Destroy(wheel_proj);
		}
		if (wheel_forwards)
		{
			Destroy(wheel_forwards);
		}
		if (wheel_down)
		{
			Destroy(wheel_down.gameObject);
		}
		if (wheel_proj)
		{
			Destroy(wheel_proj.gameObject);
		}
		if (wheel_forwards)
		{
			Destroy(wheel_forwards.gameObject);
		}
		Destroy(collider);
		Destroy(rigidbody);
		enabled = false;
	}

	// drop the zombie onto the ground below it, optionally lying along the surface with a random twist
	public void placeOnGround(bool doNormals = false) {
		int laymask = (
			(1 << LayerMask.NameToLayer ("bases")) |
			(1 << LayerMask.NameToLayer ("ground_terrain")) |
			(1 << LayerMask.NameToLayer ("Default"))
			);

		RaycastHit hit;
		hit = new RaycastHit ();
		Ray ray = new Ray (transform.position + scanHeight, Vector3.down);

		if (Physics.Raycast (ray, out hit, 24.0f, laymask)) {
			transform.position = hit.point;
			if (doNormals) {
				transform.up = hit.normal;
				transform.localEulerAngles += Vector3.up * Random.Range (-40, 40);
			}
		}
	}

	// zombies are only shown when close to the car, or within range and in front of the camera
	protected override bool secondaryCheck() {
		if (_thisTransform == null) {
			return true;
		}
		Vector2 toPlayer = new Vector2 (lastPlayerX - _thisTransform.position.x, lastPlayerZ - _thisTransform.position.z);
		if (toPlayer.sqrMagnitude < 100.0f) {
			return true;
		}
		float maxDistanceSq = 6400.0f;
		if (toPlayer.sqrMagnitude > maxDistanceSq) {
			return false;
		}
		float facing = Vector3.Dot (CObjectManager.horzCamForward, (_thisTransform.position - CObjectManager.horzCamPosition).normalized);
		if (facing < 0.8) {
			return false;
		}
		return true;
	}

	// billboard for when CObject manager shuts off the mesh
	public override void stateChanged(bool currVal) {
		base.stateChanged (currVal);

		enabled = currVal;
		gameObject.SetActive(currVal);
		if (currVal) {
			if (knockingOut || isKnockedOut) {
				if (KOTime > -1.0f && Time.time > KOTime + 4.0f) {
					if (triggerObject != null) {
						triggerObject.despawnRespawn ();
					} else {
						// hopefully we don't get down this hole.
						renderer.enabled = false;
						if (_body == null) {				// we have no trigger, and no body, thats an invisible, floating collider hole that must be destroyed
							// without it, we have a fence-shaped hole...
							Destroy(this);
							return;
						}
					}
				} else {
					if(animation)
					{
						animation.Play("Last_Frame");
					}
				}
			}
		}
	}

	public float turnSpeed = 42.0f;			// careful! set too high, it'll go picket whitey
	private float scanDistance = 0.2f;		// look-ahead distance
	public float _maxDistance = Mathf.Pow(40, 2);	// max distance from the car to do anything
	public float _minDistance = Mathf.Pow(1.4f, 2);	
	public float _maxStep = 0.2f;
	public float _walkSpeed = 2;					// walk speed
	private string anim = "idle";					// cache the currently playing animation, so we aren't crossfading it
	// to play again each frame.

	private float lastGroundY = -1;									// y of last ground position, set when downward wheel
																	// detects ground.

	private Vector3 scanHeight = Vector3.up;						// in case we need to move this...
	private bool firstFrame = true;									// first frame has no velocity, so down wheels are mid-air


	// attacking
	public float applyForceTimer = 0.5f;
	public float applyForceMax = 1.16f;
	public Vector3 bangPoint = Vector3.zero;						// used for car damage simulation

	public Vector3 idealGroundPosition = Vector3.zero;

	// unnecessary modularisation
	private bool gotWheelCollider = false;
	public WheelCollider wheel_down;
	public WheelCollider wheel_proj;
	public WheelCollider wheel_forwards;

	public override void Tick() {

		base.Tick ();

		if (firstFrame) {
			firstFrame = false;
			placeOnGround (false);
		}

		if (knockingOut || isKnockedOut || Motorcycle_Controller.playerCar == null) {
			return;
		}

		if (!activeZombieList.Contains(this)){
			Instructor.flash("inactive zombie ticking!", false, false);
		}

		scanHeight = Vector3.up * 0.4f;

		if (!_body.isKinematic) {
			_body.velocity *= 0.94f;		// apply a slow-down, so we get general friction, to help prevent ridiculous fencing
			_body.angularVelocity *= 0.1f;
		}

		float diffX = CObject.lastPlayerX - _body.position.x;
		float diffZ = CObject.lastPlayerZ - _body.position.z;

		float angleToPlayer = Mathf.Atan2 (diffX, diffZ);
		angleToPlayer *= Mathf.Rad2Deg;
		angleToPlayer = fixAngle (angleToPlayer);

		float diffAngle = angleToPlayer - fixAngle (_thisTransform.localEulerAngles.y);
		diffAngle = fixAngle (diffAngle);

		diffAngle /= 180.0f;
		diffAngle *= 4.0f;

		transform.localEulerAngles = new Vector3 (0.0f, _thisTransform.localEulerAngles.y + (diffAngle * Time.fixedDeltaTime * turnSpeed), 0.0f);

		// get the ground height - scanning from above the model so we don't get
		// the collision meshes from the centre out.
		WheelHit wHit;
		wHit = new WheelHit ();

		groundTimer += Time.fixedDeltaTime;
		if (groundTimer > 0.2f) {

			groundTimer = 0.0f;
			lastGroundY = -1;
			if (wheel_down.isGrounded) {
				onGround = true;
				wheel_down.GetGroundHit (out wHit);
				lastGroundY = wHit.point.y;
			} else {
				onGround = false;
				_thisTransform.position = _thisTransform.position - scanHeight;
				if (_thisTransform.position.y < -4) {
					_thisTransform.position = _startPos;
				}
			}
		}
		if (onGround) {
			gotIdealGroundPosition = true;
			idealGroundPosition = new Vector3(_thisTransform.position.x, lastGroundY, _thisTransform.position.z);
		} else {
			if (!gotIdealGroundPosition) {
				idealGroundPosition = _thisTransform.position;
			}
		}
		bool forwardClear = false;
		bool meshOutsideFence = false;

		if (onGround) {
			float groundY = lastGroundY;
			float myY = _body.position.y;
			myY += (groundY - myY) * Time.fixedDeltaTime * 2f;
			_body.MovePosition (new Vector3(_body.position.x, myY, _body.position.z));

			inSweetSpot = false;
			inAttackSpot = false;
			// check we're within the desired raycasting area
			float distanceSq = (diffZ * diffZ) + (diffX * diffX);

			if ((distanceSq > _minDistance && distanceSq < _maxDistance))
			{
				inSweetSpot = true;										// apparently not a thing people said in WW2,
			}
			if (distanceSq <= _minDistance)
			{
				inAttackSpot = true;
			}

			if (inSweetSpot || inAttackSpot)
			{
				// only run the above-ish ray if we are, to prevent an explosion of doom on multiple zombies.
				wheel_proj.enabled = true;

				if (wheel_proj.isGrounded)
				{
					wheel_proj.GetGroundHit(out wHit);
					float projY = wHit.point.y;

					if (Mathf.Abs(projY - lastGroundY) < _maxStep)
					{
						forwardClear = true;								// y position within the threshold
					}
				}

				// only check for attack-time if we're close enough to +care+
				if (wheel_forwards.isGrounded)
				{
					wheel_forwards.GetGroundHit(out wHit);

					bangingShit = true;

					bangObject = wHit.collider.gameObject;
					bangPoint = wHit.point;
				}
				else
				{
					bangingShit = false;
					bangObject = null;
					bangPoint = Vector3.zero;
				}
			}
			else
			{
				bangingShit = false;
				bangObject = null;
				bangPoint = Vector3.zero;
				forwardClear = false;
				wheel_proj.enabled = false;
			}

			Vector3 predictTo = _body.position + transform.forward * scanDistance;
			float predictedX = predictTo.x;
			float predictedZ = predictTo.z;

			meshOutsideFence = (Mathf.Abs(predictedX - lowBoundX) < 1.0f || Mathf.Abs(predictedX - highBoundX) < 1f || Mathf.Abs(predictedZ - lowBoundY) < 1f || Mathf.Abs (predictedZ - highBoundY) < 1f);
		}

		// replace walk state with one that accounts for when they shouldn't be walking
		isWalking = (onGround && inSweetSpot && forwardClear && !meshOutsideFence && !bangingShit);
		isAttacking = (onGround && (inAttackSpot || bangingShit));
		if (onGround && inSweetSpot && forwardClear) {
			if (meshOutsideFence || bangingShit) {
				isAttacking = true;
			}
		}

		if (isAttacking) {
			isWalking = false;
		}

		if (isWalking) {
			_body.position += transform.forward * _walkSpeed * Time.fixedDeltaTime;
		}

		stateChangeTimer += Time.fixedDeltaTime;			// allow listen for state changes, like walking/turning
		// if the system says they start/stop walking/turning, we don't
		// have to update animations and ground checks until 3/4 of a second
		// until it's likely the zombie has stopped moving. without this
		// the zombies are turning to the tune of >> exploding dog <<.

		if (stateChangeTimer > 0.8f) {
			if (lastWalking != isWalking || isAttacking != lastAttacking) {
				stateChangeTimer = 0.0f;
				float blendVal = 1.0f;

				if (isWalking && anim != "Walk" && anim != "Shamble") {

					float randomVal = Random.value;
					if (randomVal > 0.5f) {
						anim = "Walk";
					} else {
						anim = "Shamble";
					}

					animation.CrossFade (anim);
				}
				if (!isWalking) {
					if (isAttacking) {

						if (anim != "Attack01" && anim != "Attack02"){
							float randomVal = Random.value;
							if (randomVal > 0.5f) {
								anim = "Attack01";
							} else {
								anim = "Attack02";
							}

							animation.CrossFade (anim);
						}
					} else if (anim != "Idle") {

						anim = "Idle";
						animation.CrossFade ("Idle", 1.0f);
					}
				}
			}
			lastWalking = isWalking;
			lastAttacking = isAttacking;
		}

		if (isAttacking) {
			applyForceTimer += Time.fixedDeltaTime;
			if (applyForceTimer > applyForceMax) {
				applyForceTimer = 0.0f;
				if (bangObject != null) {
					audio.Play();
					FenceCollider fence = bangObject.GetComponent<FenceCollider>();			// apply a downward force. eventually after enough hits
																							// we can replace to a member-destroy.
					if (fence != null) {
						fence.OnCollisionEnter(null);
						if (fence != null)
						{
							if (fence.rigidbody != null)
							{
								if (!fence.rigidbody.isKinematic)
								{
									fence.rigidbody.AddForceAtPosition(transform.forward * 50, bangPoint);
								}
							}
						}
					}

					Motorcycle_Controller mc = Motorcycle_Controller.getMCFromParent(bangObject.transform);

					// trigger a damage-map hit to indicate the car is taking damage, and do an exaggerated...
					// slapping
					if (mc != null) {
						Vector3 scatteredPoint = bangPoint + new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.48f), Random.Range(-0.1f, 0.1f));
						Vector3 scatteredDir = (transform.forward + new Vector3(Random.Range(-0.04f, 0.04f),Random.Range(-0.04f, 0.04f),Random.Range(-0.04f, 0.04f)));
						CarDamage mcDamage = mc.GetComponent<CarDamage>();
						mcDamage.externalDamage(scatteredPoint, scatteredDir * 1000);
						if (mc.rigidbody)
						{
							mc.rigidbody.AddForceAtPosition(scatteredDir * 10000, scatteredPoint);
						}
					}
				}
			}
		}
	}
	
	public void OnCollisionEnter(Collision coll){

		if (isKnockedOut || knockingOut) {
			return;
		}
		if (!currentlyEnabled)
		{
			return;
		}
		if (coll.relativeVelocity.magnitude > 4.4f) {
			xOnTriggerEnter (null);
		} else if (coll.relativeVelocity.magnitude > 2) {
			if (anim != "Hit_Light") {
				animation.CrossFadeQueued ("Hit_Light", 0.5f, QueueMode.PlayNow);
				animation.CrossFadeQueued (anim, 0.5f, QueueMode.CompleteOthers);
			}
		}
	}

	// should be collision, but it's not possible.
	// if they're knockedout or knocking out they can't be hit.
	public void xOnTriggerEnter(Collider coll) {

		if (!currentlyEnabled)
		{
			return;
		}
		if (isKnockedOut || knockingOut) {
			return;
		}
		if (triggerObject != null && !triggerObject.alreadyCollected) {
			triggerObject.OnTriggerEnter (coll);
		}
	}
	
	// same fixer from other projects, ease up the euler angles a bit.
	private float fixAngle(float inAngle) {
		while (inAngle > 360.0f)
			inAngle -= 360.0f;
		while (inAngle < 0.0f)
			inAngle += 360.0f;
		if (inAngle > 180) {
			inAngle -= 360;
		}
		return inAngle;
	}

}
