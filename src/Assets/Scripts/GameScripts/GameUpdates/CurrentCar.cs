using UnityEngine;

public class CurrentCar : MonoBehaviour {
	
	
	// Use this for initialization
	void Start () {
	
	}
}
