/*
 * A ring that registers a ring stunt and deactivates itself when a Player-tagged object passes
 * through.
 */
using UnityEngine;

public class Ring_Handler : MonoBehaviour {


    void OnTriggerEnter(Collider CollisionObj)
    {
        if (CollisionObj.gameObject.tag == "Player")
        {

            Combo_Handler.Instance.stuntRegister("ring", 0);
            gameObject.SetActive(false);
        }
    }
}
