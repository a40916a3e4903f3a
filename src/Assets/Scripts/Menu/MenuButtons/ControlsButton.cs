/*
 * Receives press events, but the handler is empty, so pressing does nothing.
 */
using UnityEngine;

public class ControlsButton : MonoBehaviour
{
	void OnPress(bool state)
	{
	}
}
