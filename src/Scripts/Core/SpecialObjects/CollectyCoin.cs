/*
 * Tracks collectible items in five groups, saving each item's collected flag in PlayerPrefs under
 * its myName. In stunt mode each item swaps itself for a pooled visual, in a collected or new
 * variant, placed under a shared generated parent, and then disables itself. On trigger it records
 * the item, raises the group's saved count and flashes a "Killed!" message with the collected and
 * total counts. Totals are cached from a scan of the scene's instances. Collected counts come from
 * a scan of saved flags that reruns whenever cacheDirty is set.
 */
using UnityEngine;

public class CollectyCoin : MonoBehaviour {

    public bool hasReloaded;

    /// <summary>
    /// myGroup values 1 to 4 have their own slots; any other value, including 0, counts in the
    /// unsuffixed slot.
    /// </summary>
    static bool checkedAllCoins = false;
    static int _numCoinsCache = 0;
    static int _numCoinsCache1 = 0;
    static int _numCoinsCache2 = 0;
    static int _numCoinsCache3 = 0;
    static int _numCoinsCache4 = 0;

    public static bool cacheDirty = true;
    static int cachedVal = 0;
    static int cachedVal1 = 0;
    static int cachedVal2 = 0;
    static int cachedVal3 = 0;
    static int cachedVal4 = 0;

    [HideInInspector]
    public bool alreadyCollected = false;
    public GameObject subObject;
    public static Transform _nosParent;

    public string myName = "unset";
    public int myGroup = 0;
    /// <summary>
    /// Adds one to the group's current collected count, saves it to the persisted cache and logs it
    /// to analytics. cacheDirty makes the next getNumCollectedCoins rescan.
    /// </summary>
    public static void addCoin(int inGroup = 0) {
        int currentNumCollectedCoins = getNumCollectedCoins(inGroup);
        currentNumCollectedCoins++;
        setHighestNosCache(inGroup, currentNumCollectedCoins);
        GoogleAnalytics.Instance.LogEvent("Unlocks_Group"+inGroup, "Items Collected : " + currentNumCollectedCoins);
        cacheDirty = true;
    }

    public static int getNumCoins(int inGroup=0) {
        // Rescans when nothing has been scanned yet or the default-group total is zero, so a scene
        // with no default-group items rescans on every call.
        if (!checkedAllCoins || _numCoinsCache == 0) {
            checkedAllCoins = true;
            _numCoinsCache = 0;
            _numCoinsCache1 = 0;
            _numCoinsCache2 = 0;
            _numCoinsCache3 = 0;
            _numCoinsCache4 = 0;
            CollectyCoin[] coins;
            coins = FindObjectsOfType<CollectyCoin>();
            foreach(CollectyCoin co in coins){
                switch(co.myGroup){
                default: _numCoinsCache++; break;
                case 1: _numCoinsCache1++; break;
                case 2: _numCoinsCache2++; break;
                case 3: _numCoinsCache3++; break;
                case 4: _numCoinsCache4++; break;
                }
            }
        }
        switch (inGroup) {
        default: return _numCoinsCache;
        case 1: return _numCoinsCache1;
        case 2: return _numCoinsCache2;
        case 3: return _numCoinsCache3;
        case 4: return _numCoinsCache4;
        }

    }

    /// <summary>
    /// When dirty, counts per group the scene items whose saved flag is positive. If at least one
    /// default-group item is collected, all five counts overwrite the persisted cache.
    /// </summary>
    public static int getNumCollectedCoins(int inGroup=0) {
        if (cacheDirty) {
            cachedVal = 0;
            cachedVal1 = 0;
            cachedVal2 = 0;
            cachedVal3 = 0;
            cachedVal4 = 0;
            CollectyCoin[] coins;
            coins = FindObjectsOfType<CollectyCoin>();
            foreach(CollectyCoin co in coins){
                if (PlayerPrefs.GetInt("collected_coin_release_"+co.myName, 0) > 0){
                    switch(co.myGroup){
                    default: cachedVal++; break;
                    case 1: cachedVal1++; break;
                    case 2: cachedVal2++; break;
                    case 3: cachedVal3++; break;
                    case 4: cachedVal4++; break;
                    }
                }
            }
            if (cachedVal > 0) {
                setHighestNosCache(0, cachedVal);
                setHighestNosCache(1, cachedVal1);
                setHighestNosCache(2, cachedVal2);
                setHighestNosCache(3, cachedVal3);
                setHighestNosCache(4, cachedVal4);
            }
            cacheDirty = false;
        }
        // When the default group counts zero, all five cached values are replaced by the persisted
        // ones. For example, a saved 7 with no such items in the scene returns 7.
        if (cachedVal == 0) getHighestNosCache(0);
        switch (inGroup) {
        default: return cachedVal;
        case 1: return cachedVal1;
        case 2: return cachedVal2;
        case 3: return cachedVal3;
        case 4: return cachedVal4;
        }

    }

