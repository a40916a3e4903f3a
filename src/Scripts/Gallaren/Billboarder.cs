/*
 * Holds a single Camera reference shared through a static field.
 */
using UnityEngine;

public class Billboarder : MonoBehaviour {

	public static Camera currentCamera;
}
