/*
 * Gives an IFindable a "name-GUID" id and keeps a static lookup from id to Identity so items can
 * be found by id. An entry is added on construction, removed when the item raises
 * FindableDestroyed, and re-keyed on Deserialize.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Identity : ISerializable
{
	private const int highWatermark = 512;
	string uid;
	public string UID
	{
		get => uid;
		set => uid = value;
	}
	
	string name;
	public string Name => name;
	
	IFindable target;
	/// <summary>
	/// Initial capacity of 512; Add throws on a duplicate uid.
	/// </summary>
	static Dictionary<string, Identity> lookup = new Dictionary<string, Identity>(highWatermark);

	public Identity(IFindable item, string name)
	{
		target = item;
		this.name = name;
		uid = name + "-" + Guid.NewGuid();
		target.FindableDestroyed += OnItemDestoryed;
		RegisterID(this);
	}

	void OnItemDestoryed(IFindable target)
	{
		if (this.target == target)
		{
			UnregisterID(this);
			target.FindableDestroyed -= OnItemDestoryed;
		}
		else
		{
			Debug.LogError($"The target that triggered this destroyed event does not match the target this id was created for. HOW? local target {this.target?.ToString()} evt target {target?.ToString()}");
		}
	}

	public object Serialize()
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("uid", uid);
		data.Add("name", name);
		return data;
	}
	
	public static void RegisterID(Identity id)
	{
		lookup.Add(id.UID, id);
	}

	public static void UnregisterID(Identity id)
	{
		lookup.Remove(id.UID);
	}

	/// <summary>
	/// Throws ArgumentException for an unknown uid, and the cast throws if the target is not a T.
	/// </summary>
	public static T FindItemByID<T>(string uid) where T: IFindable
	{
		if (lookup.TryGetValue(uid, out var item))
		{
			return (T)item.target;
		}
		throw new ArgumentException("Identity.FindItemByID: Could not find item with UID " + uid);
	}

	public void Deserialize(object data)
	{
		var dataDict = (Dictionary<string, object>)data;

		// Unregistered first so the old key is removed; missing keys keep current values, then the
		// entry is re-added under the loaded uid.
		UnregisterID(this);
		
		if (dataDict.ContainsKey("uid"))
		{
			this.uid = (string)dataDict["uid"];
		}
		
		if (dataDict.ContainsKey("name"))
		{
			this.name = (string)dataDict["name"];
		}
		
		RegisterID(this);
	}
}
