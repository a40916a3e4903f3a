/*
 * Controls a rigidbody vehicle by reading its speed and orientation, scaling wheel friction each
 * physics step and applying effects from tagged trigger volumes. Start registers the instance in
 * the static fields, caches the transform and moves the vehicle to a start marker. FixedUpdate
 * turns pitch and roll into multipliers that are never below m_climbFactor, except during a mine
 * stun. setSuspensions applies them to the stiffness values saved when the WheelColliders are
 * first collected. Trigger enter and exit keep counters for tunnel, gravity, loop and mud areas,
 * plus camera-return flags. Several velocity triggers read their strength by parsing the trigger
 * object's name.
 */
using UnityEngine;
using System.Collections.Generic;

public class Motorcycle_Controller : MonoBehaviour
{
	/// <summary>
	/// These flags are static, so they are shared by all instances; the grounding properties read
	/// only these.
	/// </summary>
	public static bool wheelFLdown;
	public static bool wheelFRdown;
	public static bool wheelRLdown;
	public static bool wheelRRdown;
	
	/// <summary>
	/// Start sets both self and playerCar to whichever instance started last.
	/// </summary>
	public static Motorcycle_Controller self;
	
	public static Motorcycle_Controller playerCar;
	
	public Rigidbody body;
	public Transform _thisTransform;
	
	public bool isPlayerVehicle;
	
	Vector3 _startPosition = Vector3.zero;
	
	public bool m_finishedRace = false;
	
	public float _boostTime;
	
	private float noControlTime;
	
	private bool gotSuspensions = false;
	
	public float _garageCameraDistance = 4f;
	public float _garageCameraHeight = 1f;
	public float _garageCameraTargHeight = 1f;
	public float _garageSliderSpeed = 0.5f;
	public float _garageSliderAccel = 0.5f;
	public float _garageSliderTraction = 0.5f;
	
	public float m_climbFactor = 0.01f;
	public float m_climbFactorCutoffAngle = 64f;
	
	List<WheelCollider> mywheels = new List<WheelCollider>();
	List<float> originalFrontCurves = new List<float>();
	List<float> originalSideCurves = new List<float>();
	
	
	public Vector3 startPosition {
		get { return _startPosition; }
	}
	
	public float getForwardSpeed()
	{
		// Velocity is converted into local space, and its z is signed speed along the vehicle's
		// forward axis.
		return _thisTransform.InverseTransformDirection(this.rigidbody.velocity).z;
	}
	
	public bool isReversing
	{
		get {
			if(isGrounded)
			{
				// Reversing requires at least one wheel down, the vehicle upright (up.y > 0) and a
				// forward speed below -4.
				if(_thisTransform.up.y > 0 && getForwardSpeed() < -4)
					return true;
			}
			
			return false;
		}
	}
	
	public float speedPercentClampedAbs
	{
		get {
			return Mathf.Abs(speedPercentClamped);
		}
	}
	
	public float speedPercentClamped
	{
		get {
			// Speed is divided by 100 and clamped, e.g. 50 gives 0.5 and -150 gives -1.
			float carSpeed = getForwardSpeed() / 100.0f;

		    return Mathf.Clamp(carSpeed, -1.0f, 1.0f);
		}
	}
	
	
	public float getRollDegrees()
	{
		float z = this.rigidbody.transform.localEulerAngles.z;
		
		// The angle is wrapped to (-180, 180], e.g. 350 becomes -10, so the sign gives the roll
		// direction.
		while(z < 0)
			z+=360;
		
		while(z >= 360)
			z-=360;
		
		if(z > 180)
			return z-360;
		
		return z;
	}
	
	public float getPitchDegrees()
	{
		float x = this.rigidbody.transform.localEulerAngles.x;
		
		while(x < 0)
			x+=360;
		
		while(x >= 360)
			x-=360;
		
		if(x > 180)
			return x-360;
	
		return x;
	}
	
	
	public static float getRemainingBoostTime()
	{
		// Returns 0 unless both singletons exist and the player is in game.
		if(self!=null && GameManager.self != null)
		if(GameManager.self.playerInGame)
			return self.boostTime;
		
		return 0;
	}
	
	
	public float boostTime
	{
		get {
			return (_boostTime);
		}
		set {
			_boostTime = value;
		}
	}
	
	void Start()
	{
		self = this;
		playerCar = this;
		body = gameObject.GetComponent<Rigidbody>();
		_boostTime = 0;
		
		_thisTransform = this.transform;
		
		_startPosition = _thisTransform.position;
		
		
		CollectyCoin.cacheDirty = true;
		
		
		// Placement happens only outside the garage. The drift marker is optional; the stunt
		// marker is used without a null check.
		if(!GameManager.Instance.playerInGarage)
		if(Screen_Manager.currentlyStunt){
			GameObject startSpot = GameObject.Find("start_stunt");
			transform.position = startSpot.transform.position;
			transform.localEulerAngles = startSpot.transform.localEulerAngles;
		}else
		{
			GameObject startSpot2 = GameObject.Find("start_drift");
			if(startSpot2 != null)
			{
				transform.position = startSpot2.transform.position;
				transform.localEulerAngles = startSpot2.transform.localEulerAngles;
			}
		}
		
	}
	
