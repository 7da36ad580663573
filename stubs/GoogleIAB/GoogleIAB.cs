// Stand-in for the Android in-app billing plugin (GoogleIAB calls, GoogleIABManager events): plain, no store; unpaid unless a test sets testPays.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchase {
	public string productId;
}

public static class GoogleIAB {
	/// <summary>Set only by a test: purchases then succeed and are remembered for this process.</summary>
	public static bool testPays;

	static List<string> paid = new List<string>();

	public static void init(string publicKey) {
		Debug.Log("Billing supported");
		GoogleIABManager.billingSupportedEvent?.Invoke();
	}

	/// <summary>The skus paid in this process while testPays.</summary>
	public static void queryInventory(string[] skus) {
		List<GooglePurchase> found = new List<GooglePurchase>();
		foreach (string sku in skus)
			if (testPays && paid.Contains(sku)) found.Add(new GooglePurchase { productId = sku });
		Debug.Log("Billing inventory: " + found.Count + " purchases");
		GoogleIABManager.queryInventorySucceededEvent?.Invoke(found);
	}

	public static void purchaseProduct(string sku) {
		if (!testPays) {
			Debug.Log("Billing purchase failed: " + sku);
			GoogleIABManager.purchaseFailedEvent?.Invoke("payment declined");
			return;
		}
		paid.Add(sku);
		Debug.Log("Billing purchased: " + sku);
		GoogleIABManager.purchaseSucceededEvent?.Invoke(new GooglePurchase { productId = sku });
	}
}

public static class GoogleIABManager {
	public static Action billingSupportedEvent;
	public static Action<List<GooglePurchase>> queryInventorySucceededEvent;
	public static Action<GooglePurchase> purchaseSucceededEvent;
	public static Action<string> purchaseFailedEvent;
}
