// Stand-in for UnityEngine's small engine enums that Transform and Object name (engine): Space and HideFlags.
using System;

namespace UnityEngine
{
	/// <summary>The frame a Translate or Rotate is given in.</summary>
	public enum Space
	{
		World = 0,
		Self = 1
	}

	/// <summary>Editor/save visibility bits of an object; the stand-in only stores them.</summary>
	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSaveInEditor = 4,
		NotEditable = 8,
		DontSaveInBuild = 16,
		DontUnloadUnusedAsset = 32,
		DontSave = 52,
		HideAndDontSave = 61
	}
}
