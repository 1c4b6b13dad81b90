/*
 * Wraps Billing: a price lookup by product id, and a one-step purchase coroutine that leaves its
 * outcome in success.
 */
using UnityEngine;
using System.Collections;

public class InAppPurchaseManager : MonoBehaviour {
	public bool success;

	public string GetProductInfo(string productId) {
		return Billing.GetPrice(productId);
	}

	public IEnumerator BuySpecialCharacter() {
		success = Billing.Purchase("character_special");
		yield break;
	}
}
