/*
 * Reports its configured share target through Triggered when its Button is clicked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShareToBtn : MonoBehaviour
{
	public Action<ShareToPModel.Targets> Triggered;
	public ShareToPModel.Targets target;
	
	private Button button;
	
	
	void Awake()
	{
		button = GetComponent<Button>();
		button.onClick.AddListener(OnButtonTriggered);
	}

	void OnButtonTriggered()
	{
		Triggered.Dispatch(target);
	}
}
