/*
 * A UI button that reports its configured draw mode through Triggered when clicked, and shows or
 * hides its background to mark selection.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DrawModeButton : MonoBehaviour
{
	public DrawManager.Modes mode;
	public event Action<DrawManager.Modes> Triggered;

	public Image bg;
	
	private Button button;
	
	void Awake()
	{
		button = GetComponent<Button>();
		button.onClick.AddListener(OnTriggered);
	}

	void OnTriggered()
	{
		Triggered.Dispatch(mode);
	}

	public bool Selected
	{
		set
		{
			bg.gameObject.SetActive(value);
		}
	}
}
