/*
 * Keeps an on-screen log console alive across scenes. The first DebugLogger hooks Unity's log
 * callback, stores recent messages as LogStorage entries within the LoggerSettings limits, and
 * draws them in OnGUI while IsVisible is set. While the console is hidden, Update watches taps for
 * a sixteen-tap sequence that reopens it, and the static forceOpen and forceHideCameras let other
 * scripts open it or blank the view. Its buttons close it, clear the list, hide or restore the
 * active cameras, move the buttons and save a screenshot PNG.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

[Serializable]
public class LoggerSettings
{
   /// <summary>
   /// When true, Awake leaves IsVisible false, so the console appears only after forceOpen or the
   /// tap sequence.
   /// </summary>
   public bool StartHidden;
   /// <summary>
   /// If false, Close disables this component instead of hiding it, which also unhooks the log
   /// callback through OnDisable.
   /// </summary>
   public bool AllowReopen = true;
   
   /// <summary>
   /// Cap on stored entries; each stored message beyond it drops the oldest one.
   /// </summary>
   public int MaxLinesVisible = 20;
   
   public float LabelSpacing = 4.0f;
   
   public int FontSize = 18;
   
   /// <summary>
   /// Number of identical consecutive messages kept before further copies are dropped and a clamp
   /// notice is shown.
   /// </summary>
   public int RepeatedMessageCutOff = 5;
   
}

/// <summary>
/// One captured message with its type and its stack trace, which is shown when the line is clicked.
/// </summary>
[Serializable]
public class LogStorage
{
    public string VisibleString;
    public LogType StringType;
    public string StackTrace;
    
    public LogStorage(string InVisibleString, LogType InStringType, string InStackTrace)
    {
        VisibleString = InVisibleString;
        StringType = InStringType;
        StackTrace = InStackTrace;
    }
}

public class DebugLogger : MonoBehaviour
{
	/// <summary>
	/// Set by the first logger to wake; the static helpers do nothing while it is null.
	/// </summary>
	public static DebugLogger Instance;
    public LoggerSettings Settings = new LoggerSettings();
    private List<LogStorage> LogData = new List<LogStorage>();
    public bool IsVisible;
    
    private string lastMessage = string.Empty;
    
    /// <summary>
    /// Pixel offset added to the button rows; Move switches it between 0 and 288.
    /// </summary>
    private int buttonToggle = 0;
    
    private int repeatedMessageCounter = 0;
    
    private bool targetingMessage;
    /// <summary>
    /// Index into LogData whose stack trace is shown; it only matters while targetingMessage is
    /// true.
    /// </summary>
    private int targetingMessageID = 0;
    
    /// <summary>
    /// The last sixteen tap codes entered while the console is hidden.
    /// </summary>
    private string buttonString = string.Empty;
    
    private Texture2D lastScreenieTexture;
    
    private bool camerasHiden = false;
    /// <summary>
    /// Cameras this script deactivated, so showCameras can turn the same ones back on.
    /// </summary>
    private List<Camera> hiddenCameras = new List<Camera>();
    
    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
        
		IsVisible = !Settings.StartHidden;
		
		
		// Only the first logger becomes Instance; a later copy removes its own component, so one
		// handler feeds the console.
		if(!Instance)	Instance = this;
		else Destroy(this);
    }
    
    void OnEnable()
    {
        // The log callback holds a single handler, so only Instance registers; re-enabling after
        // Close reconnects it.
        if(Instance == this) RegisterLogCallback();
    }
	
	void OnLevelWasLoaded()
	{
		// Registers again after every level load, replacing whatever handler was set in the
		// meantime.
		RegisterLogCallback();
	}
    
    void OnDisable()
    {
        if(Instance == this) UnlinkLogCallback();
    }
    
    void RegisterLogCallback()
    {
        Application.RegisterLogCallback(HandleLogCallback);

    }
    
    void UnlinkLogCallback()
    {
        // Passing null clears the handler, so messages logged while disabled are not captured.
        Application.RegisterLogCallback(null);
    }
	
    void HandleLogCallback(string inCondition, string inStackTrace, LogType inType)
    {
        
        
        // With a cutoff of 5, the first to fifth identical messages get counts 0 to 4 and are
        // stored. The sixth gets 5 and is dropped, and because lastMessage stays the same, later
        // copies keep counting until different text resets the count to 0.
        if(lastMessage == inCondition) repeatedMessageCounter ++;
        else repeatedMessageCounter = 0;
        
        if(repeatedMessageCounter < Settings.RepeatedMessageCutOff)
        {
            // Each stored message clears the stack-trace selection, since removing the oldest
            // entry below shifts every index by one.
            targetingMessage = false;
            targetingMessageID = -1;
            
            // Messages starting with "Editor:" are not stored but still become lastMessage for
            // repeat tracking.
            if(inCondition.IndexOf("Editor:")!=0)LogData.Add(new LogStorage(inCondition, inType, inStackTrace));
            
            // Only one entry is added per call, so removing a single oldest entry holds the list
            // at MaxLinesVisible.
            if(LogData.Count > Settings.MaxLinesVisible)
            {
            	LogData.RemoveAt(0);
            }
            lastMessage = inCondition;
        }
        
    }
    
    void targetMessage(int inIndex)
    {
        targetingMessage = true;
        targetingMessageID = inIndex;
    }
    
    void Update()
    {
        // Tap tracking runs only while the console is hidden.
        if(IsVisible)return;

        
        if(Input.GetMouseButtonUp(0))
        {
            float screenWide = Screen.width;
            float screenHigh = Screen.height;
			
			float mousex = Input.mousePosition.x;
			float mousey = Input.mousePosition.y;
			
            // Only the upper-right quarter of the screen is split into four cells. An x between
            // half and three quarters of the width is the left column, and a y between half and
            // three quarters of the height is the bottom row, since mouse y counts up from the
            // bottom. A tap anywhere else fails both tests and counts as 2, as does a tap in the
            // lower-left corner.
            bool leftColumn, bottomRow;
			leftColumn = false;
			bottomRow = false;
			//left
            if(mousex > screenWide * 0.5f && mousex < screenWide * 0.75f) leftColumn = true;
			//right
            if(mousex > screenWide * 0.75f && mousex < screenWide * 1.0f) leftColumn = false;
            
			//top
            if(mousey > screenHigh * 0.75f && mousey < screenHigh * 1.0f) bottomRow = false;
            //bottom
            if(mousey > screenHigh * 0.5f && mousey < screenHigh * 0.75f) bottomRow = true;
			
			if(bottomRow == false && leftColumn == true) buttonString += "1";
			if(bottomRow == false && leftColumn == false) buttonString += "2";
			if(bottomRow == true && leftColumn == true) buttonString += "3";
			if(bottomRow == true && leftColumn == false) buttonString += "4";
			
			while(buttonString.Length > 16) buttonString = buttonString.Remove(0,1);
			
			if(buttonString == "1234223432344234")
			{
				IsVisible = true;
				buttonString = string.Empty;
			}
			
            
        }
        
    }
	
    void OnGUI()
    {
        if(!IsVisible) return;
        
        
        
        // The styles are rebuilt on every OnGUI call. myFont keeps the default colour and is drawn
        // first as a shadow, and myFont2 is drawn one pixel right and down in the line's colour.
        GUIStyle myFont = new GUIStyle();
        myFont.fontSize = Settings.FontSize;
        
        GUIStyle myFont2 = new GUIStyle();
        myFont2.fontSize = Settings.FontSize;
        myFont2.normal.textColor = Color.white;
        
        GUIStyle ButtonBig = new GUIStyle("button");
        ButtonBig.fontSize = 30;
        
        if(camerasHiden)
        {
            // With the cameras off, these full-screen boxes sit behind the log text in place of
            // the game view.
            GUI.Box(new Rect(0,0,Screen.width,Screen.height), new GUIContent());
            GUI.Box(new Rect(0,0,Screen.width,Screen.height), new GUIContent());
            GUI.Box(new Rect(0,0,Screen.width,Screen.height), new GUIContent());
            GUI.Box(new Rect(0,0,Screen.width,Screen.height), new GUIContent());
        }
        
        
        // Layout cursor: it starts 60 pixels plus one spacing from the top and moves down by each
        // line's height plus LabelSpacing.
        float contentY = Settings.LabelSpacing + 60;
        

		
		myFont2.normal.textColor= Color.blue;
		
		
		Rect topLabelB = new Rect(10, contentY, Screen.width-20, 20);
		Rect topLabelY = new Rect(11, contentY+1, Screen.width-29, 20);
		
 		string stringV = "Logger active. Click for detailed information.";
		
		GUI.Label(topLabelB, stringV, myFont);
 		GUI.Label(topLabelY, stringV, myFont2);
        contentY += 20;
        
        if(LogData.Count > 0)
        {
            for(int visId = 0; visId < LogData.Count; visId ++)
            {
            
               
                string thisString = LogData[visId].StringType + " " + LogData[visId].VisibleString;
                // Alternating prefixes tell adjacent lines apart: even indices get "** " and odd
                // ones "xx ".
                if(visId%2 == 0) thisString = "** " + thisString;
                else thisString = "xx " + thisString;
                
                // Sizes the rectangle to the text so the clickable area matches the line.
                Vector2 dims = GUI.skin.GetStyle("").CalcSize(new GUIContent(thisString));

                Rect labelBack = new Rect(10, contentY, dims.x, dims.y);
                Rect labelFore = new Rect(11, contentY+1, dims.x, dims.y);
                
                contentY += dims.y + Settings.LabelSpacing;
                
                
                
                // Known types get fixed colours; any other type, such as Assert, alternates
                // between two pale blues.
                switch(LogData[visId].StringType)
                {
                    default:
                        myFont2.normal.textColor = (visId %2 == 0) ? new Color(0.8f,0.8f,1.0f) : new Color(0.9f,0.9f,1.0f);
                    break;
                    case LogType.Error:
                        myFont2.normal.textColor = Color.red;
                    break;
                    case LogType.Exception:
                        myFont2.normal.textColor = Color.cyan;
                    break;
                    case LogType.Log:
                        myFont2.normal.textColor = Color.green;
                    break;
                    case LogType.Warning:
                        myFont2.normal.textColor = Color.yellow;
                    break;
                }
                

                // Both the shadow and the coloured copy are buttons, so a click on either selects
                // this entry.
                if(GUI.Button(labelBack, thisString, myFont))
                {
                    targetMessage(visId);
                }
                if(GUI.Button(labelFore, thisString, myFont2))
                {
                    targetMessage(visId);
                }
                
                
                // The selected entry's stack trace is drawn directly below it and pushes the later
                // lines down.
                if(targetingMessage && targetingMessageID == visId)
                {
                    thisString = LogData[visId].StackTrace;
                    
                    dims = GUI.skin.GetStyle("").CalcSize(new GUIContent(thisString));

                    labelBack = new Rect(10, contentY, dims.x, dims.y);
                    labelFore = new Rect(11, contentY+1, dims.x, dims.y);
                    
                    contentY += dims.y + Settings.LabelSpacing;

                    myFont2.normal.textColor = new Color(0.8f,0.8f,1.0f);
                    
                    GUI.Label(labelBack, thisString, myFont);
                	GUI.Label(labelFore, thisString, myFont2);
                }
            }
        }
        
        // Shown while the latest message is still being clamped; Clear resets the counter and
        // hides it.
        if(repeatedMessageCounter >= Settings.RepeatedMessageCutOff)
        {
            string thisString = "Repeated message clamped! x " + Settings.RepeatedMessageCutOff;
            
            Vector2 dims = GUI.skin.GetStyle("").CalcSize(new GUIContent(thisString));

            Rect labelBack = new Rect(10, contentY, Screen.width-20, dims.y);
            Rect labelFore = new Rect(11, contentY+1, Screen.width-29, dims.y);
            
            contentY += dims.y + Settings.LabelSpacing;

            myFont2.normal.textColor = new Color(0.6f,1.0f,1.0f);
            
            GUI.Label(labelBack, thisString, myFont);
            GUI.Label(labelFore, thisString, myFont2);
        }
        
		// Close restores any hidden cameras first, so the game view is not left blank.
		if(GUI.Button(new Rect(Screen.width - 110, (60) + buttonToggle, 100, 40), "Close", ButtonBig))
		{
			if(camerasHiden)
			{
				showCameras();
			}
			if(Settings.AllowReopen) IsVisible = false;
			else this.enabled = false;
		}
        if(GUI.Button(new Rect(Screen.width - 220, (60) + buttonToggle, 100, 40), "Clear", ButtonBig))
        {
            // The repeat counter is reset but lastMessage is not, so the next copy of the same
            // text counts from 1 and is stored.
            LogData.Clear();
            repeatedMessageCounter = 0;
            targetingMessage = false;
        }
        
        if(camerasHiden)
        {
            if(GUI.Button(new Rect(Screen.width - 330, (120) + buttonToggle, 150, 40), "Unhide", ButtonBig))
            {
                showCameras();
            }
        }
        else
        {
            if(GUI.Button(new Rect(Screen.width - 330, (120) + buttonToggle, 150, 40), "Hide Cam", ButtonBig))
            {    
                hideCameras();
            }
        }
        
        if(GUI.Button(new Rect(Screen.width - 160, (120) + buttonToggle, 150, 40), "Screenie", ButtonBig))
        {
            StartCoroutine(doScreenie());
        }
        
		if(GUI.Button(new Rect(Screen.width - 330, (60) + buttonToggle, 100, 40), "Move", ButtonBig))
		{
			// Moves both button rows 288 pixels down, or back up.
			buttonToggle = buttonToggle==288 ? 0 : 288;
		}
    }
    
    System.Collections.IEnumerator doScreenie()
    {
        // Waiting for the end of the frame lets ReadPixels copy the finished frame, including this
        // GUI.
        yield return new WaitForEndOfFrame();
        // The previous capture is destroyed before a new one is made, so only one texture is held.
        if(lastScreenieTexture) Destroy(lastScreenieTexture);
        lastScreenieTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);        
        lastScreenieTexture.ReadPixels( new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        lastScreenieTexture.Apply();

        byte[] bytesies = lastScreenieTexture.EncodeToPNG();
      
        // Writes to a fixed external-storage folder, with a name ending in Random.value to four
        // decimals.
        System.IO.File.WriteAllBytes( "/mnt/sdcard/DCIM" + "/Images" + "/DebugLogger_" + UnityEngine.Random.value.ToString("F4") + ".png", bytesies);
        Debug.Log("Screenie Attempted...");
    }
    
    private void hideCameras()
    {
        // Only cameras on active objects are found, and deactivating their GameObjects also stops
        // every other component on them.
        Camera[] cams = (Camera[])FindObjectsOfType(typeof(Camera));
        
        hiddenCameras = new List<Camera>();
        
        foreach(Camera camera in cams)
        {
            hiddenCameras.Add(camera);
            camera.gameObject.SetActive(false);   
        }
        camerasHiden = true;
    }
    
    /// <summary>
    /// Both static helpers do nothing when no logger exists.
    /// </summary>
    public static void forceOpen()
    {
        if(Instance) Instance.IsVisible = true;
    }
    public static void forceHideCameras()
    {
        if(Instance) Instance.hideCameras();
    }
    
    private void showCameras()
    {
        if(camerasHiden)
        {
            foreach(Camera camera in hiddenCameras)
            {
                // Skips cameras destroyed while they were hidden.
                if(camera!=null)camera.gameObject.SetActive(true);
            }
        }
        camerasHiden = false;
    }
    
    
}
