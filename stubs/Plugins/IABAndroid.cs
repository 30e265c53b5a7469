// Stand-in for the Android in-app billing plugin (IABAndroid, IABAndroidManager): billing is available, but nothing is
// ever paid here, so every purchase is answered as failed; only a test's own call reports one as complete.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class IABAndroid
{
	public static void purchaseProduct(string productId)
	{
		Debug.Log("IABAndroid: purchase of " + productId + " requested");
		IABAndroidManager.instance.answer_unpaid_later(productId);
	}
}

// Sits on the object named "IABAndroidManager", which lives across scenes.
public class IABAndroidManager : MonoBehaviour
{
	public static IABAndroidManager instance { get; private set; }

	private List<string> m_unanswered = new List<string>();

	void Awake()
	{
		instance = this;
		name = "IABAndroidManager";
		DontDestroyOnLoad(gameObject);
	}

	public bool is_billing_available()
	{
		return true;
	}

	// Tests only: reports the purchase of product_id as paid (purchase_complete(product_id) to the game).
	public static void complete_purchase_for_test(string product_id)
	{
		if (instance)
			instance.m_unanswered.Remove(product_id);
		Debug.Log("IABAndroid: purchase of " + product_id + " complete");
		send_to_game("purchase_complete", product_id);
	}

	internal void answer_unpaid_later(string product_id)
	{
		m_unanswered.Add(product_id);
		Invoke("answer_unpaid", 0f);
	}

	private void answer_unpaid()
	{
		if (m_unanswered.Count == 0)
			return;
		string product_id = m_unanswered[0];
		m_unanswered.RemoveAt(0);
		Debug.Log("IABAndroid: purchase of " + product_id + " failed: not paid");
		send_to_game("purchase_failed");
	}

	// Calls the method on every active behaviour that has it (the game's purchase handlers).
	private static void send_to_game(string method, params object[] args)
	{
		foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>())
		{
			MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			if (m != null && m.GetParameters().Length == args.Length)
				m.Invoke(b, args);
		}
	}
}
