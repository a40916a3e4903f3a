/*
 * Collects stunts into a running combo and shows it on the bonus labels. c_tracker reports single
 * feats through the add methods, each worth 100 points via insertStunt, while timed stunts go
 * through stuntRegister, which sets the current name and score, and stuntFinish, which moves them
 * into runningString and runningStuntScore. Update eases the text's scale and alpha, rebuilds
 * bonusText from getFullString each frame, and ends the combo through comboFinish once 2.28
 * seconds pass with no new stunt. Start passes this object to c_tracker's storeBonusHandler, and
 * that stored reference is what the add methods are called on.
 */
using UnityEngine;

public class Combo_Handler : MonoBehaviour
{
	/// <summary>
	/// Set by the first Combo_Handler to wake; later ones leave it alone.
	/// </summary>
	public static Combo_Handler Instance;
	
	public UILabel bonusNumber;
	public UILabel bonusText;
	public UILabel bonusCombo;
	
	public UITweener bonusNumberTween;
	public UITweener bonusTextTween;
	public UITweener bonusComboTween;

	bool comboRunning = false;
	bool stuntRunning = false;
	
	float targScale = 1;
	float outScale = 1.24f;
	float targAlpha = 1;
	float outAlpha = 1;
	
	float targScore;
	float followScore;
	
	string runningString = string.Empty;
	string currentString = string.Empty;
	float lastStuntScore;
	
	float runningStuntScore = 0;
	float timeSinceLastStunt = 0;
	
	int leftRolls;
	int rightRolls;
	int frontFlips;
	int backFlips;
	int numBoosts;
	int numHits;
	
	int numItems;
	
	void Awake()
	{
		if(!Instance) Instance = this;
	}
	
	void Start()
	{	
		c_tracker.Instance.gameObject.SendMessage("storeBonusHandler", this.gameObject, SendMessageOptions.DontRequireReceiver);
	}
	
	public void addLeftRoll()
	{
		if(leftRolls==0) numItems ++;
		leftRolls ++;
		insertStunt();
	}
	public void addRightRoll()
	{
		if(rightRolls==0) numItems ++;
		rightRolls ++;
		insertStunt();
	}
	public void addFrontFlip()
	{
		if(frontFlips==0) numItems ++;
		frontFlips ++;
		insertStunt();
	}
	public void addBackFlip()
	{
		if(backFlips==0) numItems ++;
		backFlips ++;
		insertStunt();
	}
	
	public void addBoost()
	{
		if(numBoosts==0) numItems ++;
		numBoosts ++;
		insertStunt();
	}
	public void addHit()
	{
		numHits ++;
		insertStunt();
	}
	
	/// <summary>
	/// outScale jumps to 1.6, and Update then closes 0.4 × deltaTime of the gap to 1 each frame,
	/// which is about 0.7% per frame at 60 fps.
	/// </summary>
	void scaleUp()
	{
		targScale = 1;
		outScale = 1.6f;
	}
	/// <summary>
	/// Alpha jumps to 1 and then fades toward 0 by 0.1248 × deltaTime of the gap per frame, so
	/// after 2.28 s it is still about 0.75.
	/// </summary>
	void alphaUp()
	{
		targAlpha = 0;
		outAlpha = 1;
	}
	void insertStunt()
	{
		// runningStuntScore starts over only when no combo is open, so feats within one combo add
		// up: a front flip then a boost make 200.
		if(!comboRunning) runningStuntScore = 0;
		timeSinceLastStunt = 0;
		stuntRunning = true;
		comboRunning = true;
		runningStuntScore += 100;
		scaleUp();
		alphaUp();
	}
	
	public void stuntRegister(string stuntName, float stuntTime = 0)
	{
		//are we starting a combo
		if(!comboRunning)
		{
			runningStuntScore = 0;
			numItems = 0;
		}
		//is this the first time we've hit the score
		if(!stuntRunning)
		{
			scaleUp();
			lastStuntScore = 0;
			numItems ++;
		}
		
		alphaUp();
		
		currentString = stuntName;
		lastStuntScore = stuntTime;
		timeSinceLastStunt = 0;
		stuntRunning = true;
		comboRunning = true;
	}
	
