/*
 * Plain data objects passed to and from SteamService: upload form data with the caller's save
 * callbacks, gallery query options, per-item query results with vote bookkeeping, and a pair of
 * file id and vote.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShareUploadVO
{
    public LevelMetaData levelMetaData;
    public string title;
    public string description;
    public Texture2D imagePreview;
    public Action<LevelMetaData> fileSaveAction;
    public Func<LevelMetaData, string> filePathAction;
}

public class ShareQueryVO
{
    public GalleryFilterOptions filterOption;
    public GalleryDateOptions dateOption;

    /// <summary>
    /// Two requests match when both their filter and date options match.
    /// </summary>
    public bool Equivalent(ShareQueryVO request)
    {
        return this.filterOption == request.filterOption
            && this.dateOption == request.dateOption;
    }
}

public class ShareQueryItemResultVO
{
    public string url;
    public string title;
    public string description;
    public string previewURL;
    public uint votesUp;
    public uint votesDown;
    public float score;
    public string ownerName;
    public ulong ownerID;
    public ulong steamFileID;
    public uint dateCreatedOrUpdated;
    public ShareVoteVO votesCached;
    public bool voteModifiedInSession;
    
	public bool HasNext
    {
        get {
            return this.Next != null;
        }
    }

    public ShareQueryItemResultVO Next {
        get;
        internal set;
    }

    /// <summary>
    /// Only the owner and file ids are kept, as decimal strings, and Deserialize expects exactly
    /// this shape.
    /// </summary>
    public object Serialize()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();

        data.Add("ownerID", ownerID.ToString());
        data.Add("steamFileID", steamFileID.ToString());
        
        return data;
    }

    public void Deserialize(object data)
    {
        var properties = ((Dictionary<string, object>)data);

        ownerID = ulong.Parse((string)properties["ownerID"]);
        steamFileID = ulong.Parse((string)properties["steamFileID"]);
    }

    /// <summary>
    /// For example, 10 up, 3 down and a session vote of 1 give 8. With 3 up and 5 down, the
    /// unsigned difference wraps around, and under default unchecked arithmetic the int cast turns
    /// it back into -2.
    /// </summary>
    public int GetVotes()
    {
        return (int)(votesUp - votesDown) + (voteModifiedInSession ? votesCached.vote : 0);
    }
}

public class ShareVoteVO
{
    public ulong fileID;
    /// <summary>
    /// 1 for up, -1 for down and 0 for none, as GetUserVote produces.
    /// </summary>
    public int vote;

    public ShareVoteVO(ulong steamFileID, int vote)
    {
        this.fileID = steamFileID;
        this.vote = vote;
    }
}
