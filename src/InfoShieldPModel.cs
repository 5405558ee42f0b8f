/*
 * Shows a shield toggle for a selected trigger behaviour that reports it can be shielded. Its
 * value is bound from the behaviour's Shielded property. SetValue changes shielding through a
 * command at the selected actor's cell rather than writing the value directly.
 */
using MonsterLove.Data;
using UnityEngine;

public class InfoShieldPModel : MonoBehaviour
{
    public PropertyStore<bool> visible = new PropertyStore<bool>(false);
    public PropertyStore<bool> value = new PropertyStore<bool>(false);

    private DrawManager drawManager;
    private IActor selectedActor;
    private INodeBehaviourTrigger selected;

    void Awake()
    {
        this.drawManager = Main.GetManager<DrawManager>();

        // Bound in Awake, so selection changes are followed from before Start.
        this.drawManager.activeSelection.Bind(OnActiveSelectionChanged);
    }

    private void SetVisible(bool isVisible)
	{
		this.visible.Value = isVisible;
    }

    public void SetValue(bool newValue)
	{
		if (selected == null)
		{
			return;
		}

		CmdSetActorShielded.Perform(selectedActor.Cell.position, newValue);
    }

	private void OnActiveSelectionChanged(IActor actor)
	{
		if(selected != null)
		{
			this.selected.Shielded.Unbind(this.value);
		}

		this.selectedActor = null;
		this.selected = null;

		if (actor != null)
		{
			this.selected = actor.Hub.Behaviour as INodeBehaviourTrigger;
		}

		if (this.selected != null && this.selected.CanBeShielded)
		{
			this.selectedActor = actor;
			this.selected.Shielded.Bind(this.value);
			SetVisible(true);
		}
		else
		{
			// Needed because selected may hold a trigger that cannot be shielded, which must not
			// stay selected.
			this.selected = null;
			this.selectedActor = null;
			SetVisible(false);
		}
	}
}
