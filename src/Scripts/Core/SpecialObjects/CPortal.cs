/*
 * Teleports the player between paired portals. On trigger, a start portal moves the vehicle body
 * to its target's position and rotation, sets the exit velocity, and hands the cached heading and
 * velocity to the target. The target is kept at zero scale the rest of the time. It re-applies
 * that heading and velocity for up to rotation_enforce_frames ticks and grows toward TARG_SCALE,
 * then hides again. The start portal waits one second before it is ready again. Both sides advance
 * in Tick, which FixedUpdate drives.
 */
using UnityEngine;

public class CPortal : CObject {
    public enum CollectableState {
        state_ready, state_regenerating, state_null
    };

    public const float TARG_SCALE = 1.5f;
    public const int rotation_enforce_frames = 10;

    public bool isStart;
    public CPortal target;
    float resetTime;
    CollectableState state;
    float outScale;
    public float boostTime = 1.0f;
    public float boostMultiplier = 1.0f;
    public float forcedExitSpeed;
    public float minimum_forcedExitSpeed;
    public AudioSource mySource;
    public int reapply_frames = -1;

    bool reapply_heading_on_next_frame = false;
    Vector3 cachedVelocity = Vector3.zero;
    Vector3 cachedAngle = Vector3.zero;

    public override void Start() {
        base.Start();
        // Exit portals start invisible and appear only while they animate after a teleport.
        if (!isStart) {
            hidePortal();
        }
    }

    void FixedUpdate() {
        Tick();
    }

    void OnTriggerEnter(Collider obj) {
        if (isStart) {
            if (state == CollectableState.state_ready) {
                state = CollectableState.state_regenerating;
                resetTime = Time.time+1f;

                Motorcycle_Controller.self.body.transform.position = target.transform.position;
                cachedAngle = target.transform.eulerAngles;
                Motorcycle_Controller.self.body.transform.eulerAngles = cachedAngle;
                float speed = Motorcycle_Controller.self.body.velocity.magnitude;
                // Exit speed is the target's forcedExitSpeed if that is nonzero. Otherwise it is
                // the current speed, raised to minimum_forcedExitSpeed when below it: speed 5 with
                // a minimum of 8 leaves at 8, and speed 12 leaves at 12.
                if (target.forcedExitSpeed != 0f) {
                    cachedVelocity = target.transform.forward * target.forcedExitSpeed;
                } else {
                    if (target.minimum_forcedExitSpeed != 0f && speed < target.minimum_forcedExitSpeed) {
                        cachedVelocity = target.transform.forward * target.minimum_forcedExitSpeed;
                    } else {
                        cachedVelocity = target.transform.forward * speed;
                    }
                }
                Motorcycle_Controller.self.body.velocity = cachedVelocity;
                Motorcycle_Controller.self.body.angularVelocity = Vector3.zero;
                target.animate();


                // Both values must be nonzero, but only boostTime is copied to the player car.
                if (target.boostTime != 0f && target.boostMultiplier != 0f) {
                    Motorcycle_Controller.playerCar.boostTime = target.boostTime;
                }

                // Hands the cached rotation and velocity to the target, so the target's Tick keeps
                // forcing them onto the body on the following ticks.
                target.reapply_heading_on_next_frame = true;
                target.reapply_frames = rotation_enforce_frames;
                target.cachedAngle = cachedAngle;
                target.cachedVelocity = cachedVelocity;

                if (mySource != null ) { mySource.Play();}

            }
        }
    }

    public void animate() {
        hidePortal();
        state = CollectableState.state_regenerating;
    }

    void hidePortal() {
        outScale = 0f;
        transform.localScale = Vector3.zero;
    }
    
	public override void Tick() {
        base.Tick();
		if (isStart) {
            if (state == CollectableState.state_regenerating) {
                if (Time.time > resetTime) {
                    state = CollectableState.state_ready;
                    // After the one-second cooldown, the start portal becomes ready again and
                    // calls showMesh(true).
                    showMesh(true);
                }
            }
		} else {
            if (state == CollectableState.state_regenerating) {
                // With reapply_frames set to 10, this runs for the values 10 down to 0, which is
                // 11 ticks, and stops once the count reaches -1.
                if (reapply_heading_on_next_frame || reapply_frames > -1) {
                    reapply_heading_on_next_frame = false;
                    Motorcycle_Controller.self.body.transform.eulerAngles = cachedAngle;
                    Motorcycle_Controller.self.body.velocity = cachedVelocity;
                    Motorcycle_Controller.self.body.angularVelocity = Vector3.zero;
                    if (reapply_frames > -1) {reapply_frames--;}
                }
                // Grows by a tenth of the gap to 1.5 each tick. Past 1.485, which is 99% of the
                // target, it hides and goes back to ready; starting from 0 this takes 44 ticks.
                outScale += (TARG_SCALE - outScale) / 10f;
                if (outScale > 1.485f) {
                    outScale = TARG_SCALE;
                    hidePortal();
                    state = CollectableState.state_ready;
                }
                transform.localScale = Vector3.one * outScale;
            }
		}
    }

    public override void ResetObject() {
        base.ResetObject();
        state = CollectableState.state_ready;
        if (!isStart) {
            hidePortal();
        }

    }
}
