using UnityEngine;
using System.Collections.Generic;

public class CObjectManager : MonoBehaviour {

	public static CObjectManager self;					// singleton pattern kept this object manager app-safe

	// all objects, for iteration not performance.
	public static List<CObject> objects = new List<CObject>();				

	// all grids, in lists
	public static List<List<CObject>> gridObjects = new List<List<CObject>>();
	public static List<List<CObject>> zombieObjects = new List<List<CObject>>();

	public static List<float> gridTimes = new List<float>();				// when a grid is enabled, it will set out of view times
	public static List<bool> gridEnabled = new List<bool>();				// to allow looking-back

	private float updateVal = 0.0f;											// update timers
	private float updateValMax = 10.0f;

	private bool flipFlop = false;											// might not be used,
																			// but it was used to allow objects to tick
																			// at different times if needs be

	private static List<bool> gridInitialised = new List<bool>();			// grid states only update on "zone" changes,
																			// to prevent constant showmesh


	void Start () {

		if (self != null)
		{
			Debug.LogError("Duplicate CObjectManager instance...");			// singleton check
		} else
		{
			self = this;
		}
	}

	// hide an entire grid area
	private static void enableGrid(int inGrid, bool inVal, bool doTick = false) {
		if (inGrid == -1) return;
		if (inGrid > gridObjects.Count) return;

		for (int a = 0; a < zombieObjects[inGrid].Count; a++) {
			if (zombieObjects[inGrid][a] == null)
			{
				zombieObjects[inGrid].RemoveAt(a--);
				continue;
			}
			bool didTick = zombieObjects[inGrid][a].showMesh(inVal);
			if (a % 4 == tickyTick && (canTick && doTick) && didTick) {
				zombieObjects [inGrid] [a].Tick ();
			}
		}

		bool hasChanged = (!gridInitialised[inGrid]) || (inVal != gridEnabled[inGrid]);
		gridEnabled[inGrid] = inVal;
		gridInitialised[inGrid] = true;
		if (hasChanged)
		{
			for (int a = 0; a < gridObjects[inGrid].Count; a++) {

				if (gridObjects[inGrid][a] == null)
				{
					gridObjects[inGrid].RemoveAt(a--);
					continue;
				}
				// non-zombies don't need to tick, they're environment objects
				gridObjects[inGrid][a].showMesh(inVal);
			}
		}
	}

	// this allows us to "save" grids from being disabled and checked again and again
	// it records the last enabled grid (forward/left/right camera, or the grid the
	// car is currently in, and keeps the time until which to keep it alive.

	private static void checkStillEnabled(int inGrid) {
		if (inGrid == -1) return;
		if (inGrid != carGrid && inGrid != camGridForward &&
			inGrid != camGridLeft && inGrid != camGridRight) {
			if (gridTimes[inGrid] == -1.0f) {
				gridTimes[inGrid] = Time.time + 3.4f;
			}
		}
	}

	// iterate over all grids and check the time to see if it must be disabled
	private static void updateGridTimes() {
		for (int a = 0, c = gridTimes.Count; a < c; a++) {
			float gridTime = gridTimes[a];
			if (gridTime > 0.0f && Time.time > gridTime) {
				enableGrid(a, false);
				gridTimes[a] = -1;
			}
		}
	}

