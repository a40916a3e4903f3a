/*
 * Runs the car-select and purchase menu by switching sub-panels, routing button strings and
 * polling static flags on IAB_Manager each frame. Start opens the car panel and arms the
 * connection wait, so Update shows a connecting message until the biller reports it is
 * initialised. On a biller error, Update schedules a retry after 8 seconds that re-arms the wait.
 * Purchases start through IAB_Manager.PurchaseItem. Their outcome comes back later through the
 * pending, failed and complete flags, which Update clears before showing the error or bought
 * panel.
 */
using UnityEngine;

public class Moo_Purchase : MonoBehaviour
{
	public UILabel txt_error;
	public UILabel txt_connecting;
	
	public GameObject sprite_connecting;
	
	public GameObject sub_cars;
	public GameObject sub_connecting;
	public GameObject sub_avail;
	public GameObject sub_buying;
	public GameObject sub_error;
	public GameObject sub_bought;
	
	GameObject currentPanel;
	
	public static bool lastMenuWasLevel;
	
	public GameObject carButtons;
	
	public CarDisplay carDisplay;
	
	public void Start()
	{
		StateManager.carSelectOpen();
		setPanel(sub_cars);
		// Arming this makes Update show the connecting text and sprite until IAB_Manager reports
		// it is initialised.
		_wait_for_connection = true;
		
		// The menu runs at double time scale; loadCar sets it back to 1 before starting the car.
		Time.timeScale = 2f;
	}
	
	public static string item_name_cache = string.Empty;
	
	public void loadCar(int inCarID, bool continueAnyway=false)
	{
		// continueAnyway skips the unlock check; buttonPressed passes true right after a purchase.
		if(continueAnyway || Instructor.carUnlocked(inCarID))
		{
			GameManager.Instance.playerInGarage = false;
			
			Time.timeScale = 1f;
			Instructor.tryCar(inCarID, continueAnyway);
		}
		else
		{
			Debug.Log("somehow hit play for the wrong car...("+inCarID+") hmmm!");
		}
	}
	
	public void setPanel(GameObject inObj)
	{
		// The car panel is hidden only when another panel is chosen, while the other four panels
		// are always hidden first, so only the target remains active.
		if(sub_cars.activeSelf && inObj != sub_cars)
			sub_cars.SetActive(false);
		
		sub_connecting.SetActive(false);
		sub_buying.SetActive(false);
		sub_error.SetActive(false);
		sub_bought.SetActive(false);
		
		currentPanel = inObj;
		
		if(currentPanel != null)
		{
			
			if(!currentPanel.activeSelf)
				currentPanel.SetActive(true);
		}
		
		// Car buttons stay visible only on the car panel, or when null is passed and no panel is
		// current.
		carButtons.gameObject.SetActive(currentPanel == null || currentPanel == sub_cars);
		
		// Moving to the connecting panel re-arms the poll in Update.
		if(currentPanel == sub_connecting)
		{
			_wait_for_connection = true;
		}
	}
	
	private static bool _wait_for_connection;
	/// <summary>
	/// -1 means no retry is scheduled; any other value is a countdown in seconds run by Update.
	/// </summary>
	private float retryTime = -1;
	
	private static bool retryInitialise;
	
	public void showSuccess(string inString)
	{
		setError("Success!\n Thank you for your purchase, have fun with it!");
	}
	
	public void attemptPurchase(string inString)
	{
		
		IAB_Manager.Instance.PurchaseItem(inString);
	}
	
	public void setError(string inString)
	{
		txt_error.text = inString;
		setPanel(sub_error);
	}
	
	/// <summary>
	/// An owned item only gets the success message, shown through the error panel; anything else
	/// starts a purchase.
	/// </summary>
	public void checkBought(string inString)
	{
		if(IAB_Manager.CheckPurchase(inString))
		{
			showSuccess(inString);
		}
		else
		{
			attemptPurchase(inString);
		}
	}
	
