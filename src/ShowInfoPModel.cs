/*
 * Editor-only toggle for the node manager's info display; showInfo mirrors the manager's flag
 * through a binding.
 */
using MonsterLove.Data;
using UnityEngine;

public class ShowInfoPModel : MonoBehaviour
{
    public PropertyStore<bool> visible = new PropertyStore<bool>(false);
    public PropertyStore<bool> showInfo = new PropertyStore<bool>(false);

    private NodeManager nodeManager;
    private TileManager tileManager;

    private void Start()
    {
        nodeManager = Main.GetManager<NodeManager>();
        nodeManager.showInfo.Bind(showInfo);
        visible.Value = Application.isEditor;
    }

    public void ToggleShowInfo()
    {
        // Flips the manager's flag, which flows back into showInfo through the binding.
        nodeManager.SetShowInfo(!nodeManager.showInfo.Value);
    }
}