	public void hitMine()
	{
		// For 2 seconds FixedUpdate drops the friction floor to zero.
		noControlTime = 2;
	}
	
	void Update()
	{
		// Boost counts down each frame and is clamped at 0.
		_boostTime -= Time.deltaTime;
		if(_boostTime <= 0)
		{
			boostTime = 0;
		}
	}

    public void getSuspensions()
    {
        if (!gotSuspensions)
        {
            // Collection runs once; the wheel list and the two stiffness lists share indices.
            gotSuspensions = true;
            foreach (Transform child in this.transform) {
                subAdd(child);
            }
        }
    }
    /// <summary>
    /// Depth-first walk that checks the node itself and then all its descendants, saving each
    /// wheel's original stiffness at that wheel's index.
    /// </summary>
    void subAdd(Transform t)
    {
        WheelCollider collider = t.GetComponent<WheelCollider>();

        if (collider != null)
        {
            this.mywheels.Add(collider);
            WheelFrictionCurve forwardFriction = collider.forwardFriction;
            this.originalFrontCurves.Add(forwardFriction.stiffness);
            WheelFrictionCurve sidewaysFriction = collider.sidewaysFriction;
            this.originalSideCurves.Add(sidewaysFriction.stiffness);
        }
        foreach (Transform t2 in t)
        {
            subAdd(t2);
        }
    }
	 
    void setSuspensions(float pitchMultiplier, float rollMultiplier)
    {
        if (!gotSuspensions)
        {
            getSuspensions();
        }

        // Stiffness is always computed from the saved original, so multipliers do not compound
        // across frames. A null wheel stops the loop and leaves later wheels unchanged.
        for (int i = 0; i < mywheels.Count; i++)
        {
            if (mywheels[i] == null)
            {
                return;
            }

            float origPitchCurve = originalFrontCurves[i];
            float newPitchCurve = origPitchCurve * pitchMultiplier;

            WheelFrictionCurve forwardFriction = mywheels[i].forwardFriction;
            forwardFriction.stiffness = newPitchCurve;
            mywheels[i].forwardFriction = forwardFriction;
            
            float origRollCurve = originalSideCurves[i];
            float newRollCurve = origRollCurve * rollMultiplier;

            WheelFrictionCurve sidewaysFriction = mywheels[i].sidewaysFriction;
            sidewaysFriction.stiffness = newRollCurve;
            mywheels[i].sidewaysFriction = sidewaysFriction;
        }
    }
    
    void FixedUpdate()
	{
		if(GameManager.Instance != null)
		if(GameManager.Instance.playerInGame)
		{
			// The correction keeps running while the timer is above -1; starting from 1 that is
			// about 2 seconds. For example, a roll of 40 with threshold 10 and coefficient 180
			// gives 0.01*(30/180) ≈ 0.0017, and angular velocity is replaced by -0.0017 about the
			// forward axis.
			if(airCorrectTimer > -1)
			{
				airCorrectTimer -= Time.fixedDeltaTime;
				
				float roll = getRollDegrees();
				if(Mathf.Abs(roll) > xm_AirCorrectZThresh)
				{
					float rollOver = Mathf.Abs(roll) - xm_AirCorrectZThresh;
					float rollAngularVelocityAmount = xm_AirCorrectZForce * (rollOver/xm_airCorrectCoeff);
					float rollCorrection = Mathf.Sign(roll) * -1 * rollAngularVelocityAmount;
					rigidbody.angularVelocity = Quaternion.identity *  (transform.forward * rollCorrection);
				}
				
			}
			
			float origMod = m_climbFactor;
			if(noControlTime>0)
			{
				noControlTime -= Time.fixedDeltaTime;
				origMod = 0;
			}
			
			// Example: pitch 32 with cutoff 64 gives 1-0.5 = 0.5, then 0.01 + 0.5*0.99 = 0.505. At
			// 64 degrees or more the value is the floor 0.01, or 0 while stunned.
			float m1 = 1.0f - origMod;
		    float pitchMultiplier = 1.0f - Mathf.Clamp(Mathf.Abs(getPitchDegrees() / m_climbFactorCutoffAngle), 0.0f, 1.0f);
		    pitchMultiplier = origMod + (pitchMultiplier * m1);
			float rollMultiplier = 1.0f - Mathf.Clamp(Mathf.Abs(getRollDegrees() / m_climbFactorCutoffAngle), 0.0f, 1.0f);
			rollMultiplier = origMod + (rollMultiplier * m1);

			// The last multipliers are exposed statically for other readers.
			pitchVal = pitchMultiplier;
			rollVal = rollMultiplier;
			setSuspensions(pitchMultiplier, rollMultiplier);
		}
	}
	
