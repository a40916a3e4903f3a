/*
 * Throttles crash and restore reports into analytics events, and can draw marker boxes at the
 * reported spots. Callers use the static registerRestore and registerCrash; both reach the one
 * CrashLogger through Instance, which builds a persistent GameObject on first use. The two methods
 * share that object's cooldown timers and debug flags. Each report is packed into a "||"-separated
 * string of two-decimal numbers and sent to GoogleAnalytics.Instance.LogEvent under an event name
 * built from the inputs, with an optional cube drawn by debugPosition.
 */
using UnityEngine;

public class CrashLogger : MonoBehaviour {

	public bool useDebugLogging = false;
	public bool useDebugBoxes = false;
	
	private static CrashLogger _instance;
  public static CrashLogger Instance
	{
		get
		{
			// Builds the logger on first access if no CrashLogger has woken yet.
			if(_instance == null) 
			{
				createInstance();			//create the instance if it doesnt exist
			}
			return _instance;
		}
	}
	void Awake()
	{
		// A scene copy that wakes first becomes the instance; later copies only log a message and
		// are otherwise ignored.
		if(_instance == null)
		{
			_instance = this;	//store this instance as the current instance
		}
		else
		{
			Debug.Log("CrashLogger: Multiple Instances");			
		}
	}
	static void createInstance()	//creates new gameobject with an instance of this script
	{
		GameObject go = new GameObject("CrashLogger_Instance");		
		go.transform.position = Vector3.zero;
		go.transform.rotation = Quaternion.identity;
		// Keeps the logger and its marker boxes across level loads.
		DontDestroyOnLoad(go);		//set current gameobject to persist into the next level we load
		_instance = go.AddComponent<CrashLogger>();		//add an instance of this script
	}
	
	
	/// <summary>
	/// Seconds between reported restores; calls inside the window are dropped entirely.
	/// </summary>
	public float restoreCooldown = 5;
	float lastRestoreTime = 0;
	
	public float crashCooldown = 2;
	float lastCrashTime = 0;
	
	/// <summary>
	/// Crashes weaker than this are never reported.
	/// </summary>
	public float minCrashMagnitude = 20;
	
	//if mode is 0 then it was a normal terrain
	//mode 1 is object.
	//world position is position send in from the scan vectors
	//forward is the forward normal which we restored to
	//up is the normal 
	public static void registerRestore(int mode, Vector3 worldPosition, Vector3 forward, Vector3 up, bool isCar = true)
	{
		// Time.time is in seconds, so with a cooldown of 5 a restore reported at 12.0 blocks any
		// others until 17.0.
		if(Time.time < (Instance.lastRestoreTime + Instance.restoreCooldown) )return;
		Instance.lastRestoreTime = Time.time;

		//wish i could send arrays. arse to just sending strings then parsing
		string analyticsString = "||"
			+ "[["
				+ worldPosition.x.ToString("F2") + "||" + worldPosition.y.ToString("F2") + "||" + worldPosition.z.ToString("F2")
			+ "||"
				+ forward.x.ToString("F2") + "||" + forward.y.ToString("F2") + "||" + forward.z.ToString("F2")
			+ "||"
				+ up.x.ToString("F2") + "||" + up.y.ToString("F2") + "||" + up.z.ToString("F2")
			+ "||" + "]]";
		
		
		// A positive up.y counts as upright. For example isCar true, up.y 0.7 and mode 1 give the
		// event name CarRestoredNormal1, while up.y -0.7 gives CarRestoredFlipped1.
		bool down = (up.y>0);	
		string thisString = down ? "RestoredNormal" : "RestoredFlipped";
		thisString = (isCar ? "Car" : "Bike") + thisString;
		thisString += mode;
		
		if(Instance.useDebugLogging) Debug.Log("|" + thisString + analyticsString);
		GoogleAnalytics.Instance.LogEvent(thisString, analyticsString);
		
		
		// Upright restores get a pink marker and flipped ones a blue marker, each one unit long
		// along up.
		if(Instance.useDebugBoxes) debugPosition(worldPosition, up, 1, down ? 0 : 1);
	}
	
