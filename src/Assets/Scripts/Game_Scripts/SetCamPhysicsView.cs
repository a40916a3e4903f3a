/*
 * Limits the camera's cull distance for the Physics layer to 100 units by writing the modified
 * array back.
 */
using UnityEngine;

public class SetCamPhysicsView : MonoBehaviour {
    public Camera SelfCamera;

    void Awake()
    {
		float[] distances = SelfCamera.layerCullDistances;
        distances[LayerMask.NameToLayer("Physics")] = 100;
        SelfCamera.layerCullDistances = distances;
    }
}
