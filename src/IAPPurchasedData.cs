/*
 * Records the last and the most expensive purchase, each as ID and price, plus a validity flag.
 */
using UnityEngine;

public struct IAPPurchasedData
{
	public string _lastIapID;
	public float _lastIapPrice;
	public string _mostExpensiveIapID;
	public float _mostExpensiveIapPrice;
	public bool _isValid;
};
