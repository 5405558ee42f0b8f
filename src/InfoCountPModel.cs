/*
 * Shows the start count of the selected actor when its behaviour is numeric. SetCount changes that
 * count through a command at the actor's cell. The displayed value then follows the behaviour's
 * StartCount binding rather than being set directly.
 */
using MonsterLove.Data;
using UnityEngine;

public class InfoCountPModel : MonoBehaviour
{
	public PropertyStore<bool> visible = new PropertyStore<bool>(false);
	public PropertyStore<int> selectedCount = new PropertyStore<int>(4);

	private DrawManager drawManager;
	private IActor selectedActor;
	private INodeBehaviourNumeric selected;

	void Start()
	{
		this.drawManager = Main.GetManager<DrawManager>();

		this.drawManager.activeSelection.Bind(OnSelectedChanged);
	}

	public void SetCount(int count)
	{
		if(this.selected != null)
		{
			// The check is on selected, but selectedActor is always set together with it in
			// OnSelectedChanged.
			CmdSetActorCount.Perform(this.selectedActor.Cell.position, count);
		}
	}

	private void OnSelectedChanged(IActor actor)
	{
		// The unbind here targets StartCount, matching the bind below.
		if(this.selected != null)
		{
			this.selected.StartCount.Unbind(OnCountChanged);
		}

		this.selectedActor = null;
		this.selected = null;

		if(actor != null)
		{
			// Any other behaviour leaves selected null, which hides the panel.
			this.selected = actor.Hub.Behaviour as INodeBehaviourNumeric;
		}

		if (this.selected != null)
		{
			this.selectedActor = actor;
			this.selected.StartCount.Bind(OnCountChanged);

			this.visible.Value = true;
		}
		else
		{
			this.visible.Value = false;
		}
	}

	private void OnCountChanged(int count)
	{
		this.selectedCount.Value = count;
    }
}
