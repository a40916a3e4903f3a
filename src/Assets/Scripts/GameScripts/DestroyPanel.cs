/*
 * Counts physics steps and, on the 25th, removes this object's UIPanel and itself.
 */
using UnityEngine;

public class DestroyPanel : MonoBehaviour {

	int fc = 0;
	private void FixedUpdate() {
		fc ++;
		if (fc == 25) {
			UIPanel panel = GetComponent<UIPanel>();
			DestroyImmediate(panel);
			DestroyImmediate(this);
		} 
	}
}
