/*
 * Registers this object's renderer with CamEffects if present, then removes itself.
 */
using UnityEngine;

public class Drawy : MonoBehaviour
{
	void Start()
	{
		
		if(renderer!=null)
		{
			CamEffects.registerObject(renderer);
		}
		
		Destroy(this);
	}
}
