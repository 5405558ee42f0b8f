// Stand-in for Steamworks.NET's handle structs, enums and callback result structs (Steam client API): only the ones
// and the members the game's Steam code names, with Steam's values.
using System;

namespace Steamworks
{
	/// <summary>
	/// Steamworks.NET's AppId_t also defines == and !=, explicit conversions to and from uint, and
	/// an Invalid value. This stub has only Equals, so code that compares two AppId_t with == does
	/// not build against it.
	/// </summary>
	public struct AppId_t : IEquatable<AppId_t>
	{
		public uint m_AppId;
		public AppId_t(uint value) { m_AppId = value; }
		public bool Equals(AppId_t other) { return m_AppId == other.m_AppId; }
		public override bool Equals(object other) { return other is AppId_t o && Equals(o); }
		public override int GetHashCode() { return m_AppId.GetHashCode(); }
		public override string ToString() { return m_AppId.ToString(); }
	}

	public struct AccountID_t : IEquatable<AccountID_t>
	{
		public uint m_AccountID;
		public AccountID_t(uint value) { m_AccountID = value; }
		public bool Equals(AccountID_t other) { return m_AccountID == other.m_AccountID; }
		public override bool Equals(object other) { return other is AccountID_t o && Equals(o); }
		public override int GetHashCode() { return m_AccountID.GetHashCode(); }
		public override string ToString() { return m_AccountID.ToString(); }
		public static bool operator ==(AccountID_t x, AccountID_t y) { return x.m_AccountID == y.m_AccountID; }
		public static bool operator !=(AccountID_t x, AccountID_t y) { return !(x == y); }
	}

	/// <summary>A Steam user id; the account id is its low 32 bits.</summary>
	public struct CSteamID : IEquatable<CSteamID>
	{
		public ulong m_SteamID;
		public CSteamID(ulong id) { m_SteamID = id; }
		public AccountID_t GetAccountID() { return new AccountID_t((uint)(m_SteamID & 0xFFFFFFFFul)); }
		public bool Equals(CSteamID other) { return m_SteamID == other.m_SteamID; }
		public override bool Equals(object other) { return other is CSteamID o && Equals(o); }
		public override int GetHashCode() { return m_SteamID.GetHashCode(); }
		public override string ToString() { return m_SteamID.ToString(); }
	}

	public struct PublishedFileId_t : IEquatable<PublishedFileId_t>
	{
		public ulong m_PublishedFileId;
		public PublishedFileId_t(ulong value) { m_PublishedFileId = value; }
		public bool Equals(PublishedFileId_t other) { return m_PublishedFileId == other.m_PublishedFileId; }
		public override bool Equals(object other) { return other is PublishedFileId_t o && Equals(o); }
		public override int GetHashCode() { return m_PublishedFileId.GetHashCode(); }
		public override string ToString() { return m_PublishedFileId.ToString(); }
		public static bool operator ==(PublishedFileId_t x, PublishedFileId_t y) { return x.m_PublishedFileId == y.m_PublishedFileId; }
		public static bool operator !=(PublishedFileId_t x, PublishedFileId_t y) { return !(x == y); }
	}

	/// <summary>
	/// Like AppId_t, the UGC handle structs, SteamAPICall_t and CSteamID here lack the == and !=
	/// operators that Steamworks.NET defines on them.
	/// </summary>
	public struct UGCUpdateHandle_t : IEquatable<UGCUpdateHandle_t>
	{
		public ulong m_UGCUpdateHandle;
		public UGCUpdateHandle_t(ulong value) { m_UGCUpdateHandle = value; }
		public bool Equals(UGCUpdateHandle_t other) { return m_UGCUpdateHandle == other.m_UGCUpdateHandle; }
		public override bool Equals(object other) { return other is UGCUpdateHandle_t o && Equals(o); }
		public override int GetHashCode() { return m_UGCUpdateHandle.GetHashCode(); }
		public override string ToString() { return m_UGCUpdateHandle.ToString(); }
	}

	public struct UGCQueryHandle_t : IEquatable<UGCQueryHandle_t>
	{
		public ulong m_UGCQueryHandle;
		public UGCQueryHandle_t(ulong value) { m_UGCQueryHandle = value; }
		public bool Equals(UGCQueryHandle_t other) { return m_UGCQueryHandle == other.m_UGCQueryHandle; }
		public override bool Equals(object other) { return other is UGCQueryHandle_t o && Equals(o); }
		public override int GetHashCode() { return m_UGCQueryHandle.GetHashCode(); }
		public override string ToString() { return m_UGCQueryHandle.ToString(); }
	}

