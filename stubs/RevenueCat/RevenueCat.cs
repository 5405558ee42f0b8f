// Stand-in for the game's RevenueCat in-app purchase wrapper (mobile billing): there is no store on these machines, so
// the purchase flag stays false and both a purchase and a restore end in the error event. Nothing here ever sets it paid.
using System;
using MonsterLove.Data;
using UnityEngine;

public class RevenueCat : MonoBehaviour
{
	static RevenueCat current;

	/// <summary>The scene's wrapper, made on first use when the scene has none.</summary>
	public static RevenueCat instance
	{
		get
		{
			if(current == null) current = new GameObject("RevenueCat").AddComponent<RevenueCat>();
			return current;
		}
	}

	/// <summary>Whether the full game has been bought: false, as no purchase can complete here.</summary>
	public PropertyStore<bool> hasTheThing = new PropertyStore<bool>(false);

	public event Action OnComplete;
	public event Action OnErorr;

	void Awake()
	{
		if(current == null) current = this;
	}

	/// <summary>Asks the store to buy the full game; with no store reachable it fails.</summary>
	public void GetTheThing()
	{
		Debug.Log("[billing] purchase failed: no store available (not paid)");
		Fail();
	}

	/// <summary>Asks the store for earlier purchases; with no store reachable there are none.</summary>
	public void RestorePurchases()
	{
		Debug.Log("[billing] restore failed: no store available (nothing restored)");
		Fail();
	}

	void Fail()
	{
		if(OnErorr != null) OnErorr();
	}
}