	public static float pitchVal = 1f;
	public static float rollVal = 1f;
	
	public bool isAllUnGrounded
	{
		get {
			return (!wheelFLdown && !wheelFRdown && !wheelRLdown && !wheelRRdown);
		}
	}
	
	public bool isAllGrounded
	{
		get {
			return (wheelFLdown && wheelFRdown && wheelRLdown && wheelRRdown);
		}
	}
	
	public bool isGrounded
	{
		get {
			return (wheelFLdown || wheelFRdown || wheelRLdown || wheelRRdown);
		}
	}
	
	bool _usingCabinView;
	
	/// <summary>
	/// Only the player vehicle changes view. Entering cabin view clears both return flags; leaving
	/// it while inside a gravity area sets the gravity flag, otherwise inside a tunnel the tunnel
	/// flag.
	/// </summary>
	void setCabin(bool inVal)
	{
		if(isPlayerVehicle)
		{
			_usingCabinView = inVal;
			
			if(_usingCabinView)
			{
				_must_return_camera_after_tunnel = false;
				
				_must_return_camera_after_gravity = false;
				
			}else
			{
				if(_in_gravity)
				{
				
					_must_return_camera_after_gravity = true;
				}
				else
				if(_in_tunnel)
				{
				
					_must_return_camera_after_tunnel = true;
				}
			}
		}
	}
	
	public bool getCabin()
	{
		return _usingCabinView;
	}
	
	public void toggleCabin()
	{
		// The view cannot be toggled once the race is finished.
		if(m_finishedRace) return;
		
		setCabin(!_usingCabinView);
	}
	
	
	int _numOOBTriggers;
	float _OOBCounter = -1;
	
	public float regularChaseDistance = -1f;
	public float regularChaseHeight = -1f;
	public float regularLookHeight = -1f;
	
	bool _must_return_camera_after_tunnel;
	int _tunnelCount;
	
	/// <summary>
	/// Areas are counters, so overlapping triggers of one tag keep the state on until all are
	/// exited.
	/// </summary>
	bool _in_tunnel{
		get { return (_tunnelCount > 0); }
	}
	
	
	int _mudCount;
	
	public bool _in_mud{
		get { return (_mudCount > 0); }
	}
	
	int _hoopCount;
	public bool _in_hoop{
		get { return (_hoopCount > 0); }
	}
	
	
	bool _must_return_camera_after_gravity;
	int _gravityCount;
	
	public bool _in_gravity{
		get { return (_gravityCount > 0); }
	}
	
	
    void OnTriggerEnter(Collider obj)
	{
		ProcessTriggers(obj);
	}

	
	public bool[] checkWheelsGrounded()
	{
		return new bool[]{wheelFLdown, wheelFRdown, wheelRLdown, wheelRRdown};
	}
	
	/// <summary>
	/// Walks up the parents until a rigidbody is found; returns null past the root.
	/// </summary>
	public static Rigidbody getBodyFromParent(Transform t)
	{
		if(t.rigidbody != null)
		{
			return t.rigidbody;
		}else
		{
			if(t.parent != null)
			{
				return (getBodyFromParent(t.parent));
			}else
			return null;
		}
	}

	public static Motorcycle_Controller getMCFromParent(Transform t)
	{
		if(t.GetComponent<Motorcycle_Controller>() != null)
		{
			return (t.GetComponent<Motorcycle_Controller>());
		}else
		{
			if(t.parent != null)
			{
				return (getMCFromParent(t.parent));
			}else
			return null;
		}
	}

	public float tGravityValue = 6000f;
	