	/// <summary>The handle of an asynchronous call, matched to its CallResult when the result arrives.</summary>
	public struct SteamAPICall_t : IEquatable<SteamAPICall_t>
	{
		public ulong m_SteamAPICall;
		public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }
		public bool Equals(SteamAPICall_t other) { return m_SteamAPICall == other.m_SteamAPICall; }
		public override bool Equals(object other) { return other is SteamAPICall_t o && Equals(o); }
		public override int GetHashCode() { return m_SteamAPICall.GetHashCode(); }
		public override string ToString() { return m_SteamAPICall.ToString(); }
	}

	public enum EResult
	{
		k_EResultOK = 1,
		k_EResultFail = 2,
		k_EResultInvalidParam = 8,
		k_EResultFileNotFound = 9,
		k_EResultAccessDenied = 15,
		k_EResultTimeout = 16,
		k_EResultNotLoggedOn = 21,
	}

	public enum EWorkshopFileType
	{
		k_EWorkshopFileTypeFirst = 0,
	}

	public enum ERemoteStoragePublishedFileVisibility
	{
		k_ERemoteStoragePublishedFileVisibilityPublic = 0,
		k_ERemoteStoragePublishedFileVisibilityFriendsOnly = 1,
		k_ERemoteStoragePublishedFileVisibilityPrivate = 2,
	}

	public enum EUserUGCList
	{
		k_EUserUGCList_Published = 0,
		k_EUserUGCList_Favorited = 5,
		k_EUserUGCList_Subscribed = 6,
	}

	public enum EUserUGCListSortOrder
	{
		k_EUserUGCListSortOrder_CreationOrderDesc = 0,
		k_EUserUGCListSortOrder_LastUpdatedDesc = 3,
		k_EUserUGCListSortOrder_SubscriptionDateDesc = 4,
	}

	public enum EUGCQuery
	{
		k_EUGCQuery_RankedByVote = 0,
		k_EUGCQuery_RankedByPublicationDate = 1,
		k_EUGCQuery_RankedByTrend = 3,
		k_EUGCQuery_CreatedByFriendsRankedByPublicationDate = 5,
		k_EUGCQuery_CreatedByFollowedUsersRankedByPublicationDate = 7,
	}

	public enum EUGCMatchingUGCType
	{
		k_EUGCMatchingUGCType_Items = 0,
		k_EUGCMatchingUGCType_Items_ReadyToUse = 2,
	}

	[Flags]
	public enum EItemState
	{
		k_EItemStateNone = 0,
		k_EItemStateInstalled = 4,
		k_EItemStateNeedsUpdate = 8,
		k_EItemStateDownloadPending = 32,
	}

	[Flags]
	public enum EPersonaChange
	{
		k_EPersonaChangeName = 0x0001,
	}

	public enum EActivateGameOverlayToWebPageMode
	{
		k_EActivateGameOverlayToWebPageMode_Default = 0,
	}

	public struct SteamUGCDetails_t
	{
		public PublishedFileId_t m_nPublishedFileId;
		public EResult m_eResult;
		public string m_rgchTitle;
		public string m_rgchDescription;
		public ulong m_ulSteamIDOwner;
		public uint m_rtimeCreated;
		public uint m_rtimeUpdated;
		public ERemoteStoragePublishedFileVisibility m_eVisibility;
		public int m_nPreviewFileSize;
		public uint m_unVotesUp;
		public uint m_unVotesDown;
		public float m_flScore;
	}

	/// <summary>
	/// Steamworks.NET's result structs each carry a k_iCallback constant that identifies the
	/// callback. These stubs have none, and SteamAPI routes results by their C# type instead.
	/// </summary>
	public struct CreateItemResult_t
	{
		public EResult m_eResult;
		public PublishedFileId_t m_nPublishedFileId;
	}

	public struct SubmitItemUpdateResult_t
	{
		public EResult m_eResult;
		public PublishedFileId_t m_nPublishedFileId;
	}

	public struct SteamUGCQueryCompleted_t
	{
		public UGCQueryHandle_t m_handle;
		public EResult m_eResult;
		public uint m_unNumResultsReturned;
		public uint m_unTotalMatchingResults;
	}

	public struct GetUserItemVoteResult_t
	{
		public PublishedFileId_t m_nPublishedFileId;
		public EResult m_eResult;
		public bool m_bVotedUp;
		public bool m_bVotedDown;
	}

	public struct SetUserItemVoteResult_t
	{
		public PublishedFileId_t m_nPublishedFileId;
		public EResult m_eResult;
		public bool m_bVoteUp;
	}

	public struct DownloadItemResult_t
	{
		public AppId_t m_unAppID;
		public PublishedFileId_t m_nPublishedFileId;
		public EResult m_eResult;
	}

	public struct ItemInstalled_t
	{
		public AppId_t m_unAppID;
		public PublishedFileId_t m_nPublishedFileId;
	}

	public struct PersonaStateChange_t
	{
		public ulong m_ulSteamID;
		public EPersonaChange m_nChangeFlags;
	}
}
