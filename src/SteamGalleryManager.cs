/*
 * Browses levels shared on Steam by running a gallery query through SteamService, keeping the
 * results in a circular list and downloading and opening one result at a time through
 * LevelManager. LoadLevels fills levels, after which LoadLevel, LoadNext, LoadPrevious and Reload
 * choose the current level, and each load passes the following item to LazyLoadItem. Loading
 * flags, the current level and its vote values are exposed as PropertyStore fields, and voting
 * updates them before Steam answers. Start must run before LoadLevel, since only Start sets
 * levelManager.
 */
using System;
using System.Collections.Generic;
using MonsterLove.Data;
using Steamworks;
using UnityEngine;

public class SteamGalleryManager : MonoBehaviour
{
    public event Action LevelsUpdated;
    public event Action<Exception> LoadingError;

    public PropertyStore<bool> nextAvailable = new PropertyStore<bool>(false);

    public PropertyStore<bool> prevAvailable = new PropertyStore<bool>(false);

    public PropertyStore<bool> loadingLevels = new PropertyStore<bool>(false);

    public PropertyStore<bool> loadingLevel = new PropertyStore<bool>(false);

    public PropertyStore<bool> galleryIsEmpty = new PropertyStore<bool>(false);

    public PropertyStore<ShareQueryItemResultVO> currentLevel = new PropertyStore<ShareQueryItemResultVO>(null);

    public PropertyStore<int> userVote = new PropertyStore<int>(0);

    public PropertyStore<int> voteScore = new PropertyStore<int>(0);

    public List<ShareQueryItemResultVO> levels = new List<ShareQueryItemResultVO>();
    SteamService steamService;
    LevelManager levelManager;
    ShareQueryVO lastRequest;
    int totalItemsAvailable;
    LevelsRoot root;

    public List<ShareQueryItemResultVO> Levels => levels;

    void Start()
    {
        levelManager = Main.GetManager<LevelManager>();
        steamService = Persistent.GetPersistent<SteamService>();
        root = new LevelsRoot(SerializeLocations.Steam, "NOT IMPLEMENTED YET");
    }

    public void LoadNext()
    {
        // With one level or none there is nothing to move to. A current level that is null or not
        // in the list gives index -1, which loads the first level; from the last level it wraps to
        // the first, so with three levels index 2 goes to levels[0].
        if (levels.Count <= 1)
        { return; }
        int index = GetLevelIndex(currentLevel.Value);
        if (index < levels.Count - 1)
        {
            LoadLevel(levels[index + 1]);
            return;
        }
        LoadLevel(levels[0]);
    }

    public void Reload()
    {
        if (currentLevel.Value == null)
        {return;}
        LoadLevel(currentLevel.Value);
    
    }

    public void LoadPrevious()
    {
        if (levels.Count <= 1)
        { return; }
        int index = GetLevelIndex(currentLevel.Value);
        // Index 0 or -1 wraps to the last level.
        if (index > 0)
        {
            LoadLevel(levels[index - 1]);
            return;
        }
        LoadLevel(levels[levels.Count - 1]);
    }

    public void LoadLevels(ShareQueryVO request)
    {
        if (steamService == null)
        {
            steamService = Persistent.GetPersistent<SteamService>();
        }

        // A request equivalent to the last one returns without querying again; a different one
        // first empties the list and announces it so no stale results are shown.
        if (lastRequest != null)
        {
            if (!lastRequest.Equivalent(request))
            {
                levels.Clear();
                LevelsUpdated.Dispatch();
            }
            else
            {
                return;
            }
        }

        lastRequest = request;
        loadingLevels.Value = true;
        galleryIsEmpty.Value = false;
        Debug.Log("Gallery steam loading request has begun");
        steamService.Query(request)
            .Catch(exception =>
            {
                Debug.LogError(exception.Message);
                // A failed request holds no results, so the same request may run again.
                lastRequest = null;
                loadingLevels.Value = false;
            })
            .Done(result =>
            {
                totalItemsAvailable = result.totalItems;
                // Links results into a ring through Next: for items A, B and C, A points to B, B
                // to C and C back to levels[0]; a single item points to itself.
                for (var i = 0; i < result.items.Count; i++)
                {
                    var item = result.items[i];
                    levels.Add(item);
                    if (i > 0)
                    {
                        levels[i - 1].Next = item;
                    }

                    if (i == result.items.Count-1)
                    {
                        item.Next = levels[0];
                    }
                }
                
                if (levels.Count < 1)
                {
                    galleryIsEmpty.Value = true;
                }
                else
                {
                    // The first result is handed to LazyLoadItem before any level is opened.
                    steamService.LazyLoadItem(levels[0]);
                }

                LevelsUpdated.Dispatch();
                loadingLevels.Value = false;
            });
    }

