using UnityEngine;

public class RotateMe : MonoBehaviour
{
    public Vector3 spinnyVec = Vector3.up*4.28f;

    // Update is called once per frame
    void Update()
    {
        transform.localEulerAngles += Time.deltaTime * spinnyVec;
    }
}
