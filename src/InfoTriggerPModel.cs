/*
 * Lets the user pick or type a trigger ID for a selected trigger behaviour. It uses a state
 * machine with Idle, Select and Input modes, whose enter and exit methods toggle the two panel
 * flags. Known trigger IDs are cached as a sorted, duplicate-free list. The list is seeded with A,
 * B and C plus every ID found on the level's trigger tiles. TriggerListUpdated fires once after a
 * level load and again whenever a new ID is added by the user.
 */
using MonsterLove.Data;
using MonsterLove.StateMachine;
using System;
using System.Collections.Generic;
using UnityEngine;

public class InfoTriggerPModel : MonoBehaviour
{
	#region Public models

	public PropertyStore<bool> selectVisible = new PropertyStore<bool>(false);
	public PropertyStore<bool> inputVisible = new PropertyStore<bool>(false);
	public PropertyStore<string> selectedID = new PropertyStore<string>("A");

	#endregion Public models

	public enum Modes
	{
		Idle,
		Select,
		Input
	}

	public event Action<List<string>> TriggerListUpdated;

	private DrawManager drawManager;
	private TileManager tileManager;

	private StateMachine<Modes> fsm;

	private IActor selectedActor;
	private INodeBehaviourTrigger selected;

	private List<string> triggerIDs = new List<string>();

	private void Awake()
	{
		// The state machine must exist before SetVisible below, which changes its state.
		fsm = StateMachine<Modes>.Initialize(this);

		drawManager = Main.GetManager<DrawManager>();
		drawManager.activeSelection.Bind(OnSelectionChanged);

		tileManager = Main.GetManager<TileManager>();

		SetVisible(false);
	}

	private void OnLevelPreload()
	{
		// Emptying the cache before a new level keeps IDs from the previous level out of the list.
		this.triggerIDs.Clear();
	}

	private void OnLevelLoad()
	{
		// always cache A,B,C
		CacheTriggerID("A", silent: true);
		CacheTriggerID("B", silent: true);
		CacheTriggerID("C", silent: true);

		for (int i = 0; i < this.tileManager.Tiles.Count; i++)
		{
			Tile tile = this.tileManager.Tiles[i];
			INodeBehaviourTrigger trigger = tile.Hub.Behaviour as INodeBehaviourTrigger;

			if (trigger != null)
			{
				CacheTriggerID(trigger.TriggerID.Value, silent: true);
			}
		}

		// IDs are cached silently above so listeners get a single update for the whole level.
		TriggerListUpdated.Dispatch(triggerIDs);
	}


	private void SetVisible(bool isVisible)
	{
		if (isVisible)
		{
			SetMode(Modes.Select);
		}
		else
		{
			SetMode(Modes.Idle);
		}
	}

	/// <summary>
	/// Returns the live cached list, so callers see later additions and sorting.
	/// </summary>
	public List<string> TriggerList
	{
		get
		{
			return triggerIDs;
		}
	}

	/// <summary>
	/// The ID is upper-cased before caching, so "b" and "B" count as the same trigger. The mode
	/// returns to Select even when nothing is selected.
	/// </summary>
	public void RequestSetTrigger(string triggerID)
	{
		if(selected != null)
		{
			string id = triggerID.ToUpperInvariant();
			
			CacheTriggerID(id, silent: false);
			CmdSetActorTrigger.Perform(selectedActor.Cell.position.Value, id);
		}

		SetMode(Modes.Select);
	}

	public void SetMode(Modes mode)
	{
		fsm.ChangeState(mode);
	}

	#region States

	private void Select_Enter()
	{
		selectVisible.Value = true;
    }

	private void Select_Exit()
	{
		selectVisible.Value = false;
	}

	  private void Input_Enter()
	{
		inputVisible.Value = true;
		
    }

	private void Input_Exit()
	{
		inputVisible.Value = false;
	}

    #endregion States

    /// <summary>
    /// The old behaviour's TriggerID is unbound before rebinding; a non-trigger selection switches
    /// to Idle, hiding both panels.
    /// </summary>
    private void OnSelectionChanged(IActor actor)
	{
		if(selected != null)
		{
			this.selected.TriggerID.Unbind(this.selectedID);
		}

		this.selected = null;
		this.selectedActor = null;

		if(actor != null)
		{
			this.selected = actor.Hub.Behaviour as INodeBehaviourTrigger;
		}

		if(selected != null)
		{
			this.selectedActor = actor;
			selected.TriggerID.Bind(selectedID);

			SetVisible(true);
		}
		else
		{
			SetVisible(false);
		}
	}

	/// <summary>
	/// Duplicates are ignored and the list is re-sorted after each addition. Example: with A, B, C
	/// cached, adding D gives A, B, C, D and dispatches unless silent; adding B again changes
	/// nothing and dispatches nothing.
	/// </summary>
	private void CacheTriggerID(string id, bool silent = false)
	{
		if(!triggerIDs.Contains(id))
		{
			triggerIDs.Add(id);
			triggerIDs.Sort();

			if(!silent)
			{
				TriggerListUpdated.Dispatch(triggerIDs);
			}
		}
	}
}
