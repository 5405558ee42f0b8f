/*
 * Raises Triggered only for left-button clicks. The optional bg image marks the selected state.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SimpleSelectableBtn : MonoBehaviour, IPointerClickHandler
{
	public event Action Triggered;

	public Image bg;

	Button button;

	void Awake() {
		button = GetComponent<Button>();
	}

	public void OnPointerClick(PointerEventData eventData) {
		if (eventData.button == PointerEventData.InputButton.Left) {
			Triggered.Dispatch();
		}
	}

	/// <summary>
	/// Write-only property that shows bg when true and hides it when false.
	/// </summary>
	public bool Selected {
		set {
			if (bg != null) { bg.gameObject.SetActive(value); }
		}
	}
}
