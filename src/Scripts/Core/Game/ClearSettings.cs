/*
 * Each frame checks the static forceClear flag; once some other code sets it, this calls two
 * DebugLogger hooks, deletes every PlayerPrefs key, saves the empty store and quits.
 */
using UnityEngine;

public class ClearSettings : MonoBehaviour {
    public static bool forceClear;
    GameObject uiroot;
    public static bool inScreenieMode;
    
    static int lastLOD = 0;

    void Start() {
    }

    // Update is called once per frame
    void Update() {
        if (forceClear) {
            DebugLogger.forceOpen();
            DebugLogger.forceHideCameras();
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
            Debug.Log("Settings cleared...");
            Application.Quit();
        }
    }
}
