/*
 * Static object pool keyed by resource name. make hands out a pooled or freshly loaded instance,
 * and unMake queues an instance to be returned. Update later either parks each queued instance
 * inactive under a holder object or destroys it. Each name in pooledNames owns the list at the
 * same index in pooledObjects, and element 0 of that list stays as an inactive template. disableMe
 * replaces every instance with an empty GameObject.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolManager : MonoBehaviour
{
    public static PoolManager self;
    public static GameObject poolHolder;
    public static List<string> pooledNames;
    public static bool disableMe = false;

    /// <summary>
    /// Objects queued by unMake are returned only in Update, so a caller can unMake itself during
    /// its own Update.
    /// </summary>
    static List<GameObject> waitingList = new List<GameObject>();

    public static bool useCache = true;
    public static List<List<GameObject>> pooledObjects = new List <List<GameObject>>();
    /// <summary>
    /// Capacity per name, counting the template; at 1, make always clones the template and
    /// killGameObject always destroys returned objects.
    /// </summary>
    public static int poolMax = 1;
    public static GameObject foop;
    static bool didInit = false;

    void Start()
    {
        self = this;
        // clearPools runs while didInit still holds its earlier value, so pools from a previous
        // scene are destroyed before didInit is reset.
        clearPools();
        didInit = false;
        init();
    }

	public static void unMake(GameObject inObject) {
		// Duplicates are ignored, so repeated calls for the same object before the next Update
		// queue it only once.
		if(!waitingList.Contains(inObject)) {
			waitingList.Add(inObject);
		}	
	}

	void Update() {
		// Entries destroyed since being queued compare equal to null and are skipped.
		foreach(GameObject g in waitingList) {
			if(g!=null) {
				killGameObject(g);
			}
		}
		// Every entry is cleared after processing, including skipped ones.
		for(int i = waitingList.Count-1;i>-1;i--) {
			waitingList.RemoveAt(i);
		}
	}

    public static void init()
    {
        if (!disableMe)
        {
            // Pools are built only when no holder exists; Unity's null comparison also treats a
            // destroyed holder as missing.
            if (poolHolder == null)
            {
                poolHolder = new GameObject();
                poolHolder.transform.localPosition = new Vector3(0, 0, 0);
                poolHolder.name = "OUTILS_1POOL_HOLDER";

                makePools();
                didInit = true;
            }
        }
        else
        {
            Debug.Log("Pool Manager is disabled");
        }
    }

	public static void cleanup() {
		clearPools();
	}



    public static void clearPools()
    {
        // Before the first build there is nothing to clear.
        if (!didInit)
        {
            return;
        }
        if (pooledObjects == null) return;
        if (!disableMe)
        {
            // Each inner list is drained front to back and its objects destroyed, then the list
            // itself is removed; pooledNames is left unchanged.
            while (pooledObjects.Count > 0)
            {
                if (pooledObjects[0] != null)
                {
                    while (pooledObjects[0].Count > 0)
                    {
                        if (pooledObjects[0][0] != null)
                        {
                            DestroyImmediate(pooledObjects[0][0]);
                        }
                        pooledObjects[0].RemoveAt(0);
                    }
                }
                pooledObjects.RemoveAt(0);
            }
        }
    }

    public static void makePools()
    {
        if (!disableMe)
        {
            clearPools();
            if (useCache)
            {
                GameObject copy;
                // The order of pooledNames sets each name's slot in pooledObjects, so both lists
                // must be filled in the same order.
                pooledNames = new List<string>();

                pooledNames.Add("puff_source");
                pooledNames.Add("puff_source_red");
                pooledNames.Add("puff_source_water");
                pooledNames.Add("puff_source_mud");

                pooledNames.Add("wheel_4_collected");
                pooledNames.Add("wheel_4_new");
                pooledNames.Add("wheel_3_collected");
                pooledNames.Add("wheel_3_new");
                pooledNames.Add("wheel_2_collected");
                pooledNames.Add("wheel_2_new");
                pooledNames.Add("wheel_1_collected");
                pooledNames.Add("wheel_1_new");
                pooledNames.Add("wheel_0_collected");
                pooledNames.Add("wheel_0_new");
                pooledNames.Add("cone_source");
                pooledNames.Add("mine_source");
                
                for (int i = 0; i < pooledNames.Count; i++)
                {
                    pooledObjects.Add(new List<GameObject>());
                }
				
                for (int i = 0; i < pooledNames.Count; i++)
                {
                    for (int j = 0; j < poolMax; j++)
                    {
                        pooledObjects[i].Add( copy = inst(pooledNames[i]));
                        copy.transform.parent = poolHolder.transform;
                        copy.name.Replace("_POOL", string.Empty).Replace("(Clone)", string.Empty).Replace("_REPOOL", string.Empty);
                        // The _POOL suffix marks the template; make and killGameObject strip it
                        // when matching names.
                        copy.name += "_POOL";
                        copy.SetActive(false);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Returns an active instance for a resource name and sends PoolStart to it; names outside
    /// pooledNames, or any name when pooling is off, are loaded fresh.
    /// </summary>
    public static GameObject make(string inString)
    {
      
        GameObject made = null;
        
        if (!disableMe)
        {
            
            // A null pooledNames also enters this branch, but it then fails the check below and
            // falls back to a fresh load.
            if (pooledNames == null || pooledNames.IndexOf(inString) > -1)
            {
              
                if (useCache && pooledNames != null && pooledNames.Count > 0 && pooledObjects != null && pooledObjects.Count > 0)
                {

                    int ind = pooledNames.IndexOf(inString);
                    if (pooledObjects[ind].Count > 0 && pooledObjects[ind][0] != null)
                    {
                        GameObject pooled;
                        // Index 0 stays as the template: with two or more entries the one at index
                        // 1 is handed out and removed, and with only the template a clone is made,
                        // so at poolMax 1 every call clones.
                        if (pooledObjects[ind].Count > 1)
                        {
                            pooled = pooledObjects[ind][1];
                            pooledObjects[ind].Remove(pooled);
                        }
                        else
                        {
                            pooled = (GameObject)Instantiate(pooledObjects[ind][0]);
                        }
                        if (pooled != null)
                        {

                            // Stripping the markers restores the bare resource name that
                            // killGameObject looks up, e.g. puff_source(Clone)_POOL(Clone) becomes
                            // puff_source.
                            pooled.name = pooled.name.Replace("_POOL", string.Empty).Replace("(Clone)", string.Empty).Replace("_REPOOL", string.Empty) ;
                           
                            pooled.SetActive(true);
                            pooled.transform.parent = null;

                            // resetPoolable runs before PoolStart is sent below, and only on this
                            // pooled path, not on fresh loads.
                            if (pooled.GetComponent<Poolable>())
                            {
                                pooled.GetComponent<Poolable>().resetPoolable();
                            }


                        

                            made = pooled;
                        }
                        else
                        {
                            made = inst(inString);
                            Debug.Log("handled a null reference due to fast restart");
                        }

                    }
                    else
                    {
                        // An empty list or a destroyed template falls back to loading from
                        // Resources.
                        made = inst(inString);
                    }   
                }
                else
                {
                    made = inst(inString);
                }
            }
            else
            {

                made = inst(inString);


            }
        }
        else
        {
            // With pooling disabled, inst ignores the name and returns an empty GameObject.
            made = inst("null");
        }
        
        if (made != null)
        {
            made.SetActive(true);
            made.SendMessage("PoolStart",true,SendMessageOptions.DontRequireReceiver);
        }

        return made;
    }


    public static GameObject inst(string inString)
    {
        if (!disableMe)
        {
         
            // Resources.Load returns null for an unknown name, which Instantiate does not accept.
            return (GameObject)Instantiate(Resources.Load(inString, typeof(GameObject)));
           
        }
        else
        {
            return new GameObject("PoolManager is Disabled");
        }


    }

    public static void killGameObject(GameObject inObj,bool childrenOnly = false) {
        if (inObj != null)
        {
            // Names are normalized the same way as in make, so a returned clone matches its
            // pooledNames entry.
            string checkString = inObj.name.Replace("_POOL", string.Empty).Replace("(Clone)", string.Empty).Replace("_REPOOL", string.Empty);
            int ind = pooledNames == null ? -1 : pooledNames.IndexOf(checkString);
            // Unknown names, and names whose pool list has been cleared, are destroyed
            // immediately.
            if (ind <= -1 || ind >= pooledObjects.Count)
            {
              
                DestroyImmediate(inObj);
            }
            else
            {

                // Objects already in their pool list, including the template, are left untouched.
                if (pooledObjects[ind].IndexOf(inObj) == -1)
                {
                    int numGroupMembers = pooledObjects[ind].Count;
                    // The count includes the template, so with poolMax 3 and one spare stored, one
                    // more object is parked and any later ones are destroyed.
                    if (numGroupMembers < poolMax ) {
                        pooledObjects[ind].Add(inObj);  
                        inObj.SetActive(false);
                        inObj.transform.parent = poolHolder.transform;
                        // make strips _REPOOL again when the object is reused.
                        inObj.name += "_REPOOL";
                    }
                    else
                    {
                        DestroyImmediate(inObj);
                    }
                }
            }
        }
        else {
            Debug.Log("PoolManager::KillGameObject - passed a null object");
        }
    }
}
