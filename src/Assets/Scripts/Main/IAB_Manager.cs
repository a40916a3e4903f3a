/*
 * Wraps GoogleIAB for car purchases. Awake makes one product ID per available vehicle,
 * "bought_car_0" upward, so GameManager.Instance and its availableVehicles must exist before it
 * runs. Start and PurchaseItem report their results only through static flags, which other code
 * reads.
 */
using UnityEngine;
using System.Collections.Generic;

public class IAB_Manager : MonoBehaviour
{
	public class ItemDetails
	{
		public string ProductID;
	}
	
	public static IAB_Manager Instance;
	
	public List<ItemDetails> ItemDetailsList = new List<ItemDetails>();
	
	public static bool _billerInitialised;
	public static bool _billerNoError;
	public static bool _purchase_pending_flag;
	public static bool _purchase_complete_flag;
	public static bool _restoringTransactions;
	public static string _purchase_failed_flag = string.Empty;
	
	void Awake()
	{
		if(!Instance) Instance = this;
		
		for(int i = 0; i < GameManager.Instance.availableVehicles.Count; i++)
		{
			ItemDetails item = new ItemDetails();
			item.ProductID = "bought_car_" + i;
			ItemDetailsList.Add(item);
		}
	}
	
	void Start()
	{
		GoogleIAB.Instance().Connect(answer => {
			_billerInitialised = true;
			_billerNoError = answer;
		});
	}
	
	public void PurchaseItem(string productId)
	{
		_purchase_pending_flag = true;
		GoogleIAB.Instance().Purchase(productId, (completed, error) => {
			// Neither outcome clears _purchase_pending_flag here.
			if(completed) _purchase_complete_flag = true;
			else _purchase_failed_flag = error;
		});
	}
	
	public static bool CheckPurchase(string productId)
	{
		return GoogleIAB.Instance().IsOwned(productId);
	}
	
	public static bool boughtOneThing()
	{
		if(!Instance) return false;
		foreach(ItemDetails item in Instance.ItemDetailsList)
			if(CheckPurchase(item.ProductID)) return true;
		return false;
	}
}