	public bool isComboRunning
	{
		get{return comboRunning;}
	}

	public string getFullString()
	{
		// Parts come in a fixed order: counted feats, then finished stunt names, then the current
		// name in blue. With 2 backflips, 1 boost and no current name, the result is "Backflip x 2
		// e Boost x 1" followed by an empty tag pair from TT.blue.
		string returnString = string.Empty;
		if(backFlips > 0) returnString += "Backflip x " + backFlips.ToString();
		
		if(frontFlips > 0) returnString += (returnString != string.Empty ? " b " : string.Empty) + "FrontFlip x " + frontFlips.ToString();
		if(leftRolls > 0) returnString += (returnString != string.Empty ? " c " : string.Empty) + "Left Roll x " + leftRolls.ToString();
		if(rightRolls > 0) returnString += (returnString != string.Empty ? " d " : string.Empty) + "Right Roll x " + rightRolls.ToString();
		if(numBoosts > 0) returnString += (returnString != string.Empty ? " e " : string.Empty) + "Boost x " + numBoosts.ToString();
		if(numHits > 0) returnString += (returnString != string.Empty ? " f " : string.Empty) + "Smash x " + numHits.ToString();
		if(runningString != string.Empty) returnString += (returnString != string.Empty ? " g " : string.Empty) + runningString;
		returnString += ((returnString != string.Empty && currentString != string.Empty) ? " h " : string.Empty) + TT.blue(currentString);
	
		return returnString;
	}

	public void stuntFinish()
	{
		stuntRunning = false;
		runningString += ((runningString != string.Empty) ? " y " : string.Empty) + currentString;
		currentString = string.Empty;
		runningStuntScore += lastStuntScore;
		lastStuntScore = 0;
		targScore = 0;
		followScore = 0;
	}
	
	public void comboFinish()
	{
		// Clears the counters but not the names or runningStuntScore: Update's else branch empties
		// the names on the next frame, and the score is zeroed when the next stunt opens a combo.
		comboRunning = false;
		timeSinceLastStunt = 0;
		frontFlips = 0;
		backFlips = 0;
		leftRolls = 0;
		rightRolls = 0;
		numBoosts = 0;
		numHits = 0;
		
		targScore = 0;
		followScore = 0;
	}
	
	public void Update()
	{
		float opacityCutOff = 2.28f;
		if(comboRunning)
		{
			outScale += (targScale - outScale) * Time.deltaTime * 0.4f;
			outAlpha += (targAlpha - outAlpha) * Time.deltaTime * 0.1248f;
			
			bonusText.transform.localScale = Vector3.one * outScale;
			
			timeSinceLastStunt += Time.deltaTime;
			
			// After 2.28 s with no stunt the combo ends, yet the lines below still run this frame,
			// so the text is rebuilt once more with the counters already at zero.
			if(timeSinceLastStunt > opacityCutOff)
			{
				//we should fade out the current text
				//i.e. finish the combo
				timeSinceLastStunt = 0;
				comboFinish();

			}
			
			bonusText.text = getFullString();
			bonusText.alpha = outAlpha;
		}
		else
		{
			bonusText.text = string.Empty;
			currentString = string.Empty;
			runningString = string.Empty;
			
		}
		
		targScore = lastStuntScore;
		
		followScore += (targScore - followScore) * Time.deltaTime * 1.24f;
		// Written only while both values are positive, e.g. 300 and 1.5 give "300.00 + 1.50";
		// otherwise the label keeps its last text.
		if(runningStuntScore>0 && lastStuntScore>0) //use running stunt score as lastStuntScore gets reset to 0 on stuntFinish
		{
			bonusNumber.text = runningStuntScore.ToString("F2") + " + " + lastStuntScore.ToString("F2");
		}
	}
	
	public void submitComboScore()
	{
	}
	
	public void clearBonusNumber()
	{
	}
	
	public void clearBonusText()
	{
	}
	
	public void clearBonusCombo()
	{
	}
	
	public void healthReceiver(float health)
	{
		GameManager.Instance.updateHealth(health);
	}
	
	int calculateReward(string stuntName, float stuntTime)
	{
		return 0;
	}
	
}
