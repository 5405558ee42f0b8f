/*
 * Hooks level load and completion events from the LevelManager, except in the editor or exhibit
 * mode.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class AnalyticsManager : MonoBehaviour
{
    private LevelManager levelManager;
    private GraphManager graphManager;

    void Awake()
    {
        // Returning here leaves both managers unset and no handlers attached, so the handlers
        // never run.
        if(Application.isEditor || Main.exhibitMode) return;
        levelManager = Main.GetManager<LevelManager>();
        graphManager = Main.GetManager<GraphManager>();

        levelManager.LevelLoaded += OnLevelLoaded;
        levelManager.LevelCompleted += OnLevelCompleted;
    }

    void OnLevelLoaded()
    {
        if (levelManager.IsCurrentLevelCampaign)
        {

        }
    }

    void OnLevelCompleted(bool success)
    {
        if (levelManager.IsCurrentLevelCampaign)
        {

        }
    }
}