	public void FixedUpdate () {
		
		if (CObject.goodToGo == false) {					// games not ready to run, e.g. loading or some other transition
			CObject.resetZombieList();						// empty the zombie list when not in a level
		}
		else {
			CObject.lastPlayerX = Motorcycle_Controller.playerCar._thisTransform.position.x;
			CObject.lastPlayerZ = Motorcycle_Controller.playerCar._thisTransform.position.z;
		}

		canTick = StateManager.carSelectAvailable;			// if we're in the middle of garage, no need to return
		if (++tickyTick >= 4) tickyTick = 0;				// one zombie in four of each enabled grid ticks this frame

		if (CamEffects.currentCamera)
		{
			carGrid = GridCulling.getGridForPosition(CObject.lastPlayerX, CObject.lastPlayerZ);		// towards car guaranteed grid

			Vector3 checkDir = CamEffects.currentCamera.transform.forward;
			horzCamForward = CamEffects.currentCamera.transform.forward;
			horzCamForward.y = 0;
			horzCamForward.Normalize();
			horzCamPosition = CamEffects.currentCamera.transform.position;

			Vector3 forwardRight = CamEffects.currentCamera.transform.forward + CamEffects.currentCamera.transform.right;
			Vector3 forwardLeft = CamEffects.currentCamera.transform.forward + CamEffects.currentCamera.transform.right * -1;
			checkDir *= 80;
			forwardLeft *= 60;
			forwardRight *= 60;
			checkDir += CamEffects.currentCamera.transform.position;
			forwardLeft += CamEffects.currentCamera.transform.position;
			forwardRight += CamEffects.currentCamera.transform.position;

			camGridForward = GridCulling.getGridForPosition(checkDir.x, checkDir.z);
			camGridRight = GridCulling.getGridForPosition(forwardRight.x, forwardRight.z);
			camGridLeft = GridCulling.getGridForPosition(forwardLeft.x, forwardLeft.z);

		}

		checkStillEnabled(lastCamGridForward);
		checkStillEnabled(lastCarGrid);
		checkStillEnabled(lastCamGridLeft);
		checkStillEnabled(lastCamGridRight);

		updateGridTimes();

		if (camGridForward != -1) {
			enableGrid (camGridForward, true, true);
			if (carGrid != -1 && camGridForward != carGrid) {
				enableGrid (carGrid, true, true);
			}
			if (camGridLeft != -1 && camGridLeft != carGrid && camGridLeft != camGridForward) {
				enableGrid (camGridLeft, true, true);
			}
			if (camGridRight != -1 && camGridRight != carGrid && camGridRight != camGridForward && camGridRight != camGridLeft) {
				enableGrid (camGridRight, true, true);
			}
		}

		// some zombies are always active as they're likely to garner too much attention when newly enabling

		// for loop used to cull empty zombies
		for (int a = CObject.activeZombieList.Count - 1; a >= 0; a--)
		{
			CObject zombie = CObject.activeZombieList[a];
			bool didTick = zombie.showMesh(true);
			if (canTick && didTick) {					// whoaa, careful there cowboy. we will not be ticking in garage3 since we turn things off.
				zombie.Tick();
			}
		}
		int activeZombies = CObject.activeZombieCount;

		// store the last frame's values
		lastCarGrid = carGrid;
		lastCamGridForward = camGridForward;
		lastCamGridLeft = camGridLeft;
		lastCamGridRight = camGridRight;
	}


	// takes an object out of its grid lists and registers it again, marked as always enabled,
	// so it is no longer culled with the grid cell it started in.
	public static void moveObject(CObject inObject){
		if (inObject == null) {
			return;
		}
		if (inObject.myGridValue == -1 || inObject.myGridValue >= gridObjects.Count) {
			return;
		}
		if (gridObjects [inObject.myGridValue] != null) {
			gridObjects [inObject.myGridValue].Remove (inObject);
		}
		if (zombieObjects [inObject.myGridValue].Contains (inObject)) {
			zombieObjects [inObject.myGridValue].Remove (inObject);
		}
		// force it to re-add, prevent add/subtract by duplicate
		inObject.m_alwaysEnabled = true;
		registerObject(inObject);
	}

	// create list instances for the grids
	private static bool createdGrids = false;
	private static void createGrids() {
		
		if (createdGrids)return;
		createdGrids = true;
		if (!GridCulling.initialised) {
			GridCulling.initialise ();
		}

		for (int a = 0; a < GridCulling.size; a++) {
			gridObjects.Add(new List<CObject>());
			zombieObjects.Add(new List<CObject>());
			gridTimes.Add(-1.0f);
			gridEnabled.Add(true);
			gridInitialised.Add(false);
		}
	}

	// CObject calls this function, which figures out the which list to put it in
	// and assigns it's culling variables to the class members for faster access.
	public static void registerObject(CObject inObject) {

		if (!createdGrids) {
			createGrids ();
		}

		if (objects.Contains(inObject)) {
			Debug.Log("Duplicate object registration : " + inObject);
		} else {
			if (inObject.m_alwaysEnabled)
			{
				objects.Add(inObject);
				return;
			}
			int grid = GridCulling.getGridForPosition(inObject.transform.position.x, inObject.transform.position.z);
			inObject.myGridValue = grid;
			inObject.lowBoundX = GridCulling.lowBoundX;
			inObject.lowBoundY = GridCulling.lowBoundY;
			inObject.highBoundX = GridCulling.highBoundX;
			inObject.highBoundY = GridCulling.highBoundY;
			if (inObject.isZombie) {
				zombieObjects[grid].Add (inObject);
			} else {
				gridObjects[grid].Add (inObject);
			}
		}
	}
	

	private static int frameCount = 0;
	private static bool asploded = false;
	// cached grid values, last and current
	private static int carGrid = -1;
	private static int camGridForward = -1;
	private static int camGridRight = -1;
	private static int camGridLeft = -1;
	private static int lastCarGrid = -1;
	private static int lastCamGridForward = -1;
	private static int lastCamGridRight = -1;
	private static int lastCamGridLeft = -1;
	private static bool canTick = false;			// reset in fixedupdate based on game state, when we're garage shopping
													// we don't need to update anything if we're not racing
	private static int tickyTick = 0;				// allows zombies to be ticked at different times, to allow AI to leap-frog within a frame
	public static Vector3 horzCamForward = Vector3.forward;
	public static Vector3 horzCamPosition = Vector3.zero;

}
