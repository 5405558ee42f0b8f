/*
 * Bridges Steam Workshop (UGC) calls into RSG promises for a Unity component: uploading a level,
 * running gallery queries, downloading items, reading and setting the user's vote, and looking up
 * user names. Each asynchronous Steam request is tied to a CallResult or Callback held in a field,
 * and its handler rejects or resolves the promise the caller got back. Upload passes one
 * SteamUploadCache through five chained steps; each step fills in fields the next one reads, and
 * currentOperation blocks a second upload until the chain settles. Query likewise threads a
 * SteamQueryCache through a fetch and a per-item read, then releases the query handle. Name
 * requests that Steam can't answer at once wait in a list until a persona-change callback delivers
 * them.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using RSG;
using Steamworks;
using UnityEngine;
using Object = System.Object;
using IO = System.IO;

public class SteamService : MonoBehaviour
{
    /// <summary>
    /// The app id given to item creation, item updates and both query kinds. Download callbacks are
    /// checked against it so that results for other apps are ignored.
    /// </summary>
    private AppId_t APP_ID = new AppId_t(362800);

    /// <summary>
    /// Holds the upload chain while it runs. Upload rejects any new upload while this is non-null,
    /// and the Done handlers reset it on success or failure.
    /// </summary>
    private System.Object currentOperation;
    /// <summary>
    /// Each CallResult keeps one kind of pending Steam request alive until its reply arrives. The
    /// method that sets a field cancels the previous CallResult first, so a newer request of the
    /// same kind stops the older one's handler from running.
    /// </summary>
    private CallResult<CreateItemResult_t> resultCreateItem;
    private CallResult<SubmitItemUpdateResult_t> resultSubmitItem;
    private CallResult<SteamUGCQueryCompleted_t> resultQuery;
    private CallResult<GetUserItemVoteResult_t> resultGetUserVote;
    private CallResult<SetUserItemVoteResult_t> resultSetUserVote;
    /// <summary>
    /// Stored by InitiateDownload each time a download is started, replacing the previous one.
    /// </summary>
    private Callback<DownloadItemResult_t> callbackDownloaded;
    private Callback<ItemInstalled_t> callbackInstalled;
    /// <summary>
    /// Created on the first FetchUserName call and not reset afterwards in this class.
    /// </summary>
    private Callback<PersonaStateChange_t> callbackPersonaStateChanged;

    /// <summary>
    /// One slot for each FetchUserName call that Steam could not answer at once. The same user id
    /// can appear several times, and OnSteamPersonaChanged resolves and removes all of them
    /// together.
    /// </summary>
    private List<PendingUserNameSlot> pendingUsernameRequests = new List<PendingUserNameSlot>();

    /// <summary>
    /// Publishes or updates a level as a Workshop item. The returned promise rejects at once with
    /// CurrentOperationInProgress or SteamNotAvailable when those checks fail, and in that case
    /// currentOperation is left untouched.
    /// </summary>
    public IPromise Upload(ShareUploadVO formData)
    {
        if(currentOperation != null)
        {
            var errorPromise = new Promise();
            errorPromise.Reject(new ServiceException(ServiceExceptionError.CurrentOperationInProgress));
            return errorPromise;
        }

        if(SteamManager.Initialized == false)
        {
            var errorPromise = new Promise();
            errorPromise.Reject(new ServiceException(ServiceExceptionError.SteamNotAvailable));
            return errorPromise;
        }

        SteamUploadCache data = new SteamUploadCache(formData);
        
        // The order matters: CreateItem supplies fileID, which SaveFileToDisk writes into the
        // level metadata. The two save steps supply imgPath and filePath for UpdateItem, and
        // UpdateItem supplies the update handle that SubmitItem sends. A rejection at any step
        // skips the later steps.
        var promise = CreateItem(data).Then(d => SaveImageToDisk(d)).Then(d => SaveFileToDisk(d)).Then(d => UpdateItem(d)).Then(d => SubmitItem(d));

        // OnUploadComplete or OnUploadFailed clears this again when the chain settles either way.
        currentOperation = promise;
        promise.Done(OnUploadComplete, OnUploadFailed);
        
        return promise;
    }

    private void OnUploadComplete(UGCUpdateHandle_t obj)
    {
        Debug.Log("Cleaning up on success");
        currentOperation = null;
    }

    private void OnUploadComplete()
    {
        Debug.Log("Cleaning up on success");
        currentOperation = null;
    }

    private void OnUploadFailed(System.Exception exception)
    {
        Debug.Log("Cleaning up on exception");
        currentOperation = null;
    }

    /// <summary>
    /// State shared by the upload steps: the form data going in, plus the file id, saved file and
    /// image paths and update handle that the steps fill in one after another.
    /// </summary>
    private class SteamUploadCache
    {
        public ShareUploadVO formData;
        public string filePath;
        public string imgPath;

        public PublishedFileId_t fileID;
        public UGCUpdateHandle_t updateHandle;

        public SteamUploadCache(ShareUploadVO formData)
        {
            this.formData = formData;
        }
    }

    /// <summary>
    /// Resolves with data.fileID set, either by reusing the id stored in the level's metadata or by
    /// asking Steam to create a new item.
    /// </summary>
    private IPromise<SteamUploadCache> CreateItem(SteamUploadCache data)
    {
        var promise = new Promise<SteamUploadCache>();
        var steamData = data.formData.levelMetaData.steamData;

        // A level that already carries a Steam file id owned by the current user is updated in
        // place rather than published again. A level owned by someone else gets a fresh item.
        if(steamData != null && steamData.ownerID == SteamUser.GetSteamID().m_SteamID)
        {
            data.fileID = new PublishedFileId_t(steamData.steamFileID);
            promise.Resolve(data);
            return promise;
        }

        if(resultCreateItem != null)
        {
            resultCreateItem.Cancel();
        }

        resultCreateItem = CallResult<CreateItemResult_t>.Create(
            delegate(CreateItemResult_t result, bool ioFailure)
            {
                // Maps Steam's result to an error code. k_EResultOK leaves the promise pending so
                // that the checks below can resolve it.
                switch(result.m_eResult)
                {
                    case EResult.k_EResultAccessDenied:
                        promise.Reject(new ServiceException(ServiceExceptionError.UserIsBanned));
                        break;
                    
                    case EResult.k_EResultTimeout:
                        promise.Reject(new ServiceException(ServiceExceptionError.Timeout));
                        break;
                    
                    case EResult.k_EResultNotLoggedOn:
                        promise.Reject(new ServiceException(ServiceExceptionError.SteamNotLoggedIn));
                        break;
                    
                    case EResult.k_EResultOK:
                        break;
                    
                    default:
                        promise.Reject(new ServiceException(ServiceExceptionError.Unknown, result.m_eResult.ToString()));
                        break;
                }

                // Can run after a rejection from the switch; the Pending checks keep a rejected
                // promise from being rejected again or also being resolved.
                if(ioFailure && promise.CurState == PromiseState.Pending)
                {
                    promise.Reject(new ServiceException(ServiceExceptionError.FileIOError));
                }

                if(promise.CurState == PromiseState.Pending)
                {
                    data.fileID = result.m_nPublishedFileId;
                    Debug.Log("Item id created " + result.m_nPublishedFileId);
                    promise.Resolve(data);
                }
            }
        );
                   
        resultCreateItem.Set(SteamUGC.CreateItem(APP_ID, EWorkshopFileType.k_EWorkshopFileTypeFirst));
        return promise;
    }

    /// <summary>
    /// Encodes the preview texture as JPEG at quality 80 and writes it to a fixed file name in the
    /// temp folder, so each upload overwrites the previous image. Runs synchronously and returns an
    /// already-resolved promise.
    /// </summary>
    private IPromise<SteamUploadCache> SaveImageToDisk(SteamUploadCache data)
    {
        var promise = new Promise<SteamUploadCache>();
        data.imgPath = IO.Path.GetTempPath() + "cadence-steam-upload.jpg";
        byte[] bytes = data.formData.imagePreview.EncodeToJPG(80);
        IO.File.WriteAllBytes(data.imgPath, bytes);
        
        Debug.Log("Image path set to " + data.imgPath);

        promise.Resolve(data);
        return promise;
    }

    /// <summary>
    /// Stamps the level metadata with the current user's id and the item's file id, then has the
    /// caller save the level and report where it went.
    /// </summary>
    private IPromise<SteamUploadCache> SaveFileToDisk(SteamUploadCache data)
    {
        var promise = new Promise<SteamUploadCache>();
        var metaData = data.formData.levelMetaData;

        // A level with no Steam data yet gets a fresh record here before the ids are written into
        // it.
        if(metaData.steamData == null)
        {
            metaData.steamData = new ShareQueryItemResultVO();
        }

        // These values are written before fileSaveAction runs, so the saved level carries them.
        // CreateItem reads them back on a later upload to reuse the same item.
        metaData.steamData.ownerID = SteamUser.GetSteamID().m_SteamID;
        metaData.steamData.steamFileID = data.fileID.m_PublishedFileId;

        // The save callback runs first; filePathAction then supplies the path that UpdateItem
        // passes to SetItemContent.
        data.formData.fileSaveAction(metaData);
        data.filePath = data.formData.filePathAction(metaData);

        Debug.Log("Image path set to " + data.filePath);

        promise.Resolve(data);
        return promise;
    }

    /// <summary>
    /// Opens an update on the item and queues the title, description, public visibility, content
    /// and preview on the handle. Nothing is sent to Steam until SubmitItem submits that handle.
    /// </summary>
    private IPromise<SteamUploadCache> UpdateItem(SteamUploadCache data)
    {
        var promise = new Promise<SteamUploadCache>();

        Debug.Log("Data file id beign used is " + data.fileID);
        
        data.updateHandle = SteamUGC.StartItemUpdate(APP_ID, data.fileID);
        SteamUGC.SetItemTitle(data.updateHandle, data.formData.title);
        SteamUGC.SetItemDescription(data.updateHandle, data.formData.description);
        SteamUGC.SetItemVisibility(data.updateHandle, ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPublic);
        SteamUGC.SetItemContent(data.updateHandle, data.filePath);
        SteamUGC.SetItemPreview(data.updateHandle, data.imgPath);

        Debug.Log("Image update details populated");

        promise.Resolve(data);
        return promise;
    }

    /// <summary>
    /// Sends the queued update. On success it opens the Steam overlay on the item's community page
    /// and resolves with no value.
    /// </summary>
    private IPromise SubmitItem(SteamUploadCache data)
    {
        var promise = new Promise();

        if(resultSubmitItem != null)
        {
            resultSubmitItem.Cancel();
        }

        resultSubmitItem = CallResult<SubmitItemUpdateResult_t>.Create(
            delegate(SubmitItemUpdateResult_t result, bool ioFailure)
            {
                // As in CreateItem, whichever failure is seen first settles the promise, and the
                // promise resolves only if there was none.
                if(result.m_eResult != EResult.k_EResultOK)
                {
                    promise.Reject(new ServiceException(ServiceExceptionError.Unknown, result.m_eResult.ToString()));
                }

                if(ioFailure && promise.CurState == PromiseState.Pending)
                {
                    promise.Reject(new ServiceException(ServiceExceptionError.FileIOError));
                }

                if(promise.CurState == PromiseState.Pending)
                {
                    Debug.Log("Item submitted " + result.m_eResult);
                    SteamFriends.ActivateGameOverlayToWebPage("steam://url/CommunityFilePage/" + data.fileID.m_PublishedFileId.ToString());
                    promise.Resolve();
                }
            }
        );

        // The second argument is the change note that Steam records with this update.
        resultSubmitItem.Set(SteamUGC.SubmitItemUpdate(data.updateHandle, "Item Updated"));

        return promise;
    }

    /// <summary>
    /// State shared by the query steps: the query handle, Steam's result counts, the built result
    /// and the requested options.
    /// </summary>
    private class SteamQueryCache
    {
        public UGCQueryHandle_t handle;
        public uint totalResults;
        public uint numResults;
        public ShareQueryResultsVO result;
        public ShareQueryVO formData;
        
        public SteamQueryCache(ShareQueryVO formData)
        {
            this.formData = formData;
        }
    }

    /// <summary>
    /// Runs a gallery query and resolves with the items on the first page.
    /// </summary>
    public IPromise<ShareQueryResultsVO> Query(ShareQueryVO formData)
    {
        // Cancels the earlier query's CallResult so that only the newest query's reply is handled.
        if(resultQuery != null)
        {
            resultQuery.Cancel();
        }

        var data = new SteamQueryCache(formData);
        var returnPromise = FetchQuery(data).Then(d => PopulateItemDetails(d)).Transform(d => d.result);
        
        // The handle is released on both outcomes. A handle that was never created stays 0, and
        // ReleaseQueryHandle skips it.
        returnPromise.Done((ShareQueryResultsVO result) => 
        {
            ReleaseQueryHandle(data);
        },
        (Exception ex) =>
        {
            ReleaseQueryHandle(data);
        });

        return returnPromise;
    }

    /// <summary>
    /// Builds a Steam UGC query from the filter and date options, sends it, and resolves with the
    /// result counts once Steam answers. The User, Subscribed and Favourites filters list the
    /// current user's own items; the other filters query all items.
    /// </summary>
    private Promise<SteamQueryCache> FetchQuery(SteamQueryCache data)
    {
        var promise = new Promise<SteamQueryCache>();
        var filterOption = data.formData.filterOption;
        var dateOption = data.formData.dateOption;

        bool userFiles = false;

        // Only the three user-list filters take the user-query path below.
        switch(filterOption)
        {
            case GalleryFilterOptions.All:
                userFiles = false;
                break;
            
            case GalleryFilterOptions.User:
            case GalleryFilterOptions.Subscribed:
            case GalleryFilterOptions.Favourites:
                userFiles = true;
                break;
            
            case GalleryFilterOptions.New:
                userFiles = false;
                break;
            
            case GalleryFilterOptions.Friends:
                userFiles = false;
                break;
            
            case GalleryFilterOptions.Following:
                userFiles = false;
                break;
        }

        // These defaults are the values used for the User filter; Subscribed and Favourites
        // override both.
        EUserUGCList userSort = EUserUGCList.k_EUserUGCList_Published;
        EUserUGCListSortOrder userOrder = EUserUGCListSortOrder.k_EUserUGCListSortOrder_CreationOrderDesc;

        if(filterOption == GalleryFilterOptions.User)
        {
            userSort = EUserUGCList.k_EUserUGCList_Published;
            userOrder = EUserUGCListSortOrder.k_EUserUGCListSortOrder_CreationOrderDesc;
        }
        else if(filterOption == GalleryFilterOptions.Subscribed)
        {
            userSort = EUserUGCList.k_EUserUGCList_Subscribed;
            userOrder = EUserUGCListSortOrder.k_EUserUGCListSortOrder_SubscriptionDateDesc;
        }
        else if(filterOption == GalleryFilterOptions.Favourites)
        {
            userSort = EUserUGCList.k_EUserUGCList_Favorited;
            userOrder = EUserUGCListSortOrder.k_EUserUGCListSortOrder_LastUpdatedDesc;
        }

        // Used only on the all-items path. For example, All with AllTime ranks by vote, All with
        // Week ranks by trend, and New ranks by publication date.
        EUGCQuery querySort = EUGCQuery.k_EUGCQuery_RankedByPublicationDate;

        if(filterOption == GalleryFilterOptions.All)
        {
            if(dateOption == GalleryDateOptions.AllTime)
            {
                querySort = EUGCQuery.k_EUGCQuery_RankedByVote;
            }
            else
            {
                querySort = EUGCQuery.k_EUGCQuery_RankedByTrend;
            }
        }
        else if(filterOption == GalleryFilterOptions.New)
        {
            querySort = EUGCQuery.k_EUGCQuery_RankedByPublicationDate;
        }
        else if(filterOption == GalleryFilterOptions.Friends)
        {
            querySort = EUGCQuery.k_EUGCQuery_CreatedByFriendsRankedByPublicationDate;
        }
        else if(filterOption == GalleryFilterOptions.Following)
        {
            querySort = EUGCQuery.k_EUGCQuery_CreatedByFollowedUsersRankedByPublicationDate;
        }

        if(userFiles)
        {
            // Both query kinds ask for ready-to-use items for this app and request page 1 only.
            data.handle = SteamUGC.CreateQueryUserUGCRequest(SteamUser.GetSteamID().GetAccountID(), userSort, EUGCMatchingUGCType.k_EUGCMatchingUGCType_Items_ReadyToUse, userOrder, APP_ID, APP_ID, 1);
        }
        else
        {
            data.handle = SteamUGC.CreateQueryAllUGCRequest(querySort, EUGCMatchingUGCType.k_EUGCMatchingUGCType_Items_ReadyToUse, APP_ID, APP_ID, 1);
        }

        // Trend days apply only to the All filter: Day gives 1, Week 7, Month 30 and Year 365. Any
        // other date option gives 0, which with AllTime goes with vote ranking.
        if(filterOption == GalleryFilterOptions.All)
        {
            uint days = 0;
            
            if(dateOption == GalleryDateOptions.Day)
            {
                days = 1;
            }
            else if(dateOption == GalleryDateOptions.Week)
            {
                days = 7;
            }
            else if(dateOption == GalleryDateOptions.Month)
            {
                days = 30;
            }
            else if(dateOption == GalleryDateOptions.Year)
            {
                days = 365;
            }

            SteamUGC.SetRankedByTrendDays(data.handle, days);
        }

        // Passing 0 to SetAllowCachedResponse keeps this query from being answered from Steam's
        // cache.
        if(filterOption == GalleryFilterOptions.New)
        {
            SteamUGC.SetAllowCachedResponse(data.handle, 0);
        }


        resultQuery = CallResult<SteamUGCQueryCompleted_t>.Create(
            delegate(SteamUGCQueryCompleted_t result, bool ioFailure)
            {
                if(result.m_eResult != EResult.k_EResultOK)
                {
                    promise.Reject(new ServiceException(ServiceExceptionError.Unknown, result.m_eResult.ToString()));
                }

                if(ioFailure && promise.CurState == PromiseState.Pending)
                {
                    promise.Reject(new ServiceException(ServiceExceptionError.FileIOError));
                }

                if(promise.CurState == PromiseState.Pending)
                {
                    // numResults counts the items on this page, which PopulateItemDetails reads
                    // one by one; totalResults counts every matching item.
                    data.numResults = result.m_unNumResultsReturned;
                    data.totalResults = result.m_unTotalMatchingResults;
                
                    Debug.Log("Query Fetched");
                    promise.Resolve(data);
                }
            }
        );

        resultQuery.Set(SteamUGC.SendQueryUGCRequest(data.handle));
        return promise;
    }

    /// <summary>
    /// Reads each returned item into a ShareQueryItemResultVO synchronously and resolves at once.
    /// With zero results, no items are added.
    /// </summary>
    private Promise<SteamQueryCache> PopulateItemDetails(SteamQueryCache data)
    {
        var promise = new Promise<SteamQueryCache>();
        data.result = new ShareQueryResultsVO();

        for(var i = 0U; i < data.numResults; i++)
        {
            data.result.items.Add(QueryItemDetails(data, i));
        }

        promise.Resolve(data);
        return promise;
    }

    /// <summary>
    /// Reads the details and preview URL at index from the query handle, which must not yet be
    /// released, and copies them into a new result object.
    /// </summary>
    private ShareQueryItemResultVO QueryItemDetails(SteamQueryCache data, uint index)
    {
        var result = new ShareQueryItemResultVO();

        SteamUGCDetails_t details;
        string url;
        SteamUGC.GetQueryUGCResult(data.handle, index, out details);
        // The largest URL length Steam may write into url.
        SteamUGC.GetQueryUGCPreviewURL(data.handle, index, out url, 1024);

        result.steamFileID = details.m_nPublishedFileId.m_PublishedFileId;
        result.title = details.m_rgchTitle;
        result.description = details.m_rgchDescription;
        result.votesUp = details.m_unVotesUp;
        result.votesDown = details.m_unVotesDown;
        result.score = details.m_flScore;
        result.previewURL = url;
        result.dateCreatedOrUpdated = details.m_rtimeUpdated;
        result.ownerID = details.m_ulSteamIDOwner;

        var user = new CSteamID(details.m_ulSteamIDOwner);

        return result;
    }

    /// <summary>
    /// Resolves with a user's persona name. When RequestUserInformation returns false, Steam
    /// already has the name and the promise resolves immediately. Otherwise the promise waits in
    /// pendingUsernameRequests until a name-change notification arrives for that user.
    /// </summary>
    public Promise<string> FetchUserName(ulong steamUserID)
    {
        var promise = new Promise<string>();
        var userID = new CSteamID(steamUserID);

        if(callbackPersonaStateChanged == null)
        {
            callbackPersonaStateChanged = Callback<PersonaStateChange_t>.Create(OnSteamPersonaChanged);
        }

        if(SteamFriends.RequestUserInformation (userID, false) == false)
        {
            var name = SteamFriends.GetFriendPersonaName(userID);
            promise.Resolve(name);
        }
        else
        {
            pendingUsernameRequests.Add(new PendingUserNameSlot(steamUserID, promise));
        }

        return promise;
    }

    /// <summary>
    /// Pairs a requested user id with the promise to resolve once the name is known.
    /// </summary>
    private struct PendingUserNameSlot
    {
        public ulong steamUserID;
        public Promise<string> promise;

        public PendingUserNameSlot(ulong steamUserID, Promise<string> promise)
        {
            this.steamUserID = steamUserID;
            this.promise = promise;
        }
    }

    /// <summary>
    /// Resolves every waiting name request for the user whose name changed, then drops those slots.
    /// Changes without the name flag are ignored.
    /// </summary>
    private void OnSteamPersonaChanged(PersonaStateChange_t data)
    {
        Debug.Log("Persona change detected for " + data.m_ulSteamID + " code " + data.m_nChangeFlags);

        if((data.m_nChangeFlags & EPersonaChange.k_EPersonaChangeName) == EPersonaChange.k_EPersonaChangeName)
        {
            var userID = new CSteamID(data.m_ulSteamID);
            var name = SteamFriends.GetFriendPersonaName(userID);
            // Where is lazy, so the slots are read from the list during the loop. The RemoveAll
            // must stay after the loop, because changing the list while it is being enumerated
            // throws.
            var slots = pendingUsernameRequests.Where(slot => slot.steamUserID == userID.m_SteamID);

            foreach(var slot in slots)
            {
                Debug.Log("filfilling user name for " + slot.steamUserID);
                slot.promise.Resolve(name);
            }

            pendingUsernameRequests.RemoveAll((PendingUserNameSlot slot) => slot.steamUserID == userID.m_SteamID);
        }
    }

    /// <summary>
    /// A handle value of 0 means no query was created, so there is nothing to release.
    /// </summary>
    private void ReleaseQueryHandle(SteamQueryCache data)
    {
        if(data.handle.m_UGCQueryHandle > 0)
        {
            SteamUGC.ReleaseQueryUGCRequest(data.handle);
        }
    }

    /// <summary>
    /// Resolves with the path of the item's level file, downloading the item first when needed.
    /// </summary>
    public Promise<string> DownloadItem(ShareQueryItemResultVO item)
    {
        var fileID = new PublishedFileId_t(item.steamFileID);
        return GetDownloadItemState(fileID);
    }

    /// <summary>
    /// Reads the item straight from disk when it is installed and current; otherwise it returns the
    /// promise from InitiateDownload.
    /// </summary>
    private Promise<string> GetDownloadItemState(PublishedFileId_t fileID)
    {
        var promise = new Promise<string>();
        // GetItemState returns a bit set. For example, Subscribed|Installed masks to Installed and
        // is read from disk, while Installed|NeedsUpdate keeps both bits after masking and goes to
        // InitiateDownload.
        var state = (EItemState)(uint)SteamUGC.GetItemState(fileID);

        Debug.Log("Item download state: " + state);

        // Installed items that need no update are read straight from disk, whatever other flags
        // (subscribed, for one) are set; any other state starts a download.
        if((state & (EItemState.k_EItemStateInstalled | EItemState.k_EItemStateNeedsUpdate)) == EItemState.k_EItemStateInstalled)
        {
            RetrieveDownloadedData(fileID, promise);
        }
        else
        {
            return InitiateDownload(fileID);
        }

        return promise;
    }

    /// <summary>
    /// Starts a high-priority download and resolves with the file path once Steam reports that this
    /// item has finished downloading.
    /// </summary>
    private Promise<string> InitiateDownload(PublishedFileId_t fileID)
    {
        var promise = new Promise<string>();
        Debug.Log("Initating download for " + fileID);

        if(SteamUGC.DownloadItem(fileID, true))
        {
            callbackDownloaded = Callback<DownloadItemResult_t>.Create(
                delegate(DownloadItemResult_t data)
                {
                    if(data.m_unAppID.m_AppId != APP_ID.m_AppId)
                    {
                        // not our app updated!
                        return;
                    }

                    // Download results for other items of this app are ignored, so the promise
                    // waits for this file id only.
                    if(data.m_nPublishedFileId == fileID)
                    {
                        RetrieveDownloadedData(fileID, promise);
                    }
                }
            );
        }
        else
        {
		    // If Steam does not start a download, any existing install info is read right away;
		    // without it, the promise rejects with FileIOError.
		    RetrieveDownloadedData(fileID, promise);
        }

        return promise;
    }

    /// <summary>
    /// Resolves the promise with a file path found in the item's install folder. It rejects with
    /// FileIOError if Steam has no install info or if the folder scan returns null.
    /// </summary>
    private void RetrieveDownloadedData(PublishedFileId_t fileID, Promise<string> promise)
    {
        Debug.Log("Trying to read data from disk for " + fileID.m_PublishedFileId);

        UInt64 sizeOnDisk;
        string folderPath;
        // Capacity of the folder-path buffer that Steam writes into.
        UInt32 folderSize = 1024;
        UInt32 timestamp;
        var result = SteamUGC.GetItemInstallInfo(fileID, out sizeOnDisk, out folderPath, folderSize, out timestamp);
        
        if(result)
        {
            var filePath = SerializeService.ScanFolderForFile(folderPath);

            if(filePath == null)
            {
                promise.Reject(new ServiceException(ServiceExceptionError.FileIOError));
            }
            else
            {
                promise.Resolve(filePath);
            }
        }
        else
        {
            promise.Reject(new ServiceException(ServiceExceptionError.FileIOError));
            // Logs the out parameters as GetItemInstallInfo left them.
            Debug.Log("Couldn't read install info for " + fileID.m_PublishedFileId + string.Format(" filesize {0} folderpath {1} foldersize {2} timestamp {3}", sizeOnDisk, folderPath, folderSize, timestamp)); 
        }
    }

    /// <summary>
    /// Asks Steam for a low-priority download without waiting for the outcome or reporting it.
    /// </summary>
    public void LazyLoadItem(ShareQueryItemResultVO item)
    {
        var fileID = new PublishedFileId_t(item.steamFileID);
        SteamUGC.DownloadItem(fileID, false);
    }

    /// <summary>
    /// Wraps a raw file id and delegates to the overload below.
    /// </summary>
    public Promise<ShareVoteVO> GetUserVote(UInt64 steamFileID)
    {
        return GetUserVote(new PublishedFileId_t(steamFileID));
    }

    /// <summary>
    /// Resolves with the current user's vote on an item: 1 for up, -1 for down, 0 for none.
    /// </summary>
    public Promise<ShareVoteVO> GetUserVote(PublishedFileId_t fileID)
    {
        var promise = new Promise<ShareVoteVO>();

        if(resultGetUserVote != null)
        {
            resultGetUserVote.Cancel();
        }

        resultGetUserVote = CallResult<GetUserItemVoteResult_t>.Create(
            delegate(GetUserItemVoteResult_t result, bool ioFailure)
            {
                // An I/O failure rejects first. A non-OK result rejects only if the promise is
                // still pending, and the vote resolves only if neither happened.
                if(ioFailure)
                {
                    promise.Reject(new ServiceException(ServiceExceptionError.FileIOError));
                }

                if(result.m_eResult != EResult.k_EResultOK && promise.CurState == PromiseState.Pending)
                {
                    promise.Reject(new ServiceException(ServiceExceptionError.Unknown, result.m_eResult.ToString()));
                }

                // For example, votedUp true and votedDown false gives 1 + 0 = 1, while both false
                // gives 0.
                if(promise.CurState == PromiseState.Pending)
                promise.Resolve(new ShareVoteVO(fileID.m_PublishedFileId, (result.m_bVotedUp ? 1 : 0) + (result.m_bVotedDown ? -1 : 0)));
            }
        );

        resultGetUserVote.Set(SteamUGC.GetUserItemVote(fileID));
        return promise;
    }

    /// <summary>
    /// Sends an up or down vote and resolves with the vote Steam reports back, which is 1 or -1.
    /// </summary>
    public Promise<ShareVoteVO> SetUserVote(ShareVoteVO data)
    {
        var promise = new Promise<ShareVoteVO>();

        if(resultSetUserVote != null)
        {
            resultSetUserVote.Cancel();
        }

        Debug.Log("Sending user vote for " + data.fileID);

        var fileID = new PublishedFileId_t(data.fileID);
        // Any positive vote counts as up; 0 and negative values are sent as down votes.
        var vote = (data.vote > 0);

        resultSetUserVote = CallResult<SetUserItemVoteResult_t>.Create(
            delegate(SetUserItemVoteResult_t result, bool ioFailure)
            {
                if(ioFailure)
                {
                    promise.Reject(new ServiceException(ServiceExceptionError.FileIOError));
                }

                if(result.m_eResult != EResult.k_EResultOK && promise.CurState == PromiseState.Pending)
                {
                    promise.Reject(new ServiceException(ServiceExceptionError.Unknown, result.m_eResult.ToString()));
                }

                if(promise.CurState == PromiseState.Pending)
                promise.Resolve(new ShareVoteVO(fileID.m_PublishedFileId, (result.m_bVoteUp ? 1 : -1)));
                // Unlike the resolve above, this log runs for every reply, including failures.
                Debug.Log(string.Format("set user vote result {0} votedUp {1} ", result.m_eResult, result.m_bVoteUp));
            }
        );

        resultSetUserVote.Set(SteamUGC.SetUserItemVote(fileID, vote));
        return promise;
    }

    /// <summary>
    /// True when the given owner id equals the signed-in user's 64-bit Steam id.
    /// </summary>
    public bool CompareUser(ulong ownerID)
    {
        return ownerID == SteamUser.GetSteamID().m_SteamID;
    }
}