    public void LoadLevel(ShareQueryItemResultVO data)
    {
        loadingLevel.Value = true;
        SetCurrrentLevel(data);
        levelManager.ClearLevelOnAsyncLoad();
        // The ring's next item is passed to LazyLoadItem while this one downloads.
        if(data.HasNext)
        {
            steamService.LazyLoadItem(data.Next);
        }
        steamService.DownloadItem(data)
            .Catch(ex =>
            {
                loadingLevel.Value = false;
                LoadingError.Dispatch(ex);
                Debug.LogError(ex.Message);
            })
            .Done(path =>
            {
                loadingLevel.Value = false;
                // If LevelManager cannot load the downloaded file, the current level is cleared,
                // which also resets userVote to 0 and skips the vote lookup.
                if (!levelManager.Load(root, path))
                {
                    SetCurrrentLevel(null);
                    return;
                }
                // Errors from the vote lookup are ignored, and the level stays loaded with the
                // vote it already had.
                steamService.GetUserVote(currentLevel.Value.steamFileID)
                    .Catch(ex =>
                    {
                    })
                    .Done(voteVO =>
                    {
                        this.userVote.Value = voteVO.vote;
                        // The response may arrive after the user has moved to another level, so it
                        // is cached only when the current level's file id matches the one it
                        // names.
                        if (currentLevel.Value.steamFileID == voteVO.fileID)
                        {
                            currentLevel.Value.votesCached = voteVO;
                        }
                    });
            });
    }

    void SetCurrrentLevel(ShareQueryItemResultVO lvl)
    {
        currentLevel.Value = lvl;
        if (currentLevel.Value != null && currentLevel.Value.votesCached != null)
        {
            userVote.Value = currentLevel.Value.votesCached.vote;
        }
        else
        {
            userVote.Value = 0;
        }
        // voteScore is refreshed only for a non-null level, so clearing the current level leaves
        // the last score in place.
        if (lvl != null)
        {
            voteScore.Value = lvl.GetVotes();
        }
    }

    public void SetVoteForLevel(int vote)
    {
        if (currentLevel.Value == null)
        {
            return;
        }

        var preRequest = userVote.Value;
        // The vote is clamped to -1, 0 or 1, so 5 becomes 1; the vote, cache and score all change
        // before Steam answers.
        userVote.Value = Mathf.Clamp(vote, -1, 1);

        ShareVoteVO voteVO = new ShareVoteVO(currentLevel.Value.steamFileID, userVote.Value);
        
        currentLevel.Value.voteModifiedInSession = true;
        currentLevel.Value.votesCached = voteVO;
        voteScore.Value = currentLevel.Value.GetVotes();
        
        steamService.SetUserVote(voteVO)
            .Catch(ex =>
            {
                // On failure the previous vote and the modified flag are restored.
                currentLevel.Value.voteModifiedInSession = false;
                userVote.Value = preRequest;
            })
            .Done(verified =>
            {
                // When Steam reports a different vote than the one sent, its value replaces the
                // local vote and cache.
                if (userVote.Value != verified.vote)
                {
                    Debug.LogError($"Mismatched vote result returned for level with localID: {currentLevel.Value.steamFileID} remoteID: {verified.fileID}");
                    userVote.Value = verified.vote;
                    currentLevel.Value.votesCached = verified;
                }
            });
    }

    int GetLevelIndex(ShareQueryItemResultVO lvl)
    {
        if (lvl == null)
        {
            return -1;
        }
        return levels.IndexOf(lvl);
    }
}
