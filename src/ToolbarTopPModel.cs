/*
 * Presenter for the top toolbar. It mirrors the level name and undo/redo availability from their
 * managers and forwards the toolbar's actions to LevelManager, UndoManager, CameraManager and
 * ViewController. Reloading asks for confirmation through DialogPModel first.
 */
using UnityEngine;
using I2.Loc;
using MonsterLove.Data;

public class ToolbarTopPModel : MonoBehaviour
{
    #region Mdel
    public PropertyStore<bool> undoAvailable = new PropertyStore<bool>();
    public PropertyStore<bool> redoAvailable = new PropertyStore<bool>();
    public PropertyStore<string> levelName = new PropertyStore<string>(string.Empty);
    public PropertyStore<bool> levelIsCampaign = new PropertyStore<bool>(false);
    public DialogConfirmRequest confirmReload;
    #endregion

    #region Private
    ViewController viewController;
    LevelManager levelManager;
    CameraManager camManager;
    UndoManager undoManager;
    DialogPModel dialogPModel;

    #endregion

    void Awake()
    {
        levelManager = Main.GetManager<LevelManager>();
        viewController = Main.GetView<ViewController>();
        dialogPModel = Main.GetView<DialogPModel>();
        camManager = Main.GetManager<CameraManager>();

        undoManager = Main.GetManager<UndoManager>();

        // Binds the manager's properties into these stores, so levelName, undoAvailable and
        // redoAvailable follow their managers without further calls here.
        levelManager.levelName.Bind(levelName);
        levelManager.LevelLoaded += OnLevelLoaded;

        undoManager.undoAvailable.Bind(undoAvailable);
        undoManager.redoAvailable.Bind(redoAvailable);
    }

    void OnLevelLoaded()
    {
        // Campaign status changes only when a level loads.
        levelIsCampaign.Value = levelManager.CurrentLevel.IsCampaign;
    }

    public void SaveLevel()
    {
        levelManager.Save(levelManager.CurrentLevel);
    }

    public void ResetLevel()
    {
        // The callback is set on the shared request each time before it is shown; only a confirmed
        // answer reloads.
        confirmReload.onCompleted = ResetConfirmed;
        dialogPModel.ShowConfirm(confirmReload);
    }

    void ResetConfirmed(bool confirmed)
    {
        if (confirmed)
        {
            levelManager.ReloadLevel();
        }
    }

    public void PreviewLevel()
    {
        viewController.PreviewEnterPlayMode();
    }

    public void ResetCamera()
    {
        camManager.Reset();
    }

    public void ToggelMenu()
    {
        viewController.ToggleMenu();
    }

    public void Undo()
    {
        undoManager.Undo();
    }

    public void Redo()
    {
        undoManager.Redo();
    }
}
