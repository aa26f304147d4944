// Stand-in for the Tenjin attribution SDK (Tenjin, BaseTenjin; global namespace): no server.
// getInstance keeps one instance per API key; each purchase report (Transaction) is written to the log
// with its values.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Tenjin
{
	static readonly Dictionary<string, BaseTenjin> instances = new Dictionary<string, BaseTenjin>();

	public static BaseTenjin getInstance(string apiKey)
	{
		string key = apiKey ?? string.Empty;
		BaseTenjin instance;
		if (!instances.TryGetValue(key, out instance))
		{
			instance = new BaseTenjin(key);
			instances[key] = instance;
		}
		return instance;
	}
}

public class BaseTenjin
{
	public string apiKey { get; private set; }

	internal BaseTenjin(string apiKey)
	{
		this.apiKey = apiKey;
	}

	public void Transaction(string productId, string currencyCode, int quantity, double unitPrice, string transactionId, string receipt, string signature)
	{
		Debug.Log("Tenjin: transaction " + productId + " x" + quantity + " at " + unitPrice.ToString(CultureInfo.InvariantCulture) + " " + currencyCode
			+ (transactionId != null ? ", transaction " + transactionId : "")
			+ (receipt != null ? ", receipt of " + receipt.Length + " chars" : ", no receipt")
			+ (signature != null ? ", signed" : "")
			+ " (key " + apiKey + ")");
	}
}
