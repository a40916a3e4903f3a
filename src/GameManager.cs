/*
 * Keeps one game controller that holds the vehicle choice, score and health, counts down to
 * periodic full-screen adverts and drives scene loading and UI screens. Screens are prefab
 * instances parented under the RootUI instance and kept in a stack, so removeLastPrefab undoes the
 * latest displayPrefab. loadScene clears that stack, shows a loading screen, loads the level, then
 * hands the requested name to loadingCompleteDialogs, a coroutine that picks the next screen by
 * name and can start itself again with another name. Settings go through PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

//
//Core: This is the heart of the game's code. Game logic, 
//playerpref data saving functionality and display/UI prefab stuff all live in this one list of methods.
//

public class GameManager : MonoBehaviour {

	/// <summary>
	/// Seconds left until the next periodic interstitial; Update counts it down and
	/// resetInterstitialTimer sets it back to interstitialDisplayTime.
	/// </summary>
	public static float lastInterstitialDisplayTime = 120f;
	public static float interstitialDisplayTime = 120f; // every 2 minutes

	/// <summary>
	/// Set by the first instance to wake; self is only set later, in Start.
	/// </summary>
	public static GameManager Instance;
	
	public static GameManager self;
	
	public string MoreGames_URL;
	public string Leaderboard_ID;
	public string Analytics_PropertyID;
	public string Analytics_BundleID;
	public string Analytics_AppName;
	public string Analytics_AppVersion;
	
    private float healthTotal;
	
	public bool showPeriodicInterstitials = true;
	public bool showLevelEndInterstitial = true;
	public bool showLevelRetryInterstitial = true;
	public float adWaitTime = 2;
	
	//Game values
	public GameObject RootUI;
			/// <summary>
			/// The instance of RootUI that every other displayed prefab is parented under.
			/// </summary>
			private GameObject _UIContain;
			public GameObject UIContain
			{get {return _UIContain;}
			private set {_UIContain = value;}}
		
	//Prefab Pool
	public GameObject Loading_Prefab;
	public GameObject MainMenu_Prefab;
	public GameObject Controls_Prefab;
	public GameObject MobileHUD_Prefab;
	public GameObject BackScreen_Prefab;
	public GameObject LevelEnd_Prefab;
	public GameObject BonusText_Prefab;
	public GameObject ComboText_Prefab;
	public GameObject ConfirmLevelEnd_Prefab;
	public GameObject VehicleSel_Prefab;
	public GameObject CarSelect_Prefab;
	public GameObject Debug_Prefab;
	public GameObject ConfirmVehicleSelect_Prefab;
	public GameObject Radio_Prefab;
	public GameObject LoadingAd_Prefab;
		
		
	public List<GameObject> availableVehicles = new List<GameObject>();

	/// <summary>
	/// Stack of displayed UI instances, newest last.
	/// </summary>
	private List<GameObject> activeUIPrefabs = new List<GameObject>();
		
		private int _selectedVehicle;
		private string _selectedColour;
		public int selectedVehicle
		{get{return _selectedVehicle;}
		private set {_selectedVehicle = value;}}
		public string selectedColour
		{get {return _selectedColour;}
		private set {_selectedColour = value;}}
		
		private bool _playerInGarage;
		private bool _playerInGame;
		
		
		private int _score;
		private bool _interstitialPending;
		public bool playerInGarage
		{get{return _playerInGarage;}
		set {_playerInGarage = value;}}
		public bool playerInGame
		{get{return _playerInGame;}
		set {_playerInGame = value;}}
		
		public int score
		{get{return _score;}
		private set {_score = value;}}
		
		public bool interstitialPending
		{
			get {return _interstitialPending;}
			set{_interstitialPending = value;}
		}
		
		/// <summary>
		/// Read with default 0 and saved at once on write; used as an index into availableVehicles.
		/// </summary>
		public static int cachedVehicleID {
			get {
				return PlayerPrefs.GetInt ("cached_vehicle_id", 0);
			}
			set {
				PlayerPrefs.SetInt ("cached_vehicle_id",value);
				PlayerPrefs.Save();
			}
		}
		
		
		
	public bool timerEnabled;
	public float levelTime = 120;
	
	public Vector3 spawnPosition = new Vector3(90,1.67914f,-190); //this doesn't seem to play nice with the car suspension :(
	
	public bool healthEnabled;

	public bool stuntsEnabled;
	public bool combosEnabled;

	public bool tutorialEnabled;
	
	public bool useVehicleSelect;
	

	
	public AsyncOperation asyncLoad;

	
	public GameObject AI_Vehicles;
	
	private bool _isRadioOpen;
		
		public bool isRadioOpen {
			get {
				return _isRadioOpen;
			}
			set {
				_isRadioOpen = value;
			}
		}

	/// <summary>
	/// Keeps the first instance only; any later one destroys its own GameObject.
	/// </summary>
	private void Awake(){
		if (!Instance) {
			Instance = this;
		} else {
			DestroyImmediate (gameObject);
		}
	}

	public static GameObject lastCar;

	/// <summary>
	/// Walks all GameObjects from the end, destroying those named PreviewT4M and any with hideFlags
	/// set.
	/// </summary>
	public static void DestroyPreview(){
		GameObject[] all = GameObject.FindObjectsOfType<GameObject> ();
		int num = 0;
		for (int i = all.Length-1; i > -1; i--) {
			if(all[i] != null && all[i].name == "PreviewT4M"){
				DestroyImmediate(all[i]);
			}
			
			// Checked again because the first branch may just have destroyed this object.
			if(all[i] != null && all[i].hideFlags != HideFlags.None){
				DestroyImmediate(all[i]);
			}
		}
		
		Debug.Log("Checked "+num+" objects");
	}
		
	/// <summary>
	/// Counts plays, loads the saved vehicle and colour, shows RootUI and then starts the Initial
	/// dialog chain, which leads to the main menu.
	/// </summary>
	void Start () {
		DestroyPreview ();
		
		self = this;
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		//analytics
		int plays = getIntData("totalplays");
		plays++;
		setIntData("totalplays",plays);
		saveData();
		Instance.Log("This is your "+plays+" play!");
		
		selectedVehicle = getIntData("selectedVehicle");
		selectedColour = getStringData("selectedColour");
		
		// getIntData returns 0 for a missing key, so 0 counts as unset and becomes vehicle 1; an
		// empty colour becomes red.
		selectedVehicle = (selectedVehicle!=0)?selectedVehicle:1;
		selectedColour = (string.IsNullOrEmpty(selectedColour))?"red":selectedColour;
		
		AdHandler.init (false);
		
		interstitialPending = false;
			// Must come before any other displayPrefab, since later prefabs are parented under
			// UIContain.
			displayPrefab(RootUI);
		
		StartCoroutine(loadingCompleteDialogs("Initial"));
	}
	
	public void resetInterstitialTimer(){
		lastInterstitialDisplayTime = interstitialDisplayTime;
	}
	
	bool hasFirstAdPopped;
	
	bool fixedEmergencyLoad;
	
	/// <summary>
	/// Runs the ad countdown only in game, with periodic ads on and an advert allowed; any purchase
	/// turns periodic ads off.
	/// </summary>
	void Update () {
		
		bool isBackScreen = (Backscreen_Manager.Instance != null && Backscreen_Manager.Instance.windowState);
		
		if(IAB_Manager.boughtOneThing()){
			showPeriodicInterstitials = false;
		}
		
		if (playerInGame && showPeriodicInterstitials && StateManager.advertAvailable) {
			
			lastInterstitialDisplayTime -= Time.deltaTime;
			

			// Below 5 s with no interstitial ready, the timer is held at 5 and one load is
			// requested until an ad is next shown.
			if(lastInterstitialDisplayTime < 5 && !AdHandler.interstitialReady){
				lastInterstitialDisplayTime = 5;
				if(!fixedEmergencyLoad){
					fixedEmergencyLoad = true;
					AdHandler.showInterstitial(true);
				}
			}
			
			// Lowest threshold first, and each message shows once per countdown: at 3.5 s only
			// flashed4 is unset below 4, so "Ad in 4..." shows; while held at 5 none fire.
			if(lastInterstitialDisplayTime <= 0 && !flashed0){
				flashed0 = true;
				Instructor.flash("Ad loading...");
			}else if(lastInterstitialDisplayTime < 1 && !flashed1){
				flashed1 = true;
				Instructor.flash("Ad in 1...");
			}else if(lastInterstitialDisplayTime < 2 && !flashed2){
				flashed2 = true;
				Instructor.flash("Ad in 2...");
			}else if(lastInterstitialDisplayTime < 3 && !flashed3){
				flashed3 = true;
				Instructor.flash("Ad in 3...");
			}else if(lastInterstitialDisplayTime < 4 && !flashed4){
				flashed4 = true;
				Instructor.flash("Ad in 4...");
			}
			
			// Resetting the timer here keeps this from starting a second coroutine next frame.
			if(lastInterstitialDisplayTime <= 0 && AdHandler.interstitialReady){
				fixedEmergencyLoad = false;
				resetInterstitialTimer();
				interstitialPending = true;
				StartCoroutine (ShowInterstitial (true));
			}
		}
	}
	
	bool flashed4;
	bool flashed3;
	bool flashed2;
	bool flashed1;
	bool flashed0;
	
	/// <summary>
	/// Optionally covers the screen with a loading prefab, waits 2 s, shows the interstitial if
	/// ready, then after 0.3 s removes the cover and clears the countdown messages.
	/// </summary>
	private IEnumerator ShowInterstitial(bool ShowLoadScreen = false)
    {
		hasFirstAdPopped = true;
		StateManager.advertOpened();
		if(ShowLoadScreen){displayPrefab(LoadingAd_Prefab);}
        yield return new WaitForSeconds(2);
        AdHandler.showInterstitialIfReady();
        interstitialPending = false;
		yield return new WaitForSeconds(0.3f);
		// Pops the newest UI instance, expected to be the loading cover pushed above.
		if(ShowLoadScreen){removeLastPrefab();}
		StateManager.advertClosed();
		
		// Cleared so the next countdown can flash its messages again.
		flashed0 = false;
		flashed1 = false;
		flashed2 = false;
		flashed3 = false;
		flashed4 = false;
		Instructor.flash("");Instructor.flash("");Instructor.flash("");
		Instructor.stopFlashing();
	}
	
	public void Log(string output) {
	}
	
	/// <summary>
	/// Writes without flushing; saveData persists to disk.
	/// </summary>
	public void setStringData(string prefString, string data) {
		if(PlayerPrefs.HasKey(prefString)){
			Instance.Log("Overwriting save data for "+prefString +"..");
		}
		
		PlayerPrefs.SetString(prefString, data);
	}
	
	public void setIntData(string prefString, int data) {
		if(PlayerPrefs.HasKey(prefString)){
			Instance.Log("Overwriting save data for "+prefString +"..");
		}
		
		PlayerPrefs.SetInt(prefString, data);
	}
	
	public void saveData() {
		Instance.Log("Saving data!");
		PlayerPrefs.Save();
	}
	
	public string getStringData(string prefString) {
		if(PlayerPrefs.HasKey(prefString)){
			return PlayerPrefs.GetString(prefString);
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Returns 0 when the key is missing, the same as a stored 0.
	/// </summary>
	public int getIntData(string prefString) {
		if(PlayerPrefs.HasKey(prefString)){
			return PlayerPrefs.GetInt(prefString);
		}
		return 0;
	}
	
	public void increaseScore(int amount){
		score += amount;
	}
	
	public void spawnVehicle(int id){
		Instantiate(Instance.availableVehicles[id]);
	}
	
	//Arguably, we should do this when the game has definitely loaded..
	public void exitVehicleSelect(){
			StartCoroutine(Instance.loadingCompleteDialogs("TheCityControls")); 
	}
	
	public void updateHealth(float value){
		
		if(!healthEnabled){
			return;
		}
		healthTotal = value;
		if (healthTotal <= 0) {
			Screen_Manager.Instance.Screen_LevelEnd();
		}
	}
	
	
	/// <summary>
	/// False unless there is an instance with at least one UI prefab shown and the controls
	/// instance still exists; a destroyed object compares equal to null in Unity.
	/// </summary>
	public bool isControlSelectVisible {
		get {
			if(Instance == null){return false;}
			if(Instance.activeUIPrefabs==null){return false;}
			if(Instance.activeUIPrefabs.Count == 0){return false;}
			return (controlsObject!=null);
		}
	}
		
	/// <summary>
	/// Instantiates and activates the prefab after removing any CarDestroy component from the copy.
	/// RootUI becomes the container; every other prefab is pushed on the stack and sets the UI
	/// library's full-update counters to 10.
	/// </summary>
	public void displayPrefab(GameObject prefab){
		
		GameObject dInstance = Instantiate(prefab) as GameObject;
		
		CarDestroy cd = dInstance.GetComponent<CarDestroy>();
		if(cd!=null)cd.enabled = false;
		if(cd!=null)DestroyImmediate(cd);
		
		dInstance.gameObject.SetActive(true);
		
		if(prefab == Instance.RootUI){
			UIContain = dInstance;
		}else{
			// Assigning parent keeps world scale, so local scale is reset to 1 afterwards.
			dInstance.transform.parent = UIContain.transform;
			dInstance.transform.localScale = new Vector3(1,1,1);		
			activeUIPrefabs.Add(dInstance);
			UIRect.fullUpdateFrames = 10;
			UIPanel.fullUpdateFrames = 10;
			
			if(prefab == Instance.Controls_Prefab){
				controlsObject = dInstance;
			}
		}
	}
	
	/// <summary>
	/// Destroys the newest UI instance and marks the radio closed; with an empty stack it only
	/// logs.
	/// </summary>
	public void removeLastPrefab(){
		int cInt = activeUIPrefabs.Count-1;
		if(cInt>=0){
			DestroyImmediate(activeUIPrefabs[cInt]);
			activeUIPrefabs.RemoveAt(cInt);
			if(isRadioOpen){
				isRadioOpen = false;
			}
		}else{
			Instance.Log ("Attempted to remove last prefab but no UI prefabs were in the scene!");
		}
	}
	
	public void removeAllPrefabs(){
		foreach(GameObject go in activeUIPrefabs){
			DestroyImmediate(go);
		}
		
		if(isRadioOpen){
			isRadioOpen = false;
		}
		
		activeUIPrefabs.Clear();
	}
	

	/// <summary>
	/// Clears all UI even when the name is empty and nothing is loaded.
	/// </summary>
	public void loadScene(string levelName){
		removeAllPrefabs();
		
		if(!string.IsNullOrEmpty(levelName)){
			StartCoroutine (loadSceneRoutine(levelName));
		}else{
			Instance.Log ("Attempted to load invalid scene! ("+levelName+")");
		}
	}
	
	IEnumerator loadSceneRoutine(string levelName){
		
		AdHandler.hideAdvert();
		displayPrefab(Loading_Prefab);
		
		// Two end-of-frame waits let the loading screen draw before a blocking load.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		// Garage and debug names load the main scene, but the original name still goes to
		// loadingCompleteDialogs, so the garage or debug screen shows in the main scene.
		if(levelName == Screen_Manager.SCENE_NAME_GARAGE || levelName == Screen_Manager.SCENE_NAME_DEBUG){
			Application.LoadLevel(Screen_Manager.SCENE_NAME_MAIN);
		}else if(levelName == Screen_Manager.SCENE_NAME_DRIFTCITY || levelName == Screen_Manager.SCENE_NAME_STUNTCITY){
			asyncLoad = Application.LoadLevelAsync(levelName);
			while (!asyncLoad.isDone) {
				yield return asyncLoad;
			}
		}else{
			Application.LoadLevel(levelName);
		}
		
		asyncLoad = null;
		yield return null;
		
		removeAllPrefabs();
		
		//now we have loaded the level, display our main ingame UI
		StartCoroutine(loadingCompleteDialogs(levelName));
	}
	
	
	/// <summary>
	/// Chooses the screen to show for a scene or state name; names not listed do nothing.
	/// </summary>
	public IEnumerator loadingCompleteDialogs(string levelName){
		switch(levelName){
			case "TheCityControls":
				setIntData("selectedVehicle",Instance.selectedVehicle);
				GoogleAnalytics.Instance.LogEvent("Selected Vehicle","Vehicle ID: "+Instance.selectedVehicle);
				// The banner is shown only at 620 pixels wide or more; at 540 the event reports 80
				// pixels of overlap.
				if(Screen.width >= 620){
					AdHandler.showAdvert(true,true); 
				}else{
					GoogleAnalytics.Instance.LogEvent("Banner overlap","Device width was "+Screen.width+" meaning "+(620-Screen.width)+" pixels of the buttons were being overlapped!");
				}
				
				removeAllPrefabs();
				StateManager.carSelectClosed();
				StateManager.controlSelectOpened();
				displayPrefab(Instance.Controls_Prefab);
				break;
					
			case Screen_Manager.SCENE_NAME_DRIFTCITY:
				GoogleAnalytics.Instance.LogScreen("Drift Game");
				// With several vehicles and selection on, the player picks a car; otherwise the
				// cached one spawns and the controls screen follows.
				if(availableVehicles.Count>1 && useVehicleSelect){
					displayPrefab(VehicleSel_Prefab);
				}else{
					spawnAndEnableCar(Instance.availableVehicles[cachedVehicleID]);
					StartCoroutine(Instance.loadingCompleteDialogs("TheCityControls")); 
				}
				
				score = 0;
				
				break;
					
			case Screen_Manager.SCENE_NAME_STUNTCITY:
				GoogleAnalytics.Instance.LogScreen("Stunt Game");
				if(availableVehicles.Count>1 && useVehicleSelect){
					displayPrefab(VehicleSel_Prefab);
				}else{
					spawnAndEnableCar(Instance.availableVehicles[cachedVehicleID]);
					StartCoroutine(Instance.loadingCompleteDialogs("TheCityControls")); 
				}
				
				score = 0;
				
				break;
					
			case Screen_Manager.SCENE_NAME_MAIN:
				GoogleAnalytics.Instance.LogScreen("Menu");
				displayPrefab(MainMenu_Prefab);
				AdHandler.showAdvert(true,true); 
				StateManager.loadingFinished();
				
				break;
				
			case Screen_Manager.SCENE_NAME_GARAGE:
				GoogleAnalytics.Instance.LogScreen("Garage");
				displayPrefab(CarSelect_Prefab);
				
				StateManager.loadingFinished();
				
				break;
				
			case Screen_Manager.SCENE_NAME_DEBUG:
				displayPrefab(Debug_Prefab);
				AdHandler.showAdvert(true,true); 
				
				StateManager.loadingFinished();
				
				break;
				
			case Screen_Manager.SCENE_NAME_LEVELEND:
				// Requests an interstitial, then shows a loading screen until adWaitTime seconds
				// pass or something clears interstitialPending.
				if(showLevelEndInterstitial){AdHandler.showInterstitial(true);
					
					interstitialPending = true;
					
					if(interstitialPending){
						displayPrefab(Loading_Prefab);
						float waitTime = 0;
						
						// A do-while waits at least one frame, even with adWaitTime 0.
						do{
							waitTime += Time.deltaTime;
							yield return null;
						}while(waitTime < adWaitTime && interstitialPending);
					}
					
					removeAllPrefabs();
				}
				GoogleAnalytics.Instance.LogScreen("Level End");
				displayPrefab(LevelEnd_Prefab);
				AdHandler.showAdvert(true,true);
				break;
				
			case "RetryLevel":
				removeAllPrefabs();
				displayPrefab(Instance.Loading_Prefab);
				
				if(showLevelRetryInterstitial){AdHandler.showInterstitial(true);
					
					interstitialPending = true;
					
					if(interstitialPending){
						
						float waitTime = 0;
						
						do{
							waitTime += Time.deltaTime;
							yield return null;
						}while(waitTime < adWaitTime && interstitialPending);
					}
				}
				Screen_Manager.Instance.Screen_MainGame(false);
				break;
				
			case "Initial":
				removeAllPrefabs();
				
				StartCoroutine(loadingCompleteDialogs(Screen_Manager.SCENE_NAME_MAIN)); 
				break;
		}
		yield return true;
	}
	
public void carChanged(){
	// Ensures at least 10 s before the next periodic ad: 4 becomes 10, 60 is left as is.
	if(lastInterstitialDisplayTime < 10){
		lastInterstitialDisplayTime = 10;
	}
}

	/// <summary>
	/// Records the new car in lastCar and removes CarDestroy from it before activating it.
	/// </summary>
	public static void spawnAndEnableCar(GameObject go){
		GameObject last = (GameObject)Instantiate(go);

		GameManager.lastCar = last;
		
		CarDestroy cd = last.GetComponent<CarDestroy>();
		if(cd!=null)cd.enabled = false;
		if(cd!=null)DestroyImmediate(cd);
		
		last.SetActive(true);
	}
	
	[HideInInspector]
	private GameObject controlsObject; //HACK. Not the best way to do this, it'll break if we load two different control storage prefabs.
	
	public void selectVehicle(int vehicleID){
		// IDs above availableVehicles.Count are ignored; the choice is saved when the controls
		// screen opens.
		if(vehicleID<= availableVehicles.Count){
			selectedVehicle = vehicleID;
		}
	}
	
	public void selectColour(string colour){
		selectedColour = colour;
	}
	
	/// <summary>
	/// Sorts the screen by width in density-independent units, taking 160 dpi when no density is
	/// reported.
	/// </summary>
	public static int getScreenSize(){
		float density = JarLoader.GetDensity ();
		
		float dWidth = Screen.width;
		
		if(density <= 0){
			density = 160;
		}
		
		// At 320 dpi the thresholds are 1476 and 956 pixels, so a 1200-pixel screen returns 1;
		// below the lower bound it still returns 1.
		if(dWidth >= (738f * (density/160))){
			return 2;
		} else if (dWidth >= (478f * (density/160))){
			return 1;
		} else { 
			Debug.Log ("Screen too small! Displaying anyway..");
			return 1;
		} // it's too small, UI likely to lose some buttons
	}
}
