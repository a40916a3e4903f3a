// Stands in for the NGUI UI library: a plain stand-in, not NGUI's code.
using UnityEngine;

public class UIRect : MonoBehaviour {
	public static int fullUpdateFrames;
}

public class UIPanel : UIRect {
}

public class UILabel : MonoBehaviour {
	public string text = "";
	public float alpha = 1f;
}

public class UITweener : MonoBehaviour {
	public int timesPlayed;

	/// <summary>
	/// Only counts the call; NGUI's PlayForward starts the tween animating.
	/// </summary>
	public void PlayForward() {
		timesPlayed++;
	}
}

public class UISlider : MonoBehaviour {
	public float value;
}

public class UICenterOnChild : MonoBehaviour {
	public Transform centeredOn;

	public void CenterOn(Transform target) {
		centeredOn = target;
	}
}

public static class RealTime {
	public static float time { get { return Time.realtimeSinceStartup; } }
}
