using UnityEngine;

// sits on each vehicle template; GameManager/CarDisplay remove it from every copy
// before activating it, so what this destroys is the template itself.
public class CarDestroy : MonoBehaviour {

	void Start() {
		Destroy(gameObject);
	}
}
