// Stands in for Google Play billing: a plain stand-in, not Google's code.
using System;
using System.Collections.Generic;

public class GoogleIAB {
	static GoogleIAB instance;
	public static GoogleIAB Instance() {
		if (instance == null) instance = new GoogleIAB();
		return instance;
	}

	HashSet<string> owned = new HashSet<string>();
	bool completeNext;

	public void Connect(Action<bool> onConnected) {
		onConnected(true);
	}

	public void Purchase(string productId, Action<bool, string> onAnswer) {
		// Every purchase fails unless CompleteNextPurchase came first, unlike Google Play, where
		// payment decides.
		if (!completeNext) {
			onAnswer(false, "Purchase failed: this device has no payment method set up for " + productId);
			return;
		}
		completeNext = false;
		owned.Add(productId);
		onAnswer(true, string.Empty);
	}

	public bool IsOwned(string productId) {
		return owned.Contains(productId);
	}

	public void Consume(string productId) {
		owned.Remove(productId);
	}

	// test's own calls
	public void SetOwned(string productId) {
		owned.Add(productId);
	}

	public void CompleteNextPurchase() {
		completeNext = true;
	}
}
