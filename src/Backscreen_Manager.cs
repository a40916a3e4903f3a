/*
 * Publishes whichever instance woke last as Instance, with a public windowState flag.
 */
using UnityEngine;

public class Backscreen_Manager : MonoBehaviour {

	public static Backscreen_Manager Instance;

	public bool windowState;

	void Awake() {
		Instance = this;
	}
}
