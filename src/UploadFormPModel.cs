/*
 * Presenter for the level upload form, run by a three-state machine whose state is copied into the
 * state property. It stays in Capture while the form is filled, Send during an upload, and Result
 * once the upload succeeds or fails. Showing the form takes a new screenshot for the preview and
 * resets title, description and result when the level has changed. The submit button is labelled
 * for upload or update depending on whether the current user owns the level's Steam entry. Publish
 * saves the level under the entered title, uploads it through SteamService and turns the outcome
 * into a localized result message.
 */
using I2.Loc;
using MonsterLove.Data;
using MonsterLove.StateMachine;
using UnityEngine;

public class UploadFormPModel : MonoBehaviour
{
    #region Model
    public PropertyStore<bool> visible = new PropertyStore<bool>(false);
    public PropertyStore<Texture2D> imagePreview = new PropertyStore<Texture2D>(null);
    public PropertyStore<string> title = new PropertyStore<string>(string.Empty);
    public PropertyStore<string> description = new PropertyStore<string>(string.Empty);
    public PropertyStore<string> result = new PropertyStore<string>(string.Empty);    
    public PropertyStore<string> submitLabel = new PropertyStore<string>(string.Empty);
    public PropertyStore<States> state = new PropertyStore<States>(States.Capture);
    #endregion

    #region Private
    LevelManager levelManager;
    SteamService steamService;
    CameraCapture camCapture;
    /// <summary>
    /// Uid of the level the form was last shown for; a different uid resets the text fields.
    /// </summary>
    string lastLevelID;
    bool refreshPreview;
    #endregion

    #region StateMachine
    public enum States { Capture, Send, Result }
    StateMachine<States> fsm;
    #endregion

    private void Awake()
    {
        levelManager = Main.GetManager<LevelManager>();
        steamService = Persistent.GetPersistent<SteamService>();
        camCapture = Camera.main.GetComponent<CameraCapture>();
        // Changed is subscribed before the initial ChangeState, so state receives Capture.
        fsm = StateMachine<States>.Initialize(this);
        fsm.Changed += OnStateChanged;

        fsm.ChangeState(States.Capture); //Set to initial State
    }

    public void SetVisilbe(bool isVisible)
    {
        visible.Value = isVisible;

        if (visible.Value)
        {
            //If level has change update the metadata
            bool levelChanged = lastLevelID != levelManager.CurrentLevel.uid;

            // Subscribes before requesting the screenshot; SetImagePreview unsubscribes itself, so
            // the handler runs for one refresh per show.
            camCapture.ScreenshotRefreshed += SetImagePreview;
            camCapture.Screenshot();

            if (levelChanged)
            {
                title.Value = levelManager.CurrentLevel.name;
                description.Value = string.Empty;
                result.Value = string.Empty;
            }

            // Stays false for a level with no steamData, so the plain upload label is used.
            bool currentStatus = false;

            if (levelManager.CurrentLevel.steamData != null)
            {
                currentStatus = steamService.CompareUser(levelManager.CurrentLevel.steamData.ownerID);
            }                                    

            submitLabel.Value = currentStatus ? ScriptLocalization.Browser.BrowserUploadButtonUpdate : ScriptLocalization.Browser.BrowserUploadButton;
            
            lastLevelID = levelManager.CurrentLevel.uid;
        }       
        else
        {
            // Hiding after a result returns to Capture so the next show starts from the form;
            // hiding in Capture or Send leaves the state unchanged.
            if(fsm.State == States.Result)fsm.ChangeState(States.Capture);
        }
    }

    public void SetTitle(string newTitle)
    {
        title.Value = newTitle;
    }

    public void SetDescription(string newDescription)
    {
        description.Value = newDescription;
    }

    public void SetImagePreview(Texture2D preview)
    {
        camCapture.ScreenshotRefreshed -= SetImagePreview;
        imagePreview.Value = preview;
    }

    /// <summary>
    /// Acts only from Result; in other states nothing changes.
    /// </summary>
    public void AcceptAndRestart()
    {
        if (fsm.State == States.Result) fsm.ChangeState(States.Capture);
    }

    #region State Machine
    void OnStateChanged(States newState)
    {
        state.Value = newState;
    }

    #region Submit
    /// <summary>
    /// Enters Send, saves the current level under the entered title, then uploads. Both callbacks
    /// store a message, move to Result and call SetVisilbe(true) again. That refreshes the
    /// screenshot and label; the fields and state stay as they are because the level uid is
    /// unchanged.
    /// </summary>
    public void Publish()
    {        
         fsm.ChangeState(States.Send);

        var metaData = levelManager.CurrentLevel;

        metaData.name = title.Value;

        levelManager.Save(metaData);

        // The save and path callbacks let the upload service write and locate the level file
        // through LevelManager.
        ShareUploadVO shareUploadObject = new ShareUploadVO
        {
            title = title.Value,
            description = description.Value,
            imagePreview = imagePreview.Value,
            levelMetaData = metaData,
            fileSaveAction = levelManager.Save,
            filePathAction = levelManager.GetPath
        };

        steamService.Upload(shareUploadObject).Done(() => {
            this.result.Value = ScriptLocalization.Sharing.ShareResultOkSteam;

            fsm.ChangeState(States.Result);
            SetVisilbe(true); //Keep Control Visible
        }, ex =>
        {
            Debug.LogError(ex);
            // Plain exceptions and service errors with no case below show the raw exception
            // message; Unknown appends that message to its localized text.
            string output = ex.Message;

            if(ex is ServiceException)
            switch (((ServiceException)ex).error)
            {
                case ServiceExceptionError.ConnectionError:
                    output = ScriptLocalization.Sharing.ShareResultConnectionError;
                    break;
                case ServiceExceptionError.CurrentOperationInProgress:
                    output = ScriptLocalization.Sharing.ShareResultCurrentOperationInProgress;
                    break;
                case ServiceExceptionError.FileIOError:
                    output = ScriptLocalization.Sharing.ShareResultFileIOError;
                    break;
                case ServiceExceptionError.SteamNeedsToAcceptTerms:
                    output = ScriptLocalization.Sharing.ShareResultSteamNeedsToAcceptTerms;
                    break;
                case ServiceExceptionError.SteamNotAvailable:
                    output = ScriptLocalization.Sharing.ShareResultSteamNotAvailable;
                    break;
                case ServiceExceptionError.SteamNotLoggedIn:
                    output = ScriptLocalization.Sharing.ShareResultSteamNotLoggedIn;
                    break;
                case ServiceExceptionError.Timeout:
                    output = ScriptLocalization.Sharing.ShareResultTimeout;
                    break;
                case ServiceExceptionError.UserIsBanned:
                    output = ScriptLocalization.Sharing.ShareResultUserIsBanned;
                    break;
                case ServiceExceptionError.Unknown:
                    output = ScriptLocalization.Sharing.ShareResultUnknown + "\n Error code: " + ex.Message;
                    break;
            }            

            this.result.Value = output;

            fsm.ChangeState(States.Result);
            SetVisilbe(true); //Keep Control Visible
        });
    }

    #endregion

    #endregion
}
