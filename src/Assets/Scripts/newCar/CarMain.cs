/*
 * Publishes whichever instance woke last as CarMain.Instance.
 */
using UnityEngine;

public class CarMain : MonoBehaviour {

	public static CarMain Instance;

	void Awake() {
		Instance = this;
	}
}
