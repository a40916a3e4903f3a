/*
 * On click, sends myString to the target's buttonPressed handler, or myInt to its setCar handler
 * when useString is off.
 */
using UnityEngine;

public class ClickSendString : MonoBehaviour {
    public GameObject targetObject;
    public int myInt;
    public string myString = "btn_blah";
    public bool useString = true;
    public void OnClick() {
        if (useString) {
            targetObject.SendMessage("buttonPressed", myString);
        } else {
            targetObject.SendMessage("setCar", myInt);
        }
    }
}
