/*
 * Runs the garage vehicle preview. setCar replaces the preview with a new instance of the selected
 * vehicle, centers the scroll list on its button, and sets the play and buy buttons and labels
 * from unlock and purchase status. Update does the per-frame work: it scales list buttons by their
 * distance from the selection, turns the turntable, keeps the preview centered, places and aims
 * the garage camera from the vehicle's garage settings, and eases the three stat sliders.
 * buttonPressed, reached by SendMessage, steps the selection with wraparound or loads a vehicle
 * through the purchase panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarDisplay : MonoBehaviour {
    public static int currentCarID = 0;
    public GameObject btn_play;
    public GameObject btn_buy;
    public UILabel txt_bought;
    public UILabel txt_unlocked;
    public UILabel txt_locked;
    public Moo_Purchase mooPurchase;
    public UISlider sliderSpeed;
    public UISlider sliderAccel;
    public UISlider sliderClimb;
    /// <summary>
    /// One-shot override: Start uses it in place of the cached vehicle, then resets it to -1.
    /// </summary>
    public static int autoLoadCarID = -1;
    public ClickSendString buyButtonString;
    public UILabel infoLabel;
    public Transform spawnPoint;
    public Transform turntable;
    GameObject previewCar;
    Rigidbody cachedRigidBody;
    Motorcycle_Controller cachedController;
    static bool enableBilling = true;
    public UICenterOnChild centerComponent;
    public List<GameObject> dragButtons;
    bool tweeningTurntable = false;
    float turntableAngle;
    float turntableTarg;
    float sSpeedActual = 0.5f;
    float sSpeedTarg = 0.5f;
    float sAccelActual = 0.5f;
    float sAccelTarg = 0.5f;
    float sClimbActual = 0.5f;
    float sClimbTarg = 0.5f;
    public float selectedButtonScale = 1.1f;
    public float adjacentButtonScale = 0.88f;
    public float middleButtonScale = 0.8f;
    public float outerButtonScale = 0.74f;
    public float buttonScaleSpeed = 2f;
    // Use this for initialization
    public void Start() {
		
        currentCarID = GameManager.cachedVehicleID;
        if (autoLoadCarID != -1) {
			currentCarID = autoLoadCarID;
            autoLoadCarID = -1;
        }
        setCar(currentCarID);
    }

    // Update is called once per frame
    public void Update() {
		if (previewCar != null) {
			for (int i=0;i<dragButtons.Count;i++) {
				if (dragButtons[i] == null) continue;

                // Target scale depends on distance from the selection: 0 gives selected, 1
                // adjacent, 2 middle, anything farther outer. With selection 3 and the default
                // values, button 5 goes to 0.8 and button 6 to 0.74.
                float tScaleActual = dragButtons[i].transform.localScale.x;
                float tTargScale = outerButtonScale;
                if (i==currentCarID) tTargScale = selectedButtonScale;
                if (i==currentCarID+1 || i==currentCarID-1) tTargScale = adjacentButtonScale;
                if (i==currentCarID+2 || i==currentCarID-2) tTargScale = middleButtonScale;
                tScaleActual += (tTargScale - tScaleActual) * Time.deltaTime * buttonScaleSpeed;
                // Once the eased value is approximately equal to the target, the scale is no
                // longer written.
                if (!Mathf.Approximately(tScaleActual, tTargScale)) dragButtons[i].transform.localScale = Vector3.one * tScaleActual;
			}
		}
		
        if (previewCar != null) {
            // Resets the rigidbody's rotation to the spawn point's every frame, so the preview
            // cannot tip.
            cachedRigidBody.transform.rotation = spawnPoint.transform.rotation;

            if (tweeningTurntable) {
                // Unwraps the angle so the tween takes the short way. With target 0 and angle 350,
                // the angle becomes -10 and eases up by 10 instead of down by 350.
                if (turntableAngle-turntableTarg > 180f) turntableAngle -= 360f;
                // Closes 4.28 × dt of the gap each frame. Within 1 degree the tween ends, and
                // steady spinning at 4.28 degrees per second resumes.
                turntableAngle += (turntableTarg-turntableAngle) * Time.deltaTime * 4.28f;
                if (Mathf.Abs(turntableAngle-turntableTarg) < 1f) {
                    tweeningTurntable = false;
                }
            }
            if (!tweeningTurntable) turntableAngle += 4.28f * Time.deltaTime;
            turntable.localEulerAngles = Vector3.up * turntableAngle;
            bool doStabilize = true;
            if (doStabilize) {
                // Clears the first child's horizontal offset and rotation but keeps its height, so
                // the body stays on the turntable axis.
                previewCar.transform.GetChild(0).transform.localPosition = new Vector3(0f, previewCar.transform.GetChild(0).transform.localPosition.y, 0f);
                previewCar.transform.GetChild(0).transform.localEulerAngles = Vector3.zero;
            } else {
                if (previewCar.transform.localPosition.x != 0f || previewCar.transform.localPosition.z != 0f) {
                    previewCar.transform.localPosition = new Vector3(0f, previewCar.transform.localPosition.y, 0f);
                    previewCar.transform.localEulerAngles = Vector3.zero;
                }
            }

            // Keeps the camera's horizontal bearing to the vehicle and places it exactly
            // _garageCameraDistance away along it, raised by _garageCameraHeight.
            Vector3 vector_to_camera = GarageCamera.self.transform.position - cachedRigidBody.transform.position;
            vector_to_camera.y = 0f;
            float cDist = vector_to_camera.magnitude;
            float tDist = cachedController._garageCameraDistance;
            cDist += (tDist - cDist) * Time.deltaTime;
            GarageCamera.self.transform.position = cachedRigidBody.transform.position + vector_to_camera.normalized * tDist + Vector3.up * cachedController._garageCameraHeight;


            sSpeedTarg = cachedController._garageSliderSpeed;
            sAccelTarg = cachedController._garageSliderAccel;
            sClimbTarg = cachedController._garageSliderTraction;

            sSpeedActual += (sSpeedTarg - sSpeedActual) * Time.deltaTime * 2f;
            sAccelActual += (sAccelTarg - sAccelActual) * Time.deltaTime * 2f;
            sClimbActual += (sClimbTarg - sClimbActual) * Time.deltaTime * 2f;

            sliderSpeed.value = sSpeedActual;
            sliderAccel.value = sAccelActual;
            sliderClimb.value = sClimbActual;


            // Computes the look-at rotation, restores the old one, then lerps 4 × dt toward the
            // new one, so the camera turns gradually instead of snapping.
            Quaternion oldRot = GarageCamera.self.transform.rotation;

            GarageCamera.self.transform.LookAt(spawnPoint.transform.position + Vector3.up*cachedController._garageCameraTargHeight);
            Quaternion newRot = GarageCamera.self.transform.rotation;
            GarageCamera.self.transform.rotation = oldRot;
            GarageCamera.self.transform.rotation = Quaternion.Lerp(oldRot, newRot, Time.deltaTime * 4f);
        }
    }

    public void setCar(int inCar) {
        mooPurchase.setPanel(mooPurchase.sub_cars);
		
		// Removes the previous preview at once, before the new instance is made.
		if (previewCar != null) {DestroyImmediate(previewCar);}
        currentCarID = inCar;
		
		centerComponent.CenterOn(dragButtons[currentCarID].transform);
		
        // currentCarID must be a valid index into dragButtons, availableVehicles and the IAB item
        // list alike.
        previewCar = (GameObject)GameObject.Instantiate(GameManager.self.availableVehicles[currentCarID]);
        previewCar.transform.parent = null;
        previewCar.transform.position = spawnPoint.position;
        previewCar.transform.localScale = Vector3.one;
        previewCar.transform.rotation = spawnPoint.transform.rotation;
        previewCar.transform.parent = spawnPoint.transform.parent;
        // Strips the CarDestroy component from the preview copy.
        DestroyImmediate(previewCar.GetComponent<CarDestroy>());
        previewCar.gameObject.SetActive(true);
        cachedController = previewCar.GetComponentInChildren<Motorcycle_Controller>();
        cachedRigidBody = previewCar.GetComponentInChildren<Rigidbody>();

        bool loaded = Instructor.carUnlocked(currentCarID);
        string productString = IAB_Manager.Instance.ItemDetailsList[currentCarID].ProductID;
        bool bought = IAB_Manager.CheckPurchase(productString);

        buyButtonString.myString = productString;
        infoLabel.text = Instructor.getErrorForCar(currentCarID);
        // Play shows only if the vehicle is unlocked or bought. Vehicle 0 hides all buy and status
        // UI, and a bought vehicle shows the bought label. An unlocked vehicle shows no status
        // label. Otherwise enableBilling picks the buy button or the locked label, and with
        // billing on a buy hint is appended to the unlock requirement text.
        if (loaded || bought) {
            btn_play.gameObject.SetActive(true);
        } else btn_play.gameObject.SetActive(false);
        if (currentCarID == 0) {
            btn_buy.gameObject.SetActive(false);
            txt_bought.gameObject.SetActive(false);
            txt_unlocked.gameObject.SetActive(false);
            txt_locked.gameObject.SetActive(false);
        } else if (bought) {
            btn_buy.gameObject.SetActive(false);
            txt_unlocked.gameObject.SetActive(false);
            txt_bought.gameObject.SetActive(true);
            txt_locked.gameObject.SetActive(false);
            infoLabel.text = TT.green("Unlocked!");
        } else if (loaded) {
            btn_buy.gameObject.SetActive(false);
            txt_unlocked.gameObject.SetActive(false);
            txt_bought.gameObject.SetActive(false);
            txt_locked.gameObject.SetActive(false);
            infoLabel.text = TT.green("Unlocked!");
        } else {
            txt_locked.gameObject.SetActive(!enableBilling);
            btn_buy.gameObject.SetActive(enableBilling);
            txt_unlocked.gameObject.SetActive(false);
            txt_bought.gameObject.SetActive(false);
            if (enableBilling) {
                infoLabel.text += "\n" + "(Or buy now!)";
            }
        }
        // Starts the turntable tween that Update runs.
        tweeningTurntable = true;
    }

    public void buttonPressed(string inString) {
        // "next" adds 1; "prev" adds 1 then subtracts 2. Out-of-range values wrap: prev from 0
        // gives -1, which becomes the last index, and next from the last gives Count, which
        // becomes 0.
        if (inString == "prev" || inString == "next") {
            int newCarID = currentCarID + 1;
            if (inString == "prev") newCarID -= 2;
            if (newCarID >= dragButtons.Count) newCarID = 0;
            if (newCarID < 0) newCarID = dragButtons.Count-1;
            setCar(newCarID);
        }

        // "back_normal" reloads the cached vehicle, and "playCar" loads the vehicle on display.
        if (inString == "back_normal") {
            mooPurchase.loadCar(GameManager.cachedVehicleID, false);
        }
        if (inString == "playCar") {
            mooPurchase.loadCar(currentCarID, false);
        }
    }
}