	public void Update()
	{
		if(retryInitialise)
		{
			retryInitialise = false;
		}
		
		// After a failed connection the countdown starts at 8; once it reaches zero the wait flag
		// is re-armed, so the connection check below runs again.
		if(retryTime > -1)
		{
			retryTime -= Time.deltaTime;
			
			if(retryTime <= 0)
			{
				retryTime = 0;
				retryInitialise = true;
				
				_wait_for_connection = true;
				
				Debug.Log("Biller error - Retrying init.");
			}
		}
		
		if(_wait_for_connection)
		{
			// Clearing the wait flag here means the status text is written once per wait, not
			// every frame.
			if(IAB_Manager._billerInitialised)
			{
				_wait_for_connection = false;
				
				if(IAB_Manager._billerNoError)
				{
					sprite_connecting.SetActive(false);
					txt_connecting.gameObject.SetActive(true);
					txt_connecting.text = TT.green("Connected to Google Play!");
				}
				else
				{
					sprite_connecting.SetActive(false);
					txt_connecting.gameObject.SetActive(true);
					txt_connecting.text = TT.red("Can't connect to Google Play!");
					
					retryTime = 8f;
					Debug.Log("Biller error - waiting 8 seconds");
				}
				
			}
			else
			{
				string loadTxt = ("Connecting to Google Play...");
				
				// These guards avoid rewriting the same text and active state on every frame.
				if(!txt_connecting.gameObject.activeSelf) txt_connecting.gameObject.SetActive(true);
				if(txt_connecting.text != loadTxt)txt_connecting.text = loadTxt;
				if(!sprite_connecting.activeSelf) sprite_connecting.gameObject.SetActive(true);
			}
		}
		
		// A non-empty failure string means the purchase failed. Each flag is cleared before the UI
		// changes, so every result is acted on once.
		if(IAB_Manager._purchase_pending_flag)
		{
			if(IAB_Manager._purchase_failed_flag != string.Empty)
			{
				string temp_str = IAB_Manager._purchase_failed_flag;
				IAB_Manager._purchase_failed_flag = string.Empty;
				IAB_Manager._purchase_pending_flag = false;
				
				if(IAB_Manager._restoringTransactions)
				{
					setError(temp_str);
				}
				else
				{
					
					setError(temp_str);
				}
				
				IAB_Manager._restoringTransactions = false;
			}
			
			if(IAB_Manager._purchase_complete_flag)
			{
				IAB_Manager._purchase_complete_flag = false;
				IAB_Manager._purchase_pending_flag = false;
				
				IAB_Manager._restoringTransactions = false;
				
				setPanel(sub_bought);
			}
		}
	}
	
	public void buttonPressed(string inString)
	{
		// The ownership check runs for every button string, navigation ones included. Only ids
		// starting with "bought_car" go on to checkBought.
		if(IAB_Manager.CheckPurchase(inString))
		{
			setError("You already have this!");
		}
		else if(inString.IndexOf("bought_car") == 0)
		{
			checkBought(inString);
		}
		
		if(inString == "gotoMain")
		{
			setPanel(sub_cars);
			carDisplay.setCar(CarDisplay.currentCarID);
		}
		
		if(inString == "back_error")
		{
			// Every back button routes through "gotoMain", which restores the car panel and
			// refreshes the displayed car.
			buttonPressed("gotoMain");
		}
		
		if(inString == "back_loading")
		{
			buttonPressed("gotoMain");
		}
		if(inString == "back_purchasing_or_restoring")
		{
			buttonPressed("gotoMain");
		}
		
		if(inString == "restore_purchases")
		{
			setPanel(sub_buying);
		}
		
		
		// Oh I just bought a car!
		if(inString == "back_carbought")
		{
			buttonPressed("gotoMain");
			// The car just bought is loaded with the unlock check bypassed.
			loadCar(CarDisplay.currentCarID, true);
		}
	}
}
