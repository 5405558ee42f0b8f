using MonsterLove.Data;
using UnityEngine;

/// <summary>
/// Shows note details whenever the selection is a Node (the selection holds the tile under it).
/// </summary>
public class InfoNotePModel : MonoBehaviour
{
	public PropertyStore<bool> visible = new PropertyStore<bool>(false);
	public PropertyStore<Node> selected = new PropertyStore<Node>(null);

	private DrawManager drawManager;

	void Start()
	{
		this.drawManager = Main.GetManager<DrawManager>();

		this.drawManager.activeSelection.Bind(OnSelectionChanged);
	}

	private void OnSelectionChanged(IActor actor)
	{
		Node node = actor.ResolveNodeFromTile() as Node;
		this.selected.Value = node;

		this.visible.Value = node != null;
	}
}
