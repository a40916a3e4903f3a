/*
 * Singleton that shows the hint label for five seconds each time showHint is called; calling it
 * again restarts the countdown.
 */
using UnityEngine;

public class RingHint_Handler : MonoBehaviour {

    public UILabel   hintLabel;
    public static RingHint_Handler Instance;
    bool hintActive;

    float countdownTimer = 5;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        hintLabel.enabled = false;
    }

    public void showHint()
    {
        hintActive = true;
        countdownTimer = 5;
        hintLabel.enabled = true;
    }

    void Update()
    {
        if (hintActive)
        {
            if (countdownTimer > 0)
            {
                countdownTimer -= Time.deltaTime;
                // The label is hidden only on the frame the timer crosses zero; after that nothing
                // happens until showHint resets it.
                if (countdownTimer <= 0)
                {
                    hintLabel.enabled = false;
                }
            }
        }
    }
}
