using UnityEngine;

public class GarageCamera : MonoBehaviour {

	public static GarageCamera self;

	// Use this for initialization
	void Start () {
		self = this;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