    static int getHighestNosCache(int inGroup) {
        cachedVal = PlayerPrefs.GetInt("highest_nos_cache",0);
        cachedVal1 = PlayerPrefs.GetInt("highest_nos_cache1",0);
        cachedVal2 = PlayerPrefs.GetInt("highest_nos_cache2",0);
        cachedVal3 = PlayerPrefs.GetInt("highest_nos_cache3",0);
        cachedVal4 = PlayerPrefs.GetInt("highest_nos_cache4",0);
        switch (inGroup) {
        default: return cachedVal;
        case 1: return cachedVal1;
        case 2: return cachedVal2;
        case 3: return cachedVal3;
        case 4: return cachedVal4;
        }
    }

    /// <summary>
    /// Writes and saves at once; any group outside 1 to 4 goes to the unsuffixed key.
    /// </summary>
    public static void setHighestNosCache(int inGroup, int inVal) {
        switch (inGroup) {
        default: PlayerPrefs.SetInt("highest_nos_cache", inVal); break;
        case 1: PlayerPrefs.SetInt("highest_nos_cache1", inVal); break;
        case 2: PlayerPrefs.SetInt("highest_nos_cache2", inVal); break;
        case 3: PlayerPrefs.SetInt("highest_nos_cache3", inVal); break;
        case 4: PlayerPrefs.SetInt("highest_nos_cache4", inVal); break;
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Lazily creates a root-level GameObject as the parent of all spawned item visuals, and makes
    /// a new one if it has been destroyed.
    /// </summary>
    public static Transform nosParent {
        get {
            if (_nosParent == null) {
                GameObject parentObject = new GameObject("!_NOSParent");
                _nosParent = parentObject.transform;
                _nosParent.localPosition = Vector3.zero;
                _nosParent.localRotation = Quaternion.identity;
            }
            return _nosParent;
        }
    }

    void Start() {
        if (Screen_Manager.currentlyStunt) {
            despawnRespawn();
        }
    }

    /// <summary>
    /// Reads the saved flag, returns any previous visual to the pool, then spawns the matching
    /// variant one unit above the item. It destroys this object's collider and disables the script.
    /// A CZombie on the visual gets the group, a name and a back-reference to this item; an already
    /// collected item calls setKnockout(false) on it.
    /// </summary>
    public void despawnRespawn() {
        alreadyCollected = PlayerPrefs.GetInt("collected_coin_release_" + myName, 0) > 0;
        if (subObject != null) PoolManager.unMake(subObject);
        subObject = PoolManager.make("wheel_0" + (alreadyCollected ? "_collected" : "_new"));
        subObject.transform.parent = nosParent;
        subObject.transform.position = transform.position + Vector3.up;
        subObject.transform.localEulerAngles = Vector3.zero;
        Destroy(collider);
        enabled=false;
        myZombie = subObject.GetComponent<CZombie>();
        if (myZombie != null ) {
            myZombie.myGroup = myGroup;
            myZombie.name = "Zombie_Group_"+myGroup+"_woo!";
            myZombie.triggerObject = this;
            if (alreadyCollected) myZombie.setKnockout(false);
        }
    }

    private CZombie myZombie;
    public static string[] typeNames = new string[] {"Zombies", "Red Bosses", "Blah Bosses", "Blue Bosses", "Spare Bosses"};
    static bool updatedNames = false;
    /// <summary>
    /// Colors the boss names only once, so later calls don't wrap the colored strings again.
    /// </summary>
    public static void updateNames() {
        if (!updatedNames) {
            updatedNames = true;
            typeNames[1] = TT.red(typeNames[1]);
            typeNames[2] = TT.green(typeNames[2]);
            typeNames[3] = TT.realBlue(typeNames[3]);
            typeNames[4] = TT.white(typeNames[4]);
        }
    }
    public void OnTriggerEnter(Collider coll) {
        updateNames();
        // Default-group items react only once. Items in other groups still flash the message on
        // later contacts, but only the first contact counts them.
        if (alreadyCollected && myGroup == 0) return;
        if (Motorcycle_Controller.playerCar != null ) {
            bool wasCollected = alreadyCollected;
            alreadyCollected = true;
            PlayerPrefs.SetInt("collected_coin_release_" + myName, 1);
            PlayerPrefs.Save();
            if (!wasCollected) {
                addCoin(myGroup);
                Instructor.forceCheck();
                if (myZombie != null) {
                    Puff.makeManyPuffs(myZombie.transform.position+Vector3.up*0.5f, true);
                }
            }
            Instructor.flash(" ", false, false);
            Instructor.flash( typeNames[myGroup]+ TT.white(" Killed!"), false, false);
            // addCoin has set cacheDirty and the flag was saved above, so this rescan already
            // includes the current item.
            Instructor.flash("  " + TT.blue(""+getNumCollectedCoins(myGroup)) + TT.white(" of " ) + TT.blue("" + getNumCoins(myGroup)), false, false);
            if (!wasCollected && myZombie != null) {
                myZombie.setKnockout(true);
            }
        }
    }
}
