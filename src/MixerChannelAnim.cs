/*
 * Animates one mixer channel's background tab with a small state machine: the tab's width and x
 * position slide toward values configured per state, and corner images appear while the channel is
 * selected. View-model changes to selection and track assignment, and pointer enter and exit, are
 * raised as driver events, and each state decides where an event moves it. ChooseIdle is a routing
 * state that immediately moves to Idle when a track is assigned and to IdleAdd otherwise. Left
 * clicks raise Triggered unless the channel is already selected.
 */
using System;
using System.Collections;
using MonsterLove.Data;
using MonsterLove.StateMachine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MixerChannelAnim : MonoBehaviour,
IPointerEnterHandler,
IPointerExitHandler,
IPointerClickHandler
{
	public ResourceIdentifier id;
	MixerChannelPModel viewModel;
	public event Action Triggered;

	/// <summary>
	/// Seconds each slide runs; progress t is elapsed time divided by this value.
	/// </summary>
	public float duration;

	/// <summary>
	/// Tab widths per state: Default for Idle, Add for IdleAdd, Hover and Selected for those
	/// states; the xPos fields hold the matching anchored x positions.
	/// </summary>
	public float sizeXDefault;
	public float sizeXAdd;
	public float sizeXHover;
	public float sizeXSelected;

	public float xPosDefault;
	public float xPosAdd;
	public float xPosHover;
	public float xPosSelected;
	
	public RectTransform bg;
	public Image cornerTL;
	public Image cornerBL;

	StateMachine<States, Driver> fsm;
	/// <summary>
	/// Lets deselection return to Hover instead of idle while the pointer is still over the
	/// channel.
	/// </summary>
	private bool hasPointer;
	/// <summary>
	/// Handle of the running Selected slide, kept so Selected_Exit can stop that exact coroutine.
	/// </summary>
	private Coroutine selectedAnim;

	private void Awake()
	{
		viewModel = Main.GetView <MixerChannelPModel> (id);
		fsm = new StateMachine<States, Driver>(this);

		// Background and corner colors come from this channel's track definition and are set once
		// here.
		var trackDef = Main.GetManager<TrackManager>().trackDefs.GetTrackDefinition(viewModel.channelId);
		var col = trackDef.tileColor;
		cornerBL.color = col;
		cornerTL.color = col;
		
		// Corners start hidden; only the Selected state shows them.
		cornerTL.gameObject.SetActive(false);
		cornerBL.gameObject.SetActive(false);
		
		bg.GetComponent<Image>().color = col;
		
		viewModel.selected.Bind(OnSelected);
		viewModel.track.Bind(OnTrackChanged);

		// ChooseIdle's enter immediately redirects to Idle or IdleAdd based on the current track.
		fsm.ChangeState(States.ChooseIdle);
	}

	void OnTrackChanged(Cadence.Track track)
	{
		if (track != null)
		{
			fsm.Driver.OnTrackAssigned.Invoke();
		}
		else
		{
			fsm.Driver.OnTrackUnassigned.Invoke();
		}
	}

	void OnSelected(bool selected)
	{
		if (selected)
		{
			fsm.Driver.OnSelected.Invoke();
		}
		else
		{
			fsm.Driver.OnDeselected.Invoke();
		}
	}

	#region IPointerEnterHandler implementation
	public void OnPointerEnter (PointerEventData eventData)
	{
		hasPointer = true;
		fsm.Driver.OnPointerEnter.Invoke();
	}
	#endregion

	#region IPointerExitHandler implementation
	public void OnPointerExit (PointerEventData eventData)
	{
		hasPointer = false;
		fsm.Driver.OnPointerExit.Invoke();
	}
	#endregion
	
	#region IPointerClickHandler implementation
	public void OnPointerClick (PointerEventData eventData)
	{
		// A click on an already selected channel raises nothing, and only the left button counts.
		if (eventData.button == PointerEventData.InputButton.Left && fsm.State != States.Selected)
		{
			Triggered.Dispatch();
		}
	}
	#endregion
	
	enum States
	{
		ChooseIdle,
		Idle,
		IdleAdd,
		Hover,
		Selected
	}

	/// <summary>
	/// Event names routed to state methods; a state reacts only to events it has a State_Event
	/// method for, so Idle, for example, has no response to OnPointerExit.
	/// </summary>
	class Driver
	{
		public StateEvent OnPointerEnter;
		public StateEvent OnPointerExit;
		public StateEvent OnTrackAssigned;
		public StateEvent OnTrackUnassigned;
		public StateEvent OnSelected;
		public StateEvent OnDeselected;
	}

	#region ChooseIdle
	private void ChooseIdle_Enter()
	{
		// Reads the current track value rather than an event, so it routes correctly both at
		// startup and when leaving Hover or Selected.
		if (viewModel.track.Value != null)
		{
			fsm.ChangeState(States.Idle);
		}
		else
		{
			fsm.ChangeState(States.IdleAdd);	
		}
	}
	#endregion
	
	#region IdleAdd
	void IdleAdd_Enter()
	{
		// StartCoroutine cannot run on an inactive object, so an inactive channel snaps straight
		// to the IdleAdd size and position.
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(IdleAdd_Anim());
		}
		else
		{
			var rectSize = bg.sizeDelta;
			rectSize.x = sizeXAdd;
			bg.sizeDelta = rectSize;
	
			var rectPos = bg.anchoredPosition;
			rectPos.x = xPosAdd;
			bg.anchoredPosition = rectPos;	
		}
	}
	IEnumerator IdleAdd_Anim()
	{
		var startTime = Time.time;
		float t = 0;
		while(t <= 1)
		{
			// Each frame lerps from the current value rather than the start value, so the motion
			// eases out; with duration 0.2, at 0.1 s t is 0.5 and the tab covers half its
			// remaining distance. On the first frame t exceeds 1, Lerp clamps, the target is
			// reached exactly and the loop ends.
			t = (Time.time-startTime) / duration;
			
			var rectSize = bg.sizeDelta;
			rectSize.x = Mathf.Lerp(rectSize.x, sizeXAdd, t);
			bg.sizeDelta = rectSize;
			
			var rectPos = bg.anchoredPosition;
			rectPos.x = Mathf.Lerp(rectPos.x, xPosAdd, t);
			bg.anchoredPosition = rectPos;
			
			yield return null;
		}
		
	}
	void IdleAdd_OnSelected(){ fsm.ChangeState(States.Selected); }
	void IdleAdd_OnPointerEnter(){fsm.ChangeState(States.Hover); }
	void IdleAdd_OnTrackAssigned() { fsm.ChangeState(States.Idle); }
	void IdleAdd_Exit()
	{
		StopCoroutine(IdleAdd_Anim());
	}
	#endregion
	
	#region Idle
	void Idle_Enter()
	{
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(Idle_Anim());
		}
		else
		{
			var rectSize = bg.sizeDelta;
			rectSize.x = sizeXDefault;
			bg.sizeDelta = rectSize;
	
			var rectPos = bg.anchoredPosition;
			rectPos.x = xPosDefault;
			bg.anchoredPosition = rectPos;		
		}
	}
	IEnumerator Idle_Anim()
	{
		var startTime = Time.time;
		float t = 0;
		while(t <= 1)
		{
			t = (Time.time-startTime) / duration;
			
			var rectSize = bg.sizeDelta;
			rectSize.x = Mathf.Lerp(rectSize.x, sizeXDefault, t);
			bg.sizeDelta = rectSize;
	
			var rectPos = bg.anchoredPosition;
			rectPos.x = Mathf.Lerp(rectPos.x, xPosDefault, t);
			bg.anchoredPosition = rectPos;

			yield return null;
		}
	}
	void Idle_OnSelected() { fsm.ChangeState(States.Selected); }
	void Idle_OnPointerEnter() { fsm.ChangeState(States.Hover); }
	void Idle_OnTrackUnassigned() { fsm.ChangeState(States.IdleAdd); }
	void Idle_Exit()
	{
		StopCoroutine(Idle_Anim());
	}
	#endregion
	
	#region Hover
	void Hover_Enter()
	{
		StartCoroutine(Hover_Anim());
	}
	IEnumerator Hover_Anim()
	{
		var startTime = Time.time;
		float t = 0;
		while(t <= 1)
		{
			t = (Time.time-startTime) / duration;
			
			var rectSize = bg.sizeDelta;
			rectSize.x = Mathf.Lerp(rectSize.x, sizeXHover, t);
			bg.sizeDelta = rectSize;
	
			var rectPos = bg.anchoredPosition;
			rectPos.x = Mathf.Lerp(rectPos.x, xPosHover, t);
			bg.anchoredPosition = rectPos;
			yield return null;
		}
	}
	void Hover_OnSelected() { fsm.ChangeState(States.Selected); }
	/// <summary>
	/// Leaving hover goes through ChooseIdle so the tab returns to Idle or IdleAdd depending on
	/// whether a track is assigned.
	/// </summary>
	void Hover_OnPointerExit() {fsm.ChangeState(States.ChooseIdle); }
	void Hover_Exit()
	{
		StopCoroutine(Hover_Anim());
	}
	#endregion

	#region Selected
	void Selected_Enter()
	{
		if (gameObject.activeInHierarchy)
		{
			selectedAnim = StartCoroutine(Selected_Anim());
		}
		else
		{
			var rectSize = bg.sizeDelta;
			rectSize.x = sizeXSelected;
			bg.sizeDelta = rectSize;
			var rectPos = bg.anchoredPosition;
			rectPos.x = xPosSelected;
			bg.anchoredPosition = rectPos;
			
			cornerTL.gameObject.SetActive(true);
			cornerBL.gameObject.SetActive(true);	
		}
	}
	IEnumerator Selected_Anim()
	{
		var startTime = Time.time;
		float t = 0;
		while(t <= 1)
		{
			t = (Time.time-startTime) / duration;
			
			var rectSize = bg.sizeDelta;
			rectSize.x = Mathf.Lerp(rectSize.x, sizeXSelected, t);
			bg.sizeDelta = rectSize;

			var rectPos = bg.anchoredPosition;
			rectPos.x = Mathf.Lerp(rectPos.x, xPosSelected, t);
			bg.anchoredPosition = rectPos;
			
			// Corners appear once the slide passes 80 percent of its duration.
			if (t > 0.8f)
			{
				cornerTL.gameObject.SetActive(true);
				cornerBL.gameObject.SetActive(true);
			}
			yield return null;
		}
		
		

	}
	void Selected_OnDeselected() { 
		// If the pointer is still over the channel, deselection goes back to Hover rather than
		// idle.
		if (hasPointer)
		{
			fsm.ChangeState(States.Hover);
		}
		else
		{
			fsm.ChangeState(States.ChooseIdle);
		}
	}
	void Selected_Exit()
	{
		// Leaving Selected hides the corners and stops the slide even if it had not finished.
		cornerTL.gameObject.SetActive(false);
		cornerBL.gameObject.SetActive(false);
		if (selectedAnim != null)
		{
			StopCoroutine(selectedAnim);
			selectedAnim = null;
		}
	}
	#endregion
}