	void ProcessTriggers(Collider obj, bool stay=false)
	{
		if(obj.gameObject.tag == "OOBTrigger")
		{
			// -1 marks the counter as unset; the first entry stores the time one second ahead.
			if(_OOBCounter == -1)
			{
				_OOBCounter = Time.time + 1f;
			}
		}
		
		
		
		if(obj.tag == "FlyTriggerForward")
		{
			// The trigger's name is parsed as the force magnitude; float.Parse throws on a
			// non-numeric name.
			float val = float.Parse(obj.name);
			body.AddForce(obj.transform.forward * val);
		}
		
		if(obj.tag == "FlyTriggerRight")
		{
			// Side pushes act only when all four wheels are off the ground; the default force is
			// 10*6000 = 60000.
			if(isAllUnGrounded){
				body.AddForce(obj.transform.right * 1.0f * flyTriggerForceHorz * 6000);
			}
		}
		if(obj.tag == "FlyTriggerLeft")
		{
			if(isAllUnGrounded){
				body.AddForce(obj.transform.right * -1.0f * flyTriggerForceHorz * 6000);
			}
		}
		
		if(obj.tag == "MinVeloTrigger")
		{
			// The vehicle keeps its speed but is pointed along the trigger's forward axis, angular
			// velocity is damped by 1%, and the roll correction is armed.
			airCorrectTimer = 1;
			
			body.velocity = body.velocity.magnitude * obj.transform.forward;
			body.angularVelocity = body.angularVelocity * 0.99f;
		}
		
		if(obj.tag == "NegateVeloTrigger")
		{
			// stay defaults to false, and the only caller passes no value.
			if(!stay)
			{
				body.velocity = body.velocity * -1;
				
				// Velocity is reversed first. If its speed is below the name's value, it is set to
				// that speed with the vertical part removed, e.g. speed 5 with name "20" gives a
				// horizontal direction scaled from 20.
				float minVelo = float.Parse(obj.name);
				
				float cVeloMag = body.velocity.magnitude;
				if(cVeloMag < minVelo)
				{
					Vector3 velocityClean = body.velocity.normalized * minVelo;
					body.velocity = new Vector3(velocityClean.x, 0, velocityClean.z);
				}
			}
		}
		
		if(obj.tag == "CannonTrigger")
		{
			if(!stay)
			{
				float val = float.Parse(obj.name);
				
				if(CarMain.Instance != null)
				{
					// When CarMain.Instance exists the launch speed is scaled, e.g. "100" gives
					// 74.88.
					val *= 0.7488f;
				}
				
				body.velocity = obj.transform.forward * val;
				
				body.angularVelocity = Vector3.zero;
			}
		}
		
		if(obj.tag == "RedirectTrigger")
		{
			if(!stay)
			{
			
				float sav = body.velocity.magnitude;
				body.velocity = obj.transform.forward * sav;
			}
		}
		
		
		
		if(!stay)
		if(obj.tag == "TunnelTrigger")
		{
			_tunnelCount++;
			
			// The camera-return flag is set only for the player outside cabin view before the race
			// ends.
			if(isPlayerVehicle && !_usingCabinView){
			if(!m_finishedRace)
			{
				_must_return_camera_after_tunnel = true;
			}
			}
		}
		
		
		if(!stay)
		if(obj.tag == "GravityTrigger")
		{
			_gravityCount++;
			
			if(isPlayerVehicle && !_usingCabinView){
			if(!m_finishedRace)
			{
				_must_return_camera_after_gravity = true;
			}
			}
			
		}
		
		if(!stay)
		if(obj.tag == "LoopTrigger")
		{
			_hoopCount++;
		}
		
		if(!stay)
		if(obj.tag == "MUD")
		{
			_mudCount++;
		}
	}
	
	public float airCorrectTimer = -1;
	public float xm_AirCorrectZThresh = 10;
	public float xm_AirCorrectZForce = 0.01f;
	public float xm_airCorrectCoeff = 180;
	public float xm_airCorrectXThresh = 6;
	public float xm_AirCorrectXForce = 0.04f;
	
	public float flyTriggerForceHorz = 10;
	public float flyTriggerForceVert = 10;
	
	void OnTriggerExit(Collider obj)
	{
		if(obj.gameObject.tag == "OOBTrigger")
		{
			_numOOBTriggers--;
		}
		
		if(obj.tag == "TunnelTrigger")
		{
			_tunnelCount--;
			// Clamping keeps an unmatched exit from driving the count negative.
			if(_tunnelCount <= 0)
			{
				_tunnelCount = 0;
			}
			
			// The flag is cleared only once the last tunnel trigger has been left.
			if(!_in_tunnel)if(isPlayerVehicle && _must_return_camera_after_tunnel){
			if(!m_finishedRace)
			{
				_must_return_camera_after_tunnel = false;
			}
			}
		}
		
		if(obj.tag == "LoopTrigger")
		{
			_hoopCount--;
			if(_hoopCount <= 0)
			{
				_hoopCount = 0;
			}
		}
		
		
		if(obj.tag == "MUD")
		{
			_mudCount--;
			if(_mudCount <= 0)
			{
				_mudCount = 0;
			}
		}
		
		if(obj.tag == "GravityTrigger")
		{
			_gravityCount--;
			if(_gravityCount <= 0)
			{
				_gravityCount = 0;
			}
			
			// The same as the tunnel case: cleared when the last gravity area is exited.
			if(!_in_gravity)if(isPlayerVehicle && _must_return_camera_after_gravity){
			if(!m_finishedRace)
			{
				_must_return_camera_after_gravity = false;
			}
			}
		}
	}
}