	public static void registerCrash(int mode, Vector3 worldPosition, Vector3 forward, float magnitude)
	{
		// Cooldown is checked before magnitude, and the timestamp is set only for a reported
		// crash, so weak impacts never extend the cooldown.
		if(Time.time < (Instance.lastCrashTime + Instance.crashCooldown) ) return;
		if(magnitude < Instance.minCrashMagnitude) return;
		Instance.lastCrashTime = Time.time;
		
		string analyticsString = "||"
			+ "[["
				+ worldPosition.x.ToString("F2") + "||" + worldPosition.y.ToString("F2") + "||" + worldPosition.z.ToString("F2")
			+ "||"
				+ forward.x.ToString("F2") + "||" + forward.y.ToString("F2") + "||" + forward.z.ToString("F2")
			+ "||"
				+ magnitude.ToString("F2")
			+ "||" + "]]";
		
		// The mode is appended to the event name, as in PlayerCrashed0, and the magnitude goes
		// into the payload.
		string thisString = "PlayerCrashed" + mode;
		
		if(Instance.useDebugLogging) Debug.Log("|" + thisString + "Mag: " + magnitude + "  " + analyticsString);
		GoogleAnalytics.Instance.LogEvent(thisString, analyticsString);
		
		// Crash markers are green and as long as the impact magnitude.
		if(Instance.useDebugBoxes) debugPosition(worldPosition, forward, magnitude, 2);
	}
	
	/// <summary>
	/// Each material is built once on first use and shared by every marker box.
	/// </summary>
	static Material _pinkMaterial;
	static Material pinkMaterial
	{
		get
		{
			if(_pinkMaterial == null)
			{
				_pinkMaterial = new Material(Shader.Find("Diffuse"));
				_pinkMaterial.color = new Color(0.8f, 0.2f, 0.4f);
			}
			return _pinkMaterial;
		}
	}
	
	static Material _blueMaterial;
	static Material blueMaterial
	{
		get
		{
			if(_blueMaterial == null)
			{
				_blueMaterial = new Material(Shader.Find("Diffuse"));
				_blueMaterial.color = new Color(0.4f, 0.2f, 0.8f);
			}
			return _blueMaterial;
		}
	}
	
	static Material _greenMaterial;
	static Material greenMaterial
	{
		get
		{
			if(_greenMaterial == null)
			{
				_greenMaterial = new Material(Shader.Find("Diffuse"));
				_greenMaterial.color = new Color(0.42f, 0.8f, 0.42f);
			}
			return _greenMaterial;
		}
	}
	
	static void debugPosition(Vector3 worldPosition, Vector3 forward, float magnitude, int inType)
	{
		GameObject debugBox = GameObject.CreatePrimitive(PrimitiveType.Cube);
		debugBox.transform.parent = Instance.transform;
		debugBox.transform.position = worldPosition;
		debugBox.transform.forward = forward;
		
		// The cube is 0.1 thick and magnitude long along its own forward axis.
		debugBox.transform.localScale = new Vector3(0.1f, 0.1f, magnitude);
		
		// These two shifts put the box's front face one unit past worldPosition. With magnitude 20
		// the centre lands at worldPosition minus 9 along forward, so the box spans from 19 units
		// behind to 1 unit ahead.
		debugBox.transform.position -= debugBox.transform.forward * magnitude * 0.5f;
		
		debugBox.transform.position += debugBox.transform.forward;
		
		
		switch(inType)
		{
		// Type 0 and any unlisted type fall through to pink.
		default: debugBox.renderer.sharedMaterial = pinkMaterial;break;
		case 1: debugBox.renderer.sharedMaterial = blueMaterial;break;
		case 2: debugBox.renderer.sharedMaterial = greenMaterial;break;
		}
		
		// Turning the collider off keeps markers out of physics contacts.
		debugBox.collider.enabled = false;
	}
}
