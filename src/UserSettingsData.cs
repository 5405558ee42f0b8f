/*
 * Holds one profile's sound volumes and language in property stores that start at full volume and
 * an empty language. The Set methods mark the data dirty for the saver, and Serialize clears that
 * flag. Deserialize restores whichever keys are present without marking it dirty.
 */
using MonsterLove.Data;
using System.Collections.Generic;
using UnityEngine;

public class UserSettingsData : ISerializable
{
	public PropertyStore<float> volSFX = new PropertyStore<float>(1f);
	public PropertyStore<float> volMusic = new PropertyStore<float>(1f);
	public PropertyStore<string> lang = new PropertyStore<string>(string.Empty);
	
	private bool dirty;


	public void SetVolumeSFX(float volume)
	{
		this.volSFX.Value = volume;
		// Marks the data dirty even when the value is unchanged.
		Invalidate();
	}

	public void SetVolumeMusic(float volume)
	{
		this.volMusic.Value = volume;
		Invalidate();
	}

	public void SetLang(string langValue)
	{
		this.lang.Value = langValue;
		Invalidate();
	}


	public bool IsDirty { get { return dirty; } }

	
	private void Invalidate()
	{
		this.dirty = true;
	}

	public object Serialize()
	{
		Dictionary<string, object> methodReturn = new Dictionary<string, object>();
		methodReturn.Add("volSFX", this.volSFX.Value);
		methodReturn.Add("volMusic", this.volMusic.Value);
		methodReturn.Add("lang", this.lang.Value);

		this.dirty = false;
		return methodReturn;
	}

	public void Deserialize(object data)
	{
        Dictionary<string, object> dict = (Dictionary<string, object>)data;
		if (dict.ContainsKey("volSFX"))
        {
            // Unboxing needs a stored float; a value boxed as another numeric type, such as
            // double, throws InvalidCastException.
            this.volSFX.Value = (float)dict["volSFX"];
        }
        if (dict.ContainsKey("volMusic"))
        {
            this.volMusic.Value = (float)dict["volMusic"];
        }
        if (dict.ContainsKey("lang"))
        {
            this.lang.Value = (string)dict["lang"];
        }
    }
}
