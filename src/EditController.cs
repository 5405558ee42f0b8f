/*
 * Routes the publish action: in demo or exhibit mode it opens the community panel instead of the
 * upload form.
 */
using UnityEngine;
using UnityEngine.UI;
using MonsterLove.StateMachine;
using TMPro;
using UnityEngine.EventSystems;
using MonsterLove.Collections;

public class EditController : MonoBehaviour {
    public DialogRequest steamNotAvailAlert;
    private UploadFormPModel uploadViewModel;
    private DemoCommunityPModel demoPModel;
    private DialogPModel dialogPModel;

    // Use this for initialization
    void Start () {
        // The lookups happen in Start, so PublishToSteam relies on Start having run first.
        uploadViewModel = Main.GetView<UploadFormPModel>();
        dialogPModel = Main.GetView<DialogPModel>();
        demoPModel = Main.GetView<DemoCommunityPModel>();
    }

    public void PublishToSteam()
    {

        // Either mode skips the upload form entirely.
        if (Main.instance.demoMode|| Main.instance.enableExhibitMode)
        {
            demoPModel.SetCommunityVisible(true);
            return;
        }

        uploadViewModel.SetVisilbe(true);
    }
}
