/*
 * Removes its whole GameObject as soon as it starts.
 */
using UnityEngine;

public class EditorOnly : MonoBehaviour
{
	private void Start()
	{
		DestroyImmediate(this.gameObject);
	}
}
