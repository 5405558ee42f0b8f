/*
 * Holds a numeric grid time setting with an expanded flag and label, and leaves applying a new
 * value to subclasses.
 */
using MonsterLove.Data;
using UnityEngine;

public class GridTimePModel : MonoBehaviour {
	public PropertyStore<float> value = new PropertyStore<float>(4f);
	public PropertyStore<bool> expanded = new PropertyStore<bool>(false);
	public PropertyStore<string> label = new PropertyStore<string>(string.Empty);

	public GridPModel parent;

	public void SetExpanded(bool isExpanded)
	{
		this.expanded.Value = isExpanded;
	}


	/// <summary>
	/// Does nothing here; a subclass overrides it to apply the value.
	/// </summary>
	public virtual void SetValue(float value) { }

	public void ToggleExpanded()
	{
		SetExpanded(!this.expanded.Value);
	}
}
