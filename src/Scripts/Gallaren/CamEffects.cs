/*
 * Handles camera field of view and distance culling. Renderers registered in a shared static list
 * are enabled only within a fixed squared distance of this camera, and a tenth of the list is
 * checked per physics tick. Each frame the field of view eases toward 20 degrees above the
 * camera's starting value while the player has boost time left, and back to the start value
 * otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public class CamEffects : MonoBehaviour {
    public static CamEffects self;
    static float defaultFOV = 50f;
    static float FOVMax = 20f;
    public static Camera _currentCamera;

    public float FOVTime = 1f;
    static float targetFOV = 50f;
    int tickCounter = 0;

    /// <summary>
    /// Compared against a squared distance, so this is a 200-unit radius.
    /// </summary>
    float maxDist = 40000f;
    public static List<Renderer> drawies = new List<Renderer>();
    /// <summary>
    /// Assigning a camera records its current field of view as the default and sets the maximum to
    /// default plus 20.
    /// </summary>
    public static Camera currentCamera {
        set {
            defaultFOV = value.fieldOfView;
            FOVMax = defaultFOV + 20f;
            _currentCamera = value;
            setDrawDistance();
        }
        get {return _currentCamera;}
    }

    static void clearLODList() {
        for (int i=0;i<drawies.Count;i++) {
            drawies[i] = null;
        }
        drawies = new List<Renderer>();
    }

    public static void registerObject(Renderer inRend) {
        if (drawies.IndexOf(inRend) > -1) {
            Debug.Log("LOD dupe:");
            Debug.Log(inRend.gameObject);
        }
        drawies.Add(inRend);
    }

    void Awake() {
        clearLODList();
    }

    public bool doCull = true;
    void Start() {
        self = this;
        currentCamera = camera;
        Billboarder.currentCamera = camera;
    }

    void FixedUpdate() {

        for (int i=0;i<drawies.Count;i++) {
            // Round-robin: tick k checks indices k, k+10, k+20 and so on, so each renderer is
            // checked once per 10 ticks.
            if (i%10 == tickCounter) {

                if (drawies[i] != null) {
                    float dif = (drawies[i].transform.position - transform.position).sqrMagnitude;
                    if (dif < maxDist) {
                        drawies[i].enabled = true;
                    } else {
                        drawies[i].enabled = false;
                    }
                } else {
                    // Destroyed renderers compare equal to null in Unity and are dropped from the
                    // list.
                    if (i <drawies.Count) drawies.RemoveAt(i);
                }
            }
        }
        tickCounter++;
        if (tickCounter >= 10) tickCounter =0;
    }

    public static void setDrawDistance() {
    }
    void Update() {
        if (currentCamera != null) {
            if (Motorcycle_Controller.self != null && GameManager.Instance != null && GameManager.Instance.playerInGame) {
                if (Motorcycle_Controller.self.boostTime > 0) {
                    targetFOV = FOVMax;
                } else targetFOV = defaultFOV;
                // Eases by a fraction of the gap each frame, scaled by FOVTime. A gap of 20 with
                // dt 0.02 and FOVTime 1 adds 0.4 degrees.
                currentCamera.fieldOfView += (targetFOV - currentCamera.fieldOfView) * Time.deltaTime * FOVTime;
            } else {
                currentCamera.fieldOfView = defaultFOV;
            }
        }
    }
}
