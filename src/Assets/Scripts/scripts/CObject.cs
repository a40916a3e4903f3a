using UnityEngine;
using System.Collections.Generic;

public class CObject : MonoBehaviour {

	public enum PickupState {
		state_ready,
		state_regenerating,
		state_fan_spinning
	}

	// public variables that are used in all children of the CObject class.
	public Transform _thisTransform;				// object's transform, cached for optimisation
	public Rigidbody _body;							// object's body, cached for optimisation
	public bool m_isCollectable = false;			// is it the zombie disc collectables?
	public bool m_alwaysEnabled = false;		// should it always be enabled (exterior cull)

	[HideInInspector]
	public float m_hideTime = -1.0f;				// time to hide, set and used by CObjectManager

	public bool m_spins = false;					// should the object plong?
	private float spinVal = 0.0f;					// rotation progress

	protected Vector3 _startPos = Vector3.zero;			// starting position and rotation, used by the spin
	protected Vector3 _startRotation = Vector3.zero;

	[HideInInspector]
	public bool m_active = true;					// has the object been activated ?

	public bool m_mustDestroyOnClear = false;		// must the object manager destroy itself upon level clear?

	/* RENDERER & ANIMATION CACHING */
	private Renderer _renderer;
	private Animation _animation;

	/* GRID CULLING DATA */
	public int myGridValue = -1;					// grid container
	public float lowBoundX = -1.0f;					// grid bounds,
	public float highBoundX = -1.0f;				// cached for optimisation.
	public float lowBoundY = 1.0f;
	public float highBoundY = 1.0f;


	[HideInInspector]
	public bool isZombie = false;					// is it a zombie? caches the class-test

	private PickupState _state;						// internal state for complex objects (regenerating pickups, fans etc)
	public PickupState m_state{						// externally accessible property for the state, so children can wrap
		get{ return _state; }						// the variable with more logic, to allow multiple sub states that match up.
		set{ _state = value; }						// only used for collectables, currently
	}
	
	public static List<CObject> activeZombieList = new List<CObject>();		// caches the active zombies, so the camera can snap the wheel
																			// to the closest visible zombie for all players.

	public static float lastPlayerX = 0.0f;			// last coordinates of the players car, cached for checks against zombie movement
	public static float lastPlayerZ = 0.0f;			// zombies won't attack the car if it's uncullable by the grids

	public static float myLastX = 0.0f;				// object's own last coordinates
	public static float myLastZ = 0.0f;				// since it's no longer a FixedUpdate calculation

	public static float _dvNearDistance = 68.0f;

	public virtual void ResetObject() {

	}

	public virtual void Start () {
		if (this is CZombie)
		{
			isZombie = true;				// cache the variable so we're not calling is/as all the time
		}

		CObjectManager.registerObject(this);

		_thisTransform = transform;			// cache the variables, so we're not calling getcomponent all the time
		_startPos = _thisTransform.position;
		_startRotation = _thisTransform.localEulerAngles;
		_state = m_state;

		_body = rigidbody;
		myLastX = _thisTransform.position.x;
		myLastZ = _thisTransform.position.z;

		_renderer = renderer;
		_animation = animation;

		// disable all objects that are not always-enabled to disable their meshes.
		if (!m_alwaysEnabled) showMesh(false);
	}

	// preventing branch murder since 2014
	public Motorcycle_Controller getCarParent(Transform inTransform) {
		if (inTransform == Motorcycle_Controller.playerCar.transform) {
			return inTransform.GetComponent<Motorcycle_Controller>();
		}
		if (inTransform.parent == null) {
			return null;
		}
		return getCarParent(inTransform.parent);
	}

	protected Motorcycle_Controller _lastCar;		// car found by the last CarFromCollider call

	protected virtual bool CarFromCollider(Collider inObj) {
		_lastCar = null;
		if (inObj.gameObject.name == "Collider" || inObj.gameObject.name == "CollidersBox") {
			if (inObj.transform.parent != null) {
				Motorcycle_Controller checkCar = getCarParent(inObj.transform.parent);
				if (checkCar != null) {
					_lastCar = checkCar;
					return true;
				}
			}
		}
		return false;
	}

	public virtual void Tick () {
		if (m_spins) {				// spin the collectables, still not sure if this should be in a gameplay/visual layer
			spinVal += Time.deltaTime;
			// it spins like a drunk reckless teen
			_thisTransform.position = _startPos + new Vector3 (0.0f, Mathf.Abs (Mathf.Sin (spinVal * 2.1f)) * 0.25f, 0.0f);
			_thisTransform.localEulerAngles = _startRotation + new Vector3 (0.0f, Mathf.Sin (spinVal * 2.4486f) * 50.0f, 0.0f);
		}
	}

	[HideInInspector]
	protected bool _currentlyEnabled = false;		// caches the showmesh flag, to allow objects to do significant logic

	public bool currentlyEnabled {
		get { return _currentlyEnabled; }			// externally accessible version for children
	}

	public static void resetZombieList() {

		if (activeZombieList == null || activeZombieList.Count > 0) {
			activeZombieList = new List<CObject>();
		}
	}

	public static int activeZombieCount
	{
		get 
		{	
			// cull any null objects, such as deleted zombies.
			for (int i = activeZombieList.Count - 1; i >= 0; i--)
			{
				if (activeZombieList[i] == null)
					activeZombieList.RemoveAt(i);
			}
			return activeZombieList.Count;
		}
	}

	protected bool _previouslyEnabled = false;		// previous flag, set in showmesh
	protected virtual bool secondaryCheck() {		// allow cobjects to have data-specific grid culling rules
		return true;
	}

	public virtual bool showMesh (bool inVal) {
		_previouslyEnabled = _currentlyEnabled;
		bool previouslyEnabled = _currentlyEnabled;
		_currentlyEnabled = (inVal && secondaryCheck()) || m_alwaysEnabled;
		if (_renderer != null)
		{
			if (_renderer.enabled != currentlyEnabled)
			{
				_renderer.enabled = _currentlyEnabled;
			}
		}
		if (_animation != null) {
			if (_animation.enabled != _currentlyEnabled) {
				_animation.enabled = _currentlyEnabled;
			}
		}

		if (!checkedSMRenderer) {
			SMRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
			checkedSMRenderer = true;
			gotSMRenderer = true;
		}
		if (gotSMRenderer) {
			if (SMRenderer != null && SMRenderer.enabled != _currentlyEnabled) {
				SMRenderer.enabled = _currentlyEnabled;
			}
		}
		if (previouslyEnabled != _currentlyEnabled)				// if the state has changed, it calls stateChanged to the children so they
		{														// can do things like animation.play();
			if (isZombie) {										// cache the zombie activity state so the camera can snap the wheel
																// to the closest zombie first.
				if (_currentlyEnabled) {
					if (!activeZombieList.Contains (this)) {
						activeZombieList.Add (this);
					}
				} else {
					if (activeZombieList.Contains (this)) {
						activeZombieList.Remove (this);
					}
				}
			}
			stateChanged (_currentlyEnabled);
		}

		return _currentlyEnabled;
	}

	private bool checkedSMRenderer = false;
	private SkinnedMeshRenderer SMRenderer;
	private bool gotSMRenderer = false;

	public virtual void stateChanged(bool currVal) {

	}

	public static bool goodToGo {
		get {
			return (GameManager.self != null && 
				GameManager.self.playerInGame == true && 
				Motorcycle_Controller.playerCar != null);
		}
	}

	private bool _nearPlayerCached = false;
	public bool nearPlayerCached{
		get {
			return _nearPlayerCached;
		}
	}
}
