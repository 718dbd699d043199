/*
 * Tracks a single in-progress purchase and reports its outcome through callbacks. The component
 * lives on the PluginManager GameObject. purchaseProduct is a coroutine that marks a product as
 * being bought and yields until currentlyPurchasing is cleared, as the cancel and fail handlers
 * do; it then decides success with productBought. The test helpers record purchases in saved
 * strings instead.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

public class StoreManager : MonoBehaviour
{
	public enum eFakeProductID
	{
		NONE      = -1,
		PURCHASED = 0,
		CANCELED  = 1,
		REFUNDED  = 2,
		UNAVAILABLE  = 3,
	};
	
	
	
	public string[] productIDs;
	
	private static StoreManager instance;
	private string currentlyPurchasing;

	/// <summary>
	/// Requires a GameObject named PluginManager; the component is found there or added to it.
	/// </summary>
	public static StoreManager Instance
	{
		get
		{
			if ( instance == null )
			{
				GameObject storeParent = GameObject.Find("PluginManager");
				
				instance = storeParent.GetComponent<StoreManager>();
				
				if (instance == null) {
					instance = storeParent.AddComponent<StoreManager>();
				}
			}
			
			return instance;
		}
	}
	
	public bool Initialized
	{
		get
		{
			return true;
		}
	}
	
	public bool CanBuyThings
	{
		get
		{
			return true;
		}
	}
	
	public void Start () {
		currentlyPurchasing = null;
		
		// Loads purchases now if online; otherwise it subscribes so they load when the connection
		// comes back.
		PluginManager.checkNetworkStatus(() => {
				LoadPurchases();
			}, () => {
				PluginManager.networkConnectionIsOnline += () => {
					LoadPurchases();
				};
			});
	}
	
	private void Destroy()
	{
	}
	
	void HandlePurchaseCancelled (string error)
	{
		currentlyPurchasing = null;
	}


	void HandlePurchaseFailed(string error)
	{
		currentlyPurchasing = null;
	}
	
	void LoadPurchases()
	{
	}
	
	/// <summary>
	/// Fails at once if a purchase is already in progress, and succeeds at once if the product is
	/// already owned. Otherwise it waits frame by frame, then logs an Item Purchased event and
	/// calls onSuccess only if productBought reports ownership.
	/// </summary>
	public IEnumerator purchaseProduct(string id, Action onSuccess, Action onFail, eFakeProductID useFake = eFakeProductID.NONE)
	{
		if (!PurchaseInProgress())
		{
			if (!productBought(id))
			{
				currentlyPurchasing = id;
				
				while (currentlyPurchasing != null)
				{
					yield return null;
				}
				
				if (productBought(id))
				{
					Dictionary<string, string> props = new Dictionary<string, string>();
					props.Add("ItemName", id);
					props.Add("Timestamp", DateTime.Now.ToString());
					PluginManager.logEvent("Item Purchased", props);
					
					if (onSuccess != null)
						onSuccess();
				}
				else if (onFail != null)
					onFail();
			}
			else
			{
				if (onSuccess != null)
					onSuccess();
			}
		}
		else
		{
			if (onFail != null)
				onFail();
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Null and empty both mean no purchase is in progress.
	/// </summary>
	public bool PurchaseInProgress()
	{
		return currentlyPurchasing != null && currentlyPurchasing != string.Empty;
	}
	
	public bool productBought(string id)
	{
		return false;
	}
	
	public void PurchaseProductTest(string id)
	{
		StringExtensions.Save("T", "Store-Bought-" + id);
	}
	
	/// <summary>
	/// A product counts as owned only if the saved value is exactly T.
	/// </summary>
	public bool productBoughtTest(string id)
	{
		return StringExtensions.SaveExists("Store-Bought-" + id) && StringExtensions.Load("Store-Bought-" + id) == "T";
	}
	
	private System.Action	restoreSuccess	=	null;
	private System.Action<string>	restoreFail		=	null;
	
	public void RestorePreviousPurchases (System.Action onSuccess, System.Action<string> onFail)
	{
	}
	
	private void OnRestoreSuccess ()
	{
		if (restoreSuccess != null)
			restoreSuccess();
	}
	
	private void OnRestoreFailure (string error)
	{
		if (restoreFail != null)
			restoreFail(error);
	}
}
