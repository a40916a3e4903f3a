/*
 * Singleton label that shows the running score or the stored highscore, with an optional prefix
 * and tween; it removes itself in scenes without stunts.
 */
using UnityEngine;

public class Score_Handler : MonoBehaviour
{
    public static Score_Handler Instance;
    public bool prependScoreLabel, animateScoreUpdate, highscore;
    private UILabel scoreLabel;
    private UITweener scoreUpdateTween;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        if (!GameManager.Instance.stuntsEnabled)
        {
            DestroyImmediate(gameObject);
            return;
        }

        setScoreLabel();
    }

    void setScoreLabel()
    {
        scoreLabel = GetComponent<UILabel>();

        if (animateScoreUpdate)
            scoreUpdateTween = GetComponent<UITweener>();

        scoreLabel.text = ((prependScoreLabel) ? "Score: " : string.Empty) + ((highscore) ? GameManager.Instance.getIntData("highscore").ToString() : GameManager.Instance.score.ToString());
    }

    public void increaseScore(int amount)
    {
        GameManager.Instance.increaseScore(amount);

        // If increaseScore runs before Start has cached the label, setScoreLabel reads the score
        // GameManager has already increased, so no points are lost; the tween is not played on
        // that path.
        if (!scoreLabel)
        {
            setScoreLabel();
        }
        else
        {
            scoreLabel.text = ((prependScoreLabel) ? "Score: " : string.Empty) + GameManager.Instance.score.ToString();

            if (animateScoreUpdate)
                scoreUpdateTween.PlayForward();
        }
    }
}
