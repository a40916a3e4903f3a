/*
 * Shows subObject only while the car numbered myCarID is still locked, checking once in Start and
 * then once every 50 physics ticks.
 */
using UnityEngine;

public class ClickyUnlocky : MonoBehaviour {
    int overCount;
    public int myCarID;
    public GameObject subObject;
    bool lastEnabled;
    // Use this for initialization
    void Start() {
        doUpdate();
    }

    // Update is called once per frame
    void FixedUpdate() {
        // overCount cycles through 0 to 49, so the check runs on the first tick of each 50.
        if (overCount == 0) doUpdate();
        overCount++;
        if (overCount == 50) overCount = 0;
    }

    void doUpdate() {
        bool loaded = Instructor.carUnlocked(myCarID);
        subObject.gameObject.SetActive(!loaded);
        lastEnabled = loaded;
    }
}
