/*
 * Launches the player's vehicle when a collider whose name lacks "wheel" enters the trigger.
 * OnTriggerEnter sets the body's velocity to forcedExitSpeed along a chosen direction, clears its
 * spin and starts a one-second regenerating state. Tick, driven by FixedUpdate, slides the flipper
 * forward from _startPos during that second and snaps it back when the state returns to ready.
 * ResetObject restores the ready state and the start position.
 */
using UnityEngine;

public class CFlipper : CObject {
    public enum CollectableState{state_ready, state_regenerating, state_null};

    public const float TARG_SCALE = 1.5f;
    const float maxExtensionDistance = 2.0f;
    CollectableState state;

    public GameObject targetObject;
    float resetTime;
    public float launchAngle;
    public float forcedExitSpeed;
	public bool isHinged = true;
	
	float extensionDistance;
	float lastExtensionDistance;
	public AudioSource myClip;
    public bool fixVehiclePosition;
	
    public override void Start() {
        base.Start();
    }

    void FixedUpdate() {
        Tick();
    }

    void OnTriggerEnter(Collider obj) {
        // The ready check blocks retriggering until Tick resets the state after resetTime.
        if (state == CollectableState.state_ready && obj.name.IndexOf("wheel") == -1) {
			state = CollectableState.state_regenerating;
            resetTime = Time.time+1f;
            // Moves the player car onto the flipper's forward axis while keeping its current
            // distance from the flipper.
            if (fixVehiclePosition) {
                float dist = (transform.position - Motorcycle_Controller.playerCar.transform.position).magnitude;
                Motorcycle_Controller.playerCar.transform.position = transform.position + transform.forward*dist;
            }

            // Direction priority: toward targetObject if set; otherwise transform.forward when
            // launchAngle is 0; otherwise launchAngle in degrees in the XY plane, so 90 gives
            // roughly (0,1,0).
            vector_from_angle = new Vector3(Mathf.Cos(Mathf.Deg2Rad*launchAngle), Mathf.Sin(Mathf.Deg2Rad*launchAngle), 0f);
            if (targetObject != null) {
                vector_from_angle = (targetObject.transform.position - Motorcycle_Controller.self.body.transform.position).normalized;
            } else if (launchAngle == 0f) {
                vector_from_angle = transform.forward;
            }
            Motorcycle_Controller.self.body.velocity = vector_from_angle * forcedExitSpeed;
            Motorcycle_Controller.self.body.angularVelocity = Vector3.zero;

            if (myClip != null ) { myClip.Play();}
        }
    }
    public override void Tick() {
        base.Tick();
		if (state == CollectableState.state_regenerating) {
            if (reapply_heading_on_next_frame) {
                reapply_heading_on_next_frame = false;
                Motorcycle_Controller.self.body.velocity = vector_from_angle * forcedExitSpeed;
                Motorcycle_Controller.self.body.angularVelocity = Vector3.zero;
            }
            // Closes a quarter of the remaining gap per tick, so the extension goes 0, 0.5, 0.875
            // and on toward 2.
            extensionDistance += (maxExtensionDistance - extensionDistance) / 4f;
            if (Time.time > resetTime) {
                state = CollectableState.state_ready;
                extensionDistance = 0f;
            }
        }
		// The transform moves only when the extension changed, so a resting flipper is not
		// repositioned every tick.
		if (extensionDistance != lastExtensionDistance) {
			transform.position = _startPos + transform.forward*extensionDistance;
		}
		lastExtensionDistance = extensionDistance;
    }

    public override void ResetObject() {
        base.ResetObject();
        state = CollectableState.state_ready;
		transform.position = _startPos;
        extensionDistance = 0f;
    }

    bool reapply_heading_on_next_frame = false;
    Vector3 vector_from_angle = new Vector3(0f, 0f, 0f);
}
