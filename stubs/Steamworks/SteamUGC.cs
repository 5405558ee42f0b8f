// Stand-in for Steamworks.NET's SteamUGC (Steam Workshop): items are created, updated, queried, voted on and installed
// for real in the folder store of WorkshopStore; asynchronous answers come through SteamAPI.RunCallbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Steamworks
{
	public static class SteamUGC
	{
		const uint ResultsPerPage = 50;
		const int TitleMax = 128;
		const int DescriptionMax = 8000;

		class PendingUpdate
		{
			public AppId_t app;
			public PublishedFileId_t file;
			public string title;
			public string description;
			public ERemoteStoragePublishedFileVisibility? visibility;
			public string content;
			public string preview;
		}

		class Query
		{
			public bool userList;
			public EUGCQuery sort;
			public AccountID_t account;
			public EUserUGCList list;
			public EUserUGCListSortOrder order;
			public EUGCMatchingUGCType matching;
			public AppId_t creator;
			public AppId_t consumer;
			public uint page;
			public uint trendDays;
			public SteamUGCDetails_t[] results;
			public string[] previewURLs;
		}

		static ulong nextHandle = 1;
		static readonly Dictionary<ulong, PendingUpdate> updates = new Dictionary<ulong, PendingUpdate>();
		static readonly Dictionary<ulong, Query> queries = new Dictionary<ulong, Query>();
		static readonly HashSet<ulong> downloading = new HashSet<ulong>();

		static readonly SteamAPICall_t InvalidCall = new SteamAPICall_t(0);
		static readonly UGCUpdateHandle_t InvalidUpdate = new UGCUpdateHandle_t(0xffffffffffffffff);
		static readonly UGCQueryHandle_t InvalidQuery = new UGCQueryHandle_t(0xffffffffffffffff);

		internal static void Reset()
		{
			updates.Clear();
			queries.Clear();
			downloading.Clear();
		}

		// ---- Creating and updating items ----

		/// <summary>Creates an empty private item owned by the local user; the id comes in CreateItemResult_t.</summary>
		public static SteamAPICall_t CreateItem(AppId_t nConsumerAppId, EWorkshopFileType eFileType)
		{
			// Steamworks.NET throws an InvalidOperationException for a call made before the API is
			// initialised. Here the Ready check starts a SteamManager if there is none, and
			// failing that returns an invalid result (a call handle of 0 here) instead of
			// throwing.
			if(!SteamAPI.Ready) return InvalidCall;
			// eFileType is ignored, so every item is stored alike, while Steam keeps the file type
			// given for the item.
			var item = WorkshopStore.Create(nConsumerAppId.m_AppId, nConsumerAppId.m_AppId);
			Debug.Log("[steam] workshop item " + item.id + " created");
			return SteamAPI.Complete(new CreateItemResult_t { m_eResult = EResult.k_EResultOK, m_nPublishedFileId = new PublishedFileId_t(item.id) });
		}

		/// <summary>Starts collecting changes for an item; nothing changes until SubmitItemUpdate.</summary>
		public static UGCUpdateHandle_t StartItemUpdate(AppId_t nConsumerAppId, PublishedFileId_t nPublishedFileID)
		{
			if(!SteamAPI.Ready) return InvalidUpdate;
			var handle = new UGCUpdateHandle_t(nextHandle++);
			updates[handle.m_UGCUpdateHandle] = new PendingUpdate { app = nConsumerAppId, file = nPublishedFileID };
			return handle;
		}

		static PendingUpdate Update(UGCUpdateHandle_t handle)
		{
			PendingUpdate update;
			return updates.TryGetValue(handle.m_UGCUpdateHandle, out update) ? update : null;
		}

		public static bool SetItemTitle(UGCUpdateHandle_t handle, string pchTitle)
		{
			var update = Update(handle);
			if(update == null || pchTitle == null || pchTitle.Length > TitleMax) return false;
			update.title = pchTitle;
			return true;
		}

		public static bool SetItemDescription(UGCUpdateHandle_t handle, string pchDescription)
		{
			var update = Update(handle);
			if(update == null || pchDescription == null || pchDescription.Length > DescriptionMax) return false;
			update.description = pchDescription;
			return true;
		}

		public static bool SetItemVisibility(UGCUpdateHandle_t handle, ERemoteStoragePublishedFileVisibility eVisibility)
		{
			var update = Update(handle);
			if(update == null) return false;
			update.visibility = eVisibility;
			return true;
		}

		/// <summary>The folder whose files become the item's content (a single file is taken as it is).</summary>
		public static bool SetItemContent(UGCUpdateHandle_t handle, string pszContentFolder)
		{
			var update = Update(handle);
			if(update == null || string.IsNullOrEmpty(pszContentFolder)) return false;
			update.content = pszContentFolder;
			return true;
		}

		public static bool SetItemPreview(UGCUpdateHandle_t handle, string pszPreviewFile)
		{
			var update = Update(handle);
			if(update == null || string.IsNullOrEmpty(pszPreviewFile)) return false;
			update.preview = pszPreviewFile;
			return true;
		}

		/// <summary>Applies the collected changes to the stored item. Only the owner may update it, and the content
		/// and preview must exist; the outcome comes in SubmitItemUpdateResult_t.</summary>
		public static SteamAPICall_t SubmitItemUpdate(UGCUpdateHandle_t handle, string pchChangeNote)
		{
			if(!SteamAPI.Ready) return InvalidCall;
			var update = Update(handle);
			if(update == null) return InvalidCall;
			updates.Remove(handle.m_UGCUpdateHandle);

			// pchChangeNote is ignored, whereas Steam records the change note with the item's
			// update. Steam also uploads in the background, but here the content and preview are
			// copied at once, before this call returns, and only the result waits for the next
			// pump.
			var result = new SubmitItemUpdateResult_t { m_nPublishedFileId = update.file, m_eResult = ApplyUpdate(update) };
			if(result.m_eResult == EResult.k_EResultOK)
				Debug.Log("[steam] workshop item " + update.file + " updated");
			else
				Debug.Log("[steam] workshop item " + update.file + " update failed: " + result.m_eResult);
			return SteamAPI.Complete(result);
		}

		static EResult ApplyUpdate(PendingUpdate update)
		{
			var item = WorkshopStore.Load(update.file.m_PublishedFileId);
			if(item == null) return EResult.k_EResultFileNotFound;
			if(item.owner != WorkshopStore.LocalSteamID) return EResult.k_EResultAccessDenied;
			if(item.consumerApp != update.app.m_AppId) return EResult.k_EResultInvalidParam;
			if(update.content != null && !System.IO.File.Exists(update.content) && !System.IO.Directory.Exists(update.content)) return EResult.k_EResultFileNotFound;
			if(update.preview != null && !System.IO.File.Exists(update.preview)) return EResult.k_EResultFileNotFound;

			try
			{
				if(update.content != null) WorkshopStore.CopyContent(item.id, update.content);
				if(update.preview != null) WorkshopStore.CopyPreview(item, update.preview);
			}
			catch(System.IO.IOException e)
			{
				Debug.LogWarning("[steam] upload failed: " + e.Message);
				return EResult.k_EResultFail;
			}
			if(update.title != null) item.title = update.title;
			if(update.description != null) item.description = update.description;
			if(update.visibility.HasValue) item.visibility = update.visibility.Value;
			item.timeUpdated = WorkshopStore.Now();
			WorkshopStore.Save(item);
			return EResult.k_EResultOK;
		}

		// ---- Queries ----

		/// <summary>Lists of one user's items: the ones they published, subscribed to or favourited.</summary>
		public static UGCQueryHandle_t CreateQueryUserUGCRequest(AccountID_t unAccountID, EUserUGCList eListType, EUGCMatchingUGCType eMatchingUGCType, EUserUGCListSortOrder eSortOrder, AppId_t nCreatorAppID, AppId_t nConsumerAppID, uint unPage)
		{
			if(!SteamAPI.Ready || unPage < 1) return InvalidQuery;
			var handle = new UGCQueryHandle_t(nextHandle++);
			queries[handle.m_UGCQueryHandle] = new Query
			{
				userList = true, account = unAccountID, list = eListType, order = eSortOrder, matching = eMatchingUGCType,
				creator = nCreatorAppID, consumer = nConsumerAppID, page = unPage,
			};
			return handle;
		}

		/// <summary>All public items of the app, in the given ranking.</summary>
		public static UGCQueryHandle_t CreateQueryAllUGCRequest(EUGCQuery eQueryType, EUGCMatchingUGCType eMatchingeMatchingUGCTypeFileType, AppId_t nCreatorAppID, AppId_t nConsumerAppID, uint unPage)
		{
			if(!SteamAPI.Ready || unPage < 1) return InvalidQuery;
			var handle = new UGCQueryHandle_t(nextHandle++);
			queries[handle.m_UGCQueryHandle] = new Query
			{
				userList = false, sort = eQueryType, matching = eMatchingeMatchingUGCTypeFileType,
				creator = nCreatorAppID, consumer = nConsumerAppID, page = unPage,
			};
			return handle;
		}

		static Query Find(UGCQueryHandle_t handle)
		{
			Query query;
			return queries.TryGetValue(handle.m_UGCQueryHandle, out query) ? query : null;
		}

		/// <summary>For RankedByTrend: only votes of the last this many days count (0: all of them).</summary>
		public static bool SetRankedByTrendDays(UGCQueryHandle_t handle, uint unDays)
		{
			var query = Find(handle);
			if(query == null) return false;
			query.trendDays = unDays;
			return true;
		}

		/// <summary>Every query reads the store afresh here, so there is no cache to allow.</summary>
		public static bool SetAllowCachedResponse(UGCQueryHandle_t handle, uint unMaxAgeSeconds)
		{
			return Find(handle) != null;
		}

		/// <summary>Runs the query over the stored items and keeps the requested page for GetQueryUGCResult; the
		/// counts come in SteamUGCQueryCompleted_t.</summary>
		public static SteamAPICall_t SendQueryUGCRequest(UGCQueryHandle_t handle)
		{
			if(!SteamAPI.Ready) return InvalidCall;
			var query = Find(handle);
			if(query == null) return InvalidCall;

			var matches = Match(query);
			var page = matches.Skip((int)((query.page - 1) * ResultsPerPage)).Take((int)ResultsPerPage).ToList();
			query.results = new SteamUGCDetails_t[page.Count];
			query.previewURLs = new string[page.Count];
			for(int i = 0; i < page.Count; i++)
			{
				var item = page[i];
				string preview = WorkshopStore.PreviewPath(item);
				bool hasPreview = preview != null && System.IO.File.Exists(preview);
				query.previewURLs[i] = hasPreview ? new Uri(preview).AbsoluteUri : "";
				query.results[i] = new SteamUGCDetails_t
				{
					m_nPublishedFileId = new PublishedFileId_t(item.id),
					m_eResult = EResult.k_EResultOK,
					m_rgchTitle = item.title,
					m_rgchDescription = item.description,
					m_ulSteamIDOwner = item.owner,
					m_rtimeCreated = item.timeCreated,
					m_rtimeUpdated = item.timeUpdated,
					m_eVisibility = item.visibility,
					m_nPreviewFileSize = hasPreview ? (int)new System.IO.FileInfo(preview).Length : 0,
					m_unVotesUp = item.VotesUp,
					m_unVotesDown = item.VotesDown,
					m_flScore = item.Score,
				};
			}

			return SteamAPI.Complete(new SteamUGCQueryCompleted_t
			{
				m_handle = handle,
				m_eResult = EResult.k_EResultOK,
				m_unNumResultsReturned = (uint)page.Count,
				m_unTotalMatchingResults = (uint)matches.Count,
			});
		}

		static List<WorkshopItem> Match(Query query)
		{
			var items = WorkshopStore.All().Where(item => item.creatorApp == query.creator.m_AppId && item.consumerApp == query.consumer.m_AppId);
			if(query.matching == EUGCMatchingUGCType.k_EUGCMatchingUGCType_Items_ReadyToUse)
				items = items.Where(item => WorkshopStore.HasContent(item.id));

			if(query.userList) return MatchUserList(query, items);

			// Only public items are listed to everyone; the local user has no friends or followed users on this machine.
			items = items.Where(item => item.visibility == ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPublic);
			switch(query.sort)
			{
				case EUGCQuery.k_EUGCQuery_RankedByVote:
					return items.OrderByDescending(item => item.Score).ThenByDescending(item => item.VotesUp).ThenByDescending(item => item.timeCreated).ThenByDescending(item => item.id).ToList();
				case EUGCQuery.k_EUGCQuery_RankedByTrend:
					uint since = query.trendDays == 0 ? 0u : WorkshopStore.Now() - query.trendDays * 86400u;
					return items.OrderByDescending(item => item.NetVotesSince(since)).ThenByDescending(item => item.Score).ThenByDescending(item => item.timeCreated).ThenByDescending(item => item.id).ToList();
				case EUGCQuery.k_EUGCQuery_RankedByPublicationDate:
					return items.OrderByDescending(item => item.timeCreated).ThenByDescending(item => item.id).ToList();
				case EUGCQuery.k_EUGCQuery_CreatedByFriendsRankedByPublicationDate:
				case EUGCQuery.k_EUGCQuery_CreatedByFollowedUsersRankedByPublicationDate:
				default:
					return new List<WorkshopItem>();
			}
		}

		static List<WorkshopItem> MatchUserList(Query query, IEnumerable<WorkshopItem> items)
		{
			bool isLocal = query.account == new CSteamID(WorkshopStore.LocalSteamID).GetAccountID();
			var user = WorkshopStore.LoadUser();
			Dictionary<string, uint> listed = null;
			switch(query.list)
			{
				case EUserUGCList.k_EUserUGCList_Published:
					items = items.Where(item => new CSteamID(item.owner).GetAccountID() == query.account);
					// Other people see only someone's public items.
					if(!isLocal) items = items.Where(item => item.visibility == ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPublic);
					break;
				case EUserUGCList.k_EUserUGCList_Subscribed:
					listed = isLocal ? user.subscribed : new Dictionary<string, uint>();
					break;
				case EUserUGCList.k_EUserUGCList_Favorited:
					listed = isLocal ? user.favorited : new Dictionary<string, uint>();
					break;
				default:
					return new List<WorkshopItem>();
			}
			if(listed != null)
			{
				var list = listed;
				items = items.Where(item => list.ContainsKey(item.id.ToString()));
			}

			switch(query.order)
			{
				case EUserUGCListSortOrder.k_EUserUGCListSortOrder_LastUpdatedDesc:
					return items.OrderByDescending(item => item.timeUpdated).ThenByDescending(item => item.id).ToList();
				case EUserUGCListSortOrder.k_EUserUGCListSortOrder_SubscriptionDateDesc:
					return items.OrderByDescending(item => ListedTime(user.subscribed, item)).ThenByDescending(item => item.id).ToList();
				default:
					return items.OrderByDescending(item => item.timeCreated).ThenByDescending(item => item.id).ToList();
			}
		}

		static uint ListedTime(Dictionary<string, uint> list, WorkshopItem item)
		{
			uint time;
			return list.TryGetValue(item.id.ToString(), out time) ? time : 0u;
		}

		public static bool GetQueryUGCResult(UGCQueryHandle_t handle, uint index, out SteamUGCDetails_t pDetails)
		{
			var query = Find(handle);
			if(query == null || query.results == null || index >= query.results.Length)
			{
				pDetails = new SteamUGCDetails_t { m_eResult = EResult.k_EResultFail, m_rgchTitle = "", m_rgchDescription = "" };
				return false;
			}
			pDetails = query.results[index];
			return true;
		}

		/// <summary>A file:// URL of the item's preview, cut to cchURLSize - 1 characters as Steam's buffer would.</summary>
		public static bool GetQueryUGCPreviewURL(UGCQueryHandle_t handle, uint index, out string pchURL, uint cchURLSize)
		{
			var query = Find(handle);
			if(query == null || query.previewURLs == null || index >= query.previewURLs.Length)
			{
				pchURL = "";
				return false;
			}
			string url = query.previewURLs[index];
			int room = cchURLSize > 0 ? (int)Math.Min(cchURLSize - 1, int.MaxValue) : 0;
			pchURL = url.Length > room ? url.Substring(0, room) : url;
			return true;
		}

		public static bool ReleaseQueryUGCRequest(UGCQueryHandle_t handle)
		{
			return queries.Remove(handle.m_UGCQueryHandle);
		}

		// ---- Download and install ----

		/// <summary>Installed (exactly) when the installed copy is current; NeedsUpdate is added when the item
		/// changed since, DownloadPending while a download waits.</summary>
		public static uint GetItemState(PublishedFileId_t nPublishedFileID)
		{
			if(!SteamAPI.Ready) return 0;
			// Only Installed, NeedsUpdate and DownloadPending are ever set here. Steam also sets
			// Subscribed for items the user subscribes to and Downloading during a transfer, so a
			// test for those flags is never true against this stub.
			var state = EItemState.k_EItemStateNone;
			ulong id = nPublishedFileID.m_PublishedFileId;
			var item = WorkshopStore.Load(id);
			uint installedTime;
			if(item != null && WorkshopStore.LoadUser().installed.TryGetValue(id.ToString(), out installedTime) && WorkshopStore.HasContent(id))
			{
				state |= EItemState.k_EItemStateInstalled;
				if(installedTime < item.timeUpdated) state |= EItemState.k_EItemStateNeedsUpdate;
			}
			if(downloading.Contains(id)) state |= EItemState.k_EItemStateDownloadPending;
			return (uint)state;
		}

		/// <summary>Starts installing an item; DownloadItemResult_t (and ItemInstalled_t) follow at the next pump.
		/// False for an unknown item. An item already installed and current needs no download, and none is reported.</summary>
		public static bool DownloadItem(PublishedFileId_t nPublishedFileID, bool bHighPriority)
		{
			// bHighPriority is ignored, while in Steam it starts the download at once, ahead of
			// other pending ones. Every download here waits for the next RunCallbacks either way.
			if(!SteamAPI.Ready) return false;
			ulong id = nPublishedFileID.m_PublishedFileId;
			var item = WorkshopStore.Load(id);
			if(item == null || !WorkshopStore.HasContent(id)) return false;
			if(downloading.Contains(id)) return true;
			if((EItemState)GetItemState(nPublishedFileID) == EItemState.k_EItemStateInstalled) return true;

			downloading.Add(id);
			SteamAPI.Schedule(() =>
			{
				downloading.Remove(id);
				var current = WorkshopStore.Load(id);
				var app = new AppId_t(item.consumerApp);
				if(current == null || !WorkshopStore.HasContent(id))
				{
					SteamAPI.Post(new DownloadItemResult_t { m_unAppID = app, m_nPublishedFileId = nPublishedFileID, m_eResult = EResult.k_EResultFileNotFound });
					return;
				}
				var user = WorkshopStore.LoadUser();
				user.installed[id.ToString()] = current.timeUpdated;
				WorkshopStore.SaveUser(user);
				Debug.Log("[steam] workshop item " + id + " installed");
				SteamAPI.Post(new ItemInstalled_t { m_unAppID = app, m_nPublishedFileId = nPublishedFileID });
				SteamAPI.Post(new DownloadItemResult_t { m_unAppID = app, m_nPublishedFileId = nPublishedFileID, m_eResult = EResult.k_EResultOK });
			});
			return true;
		}

		/// <summary>Where an installed item's content is: its folder in the store.</summary>
		public static bool GetItemInstallInfo(PublishedFileId_t nPublishedFileID, out ulong punSizeOnDisk, out string pchFolder, uint cchFolderSize, out uint punTimeStamp)
		{
			punSizeOnDisk = 0;
			pchFolder = "";
			punTimeStamp = 0;
			if(!SteamAPI.Ready) return false;
			ulong id = nPublishedFileID.m_PublishedFileId;
			uint installedTime;
			if(!WorkshopStore.LoadUser().installed.TryGetValue(id.ToString(), out installedTime) || !WorkshopStore.HasContent(id)) return false;
			string folder = WorkshopStore.ContentDir(id);
			int room = cchFolderSize > 0 ? (int)Math.Min(cchFolderSize - 1, int.MaxValue) : 0;
			pchFolder = folder.Length > room ? folder.Substring(0, room) : folder;
			punSizeOnDisk = (ulong)WorkshopStore.FolderSize(folder);
			punTimeStamp = installedTime;
			return true;
		}

		// ---- Votes ----

		/// <summary>The local user's vote on an item, in GetUserItemVoteResult_t.</summary>
		public static SteamAPICall_t GetUserItemVote(PublishedFileId_t nPublishedFileID)
		{
			if(!SteamAPI.Ready) return InvalidCall;
			var item = WorkshopStore.Load(nPublishedFileID.m_PublishedFileId);
			var result = new GetUserItemVoteResult_t { m_nPublishedFileId = nPublishedFileID };
			WorkshopVote vote;
			if(item == null)
			{
				result.m_eResult = EResult.k_EResultFileNotFound;
			}
			else
			{
				result.m_eResult = EResult.k_EResultOK;
				if(item.votes.TryGetValue(WorkshopStore.LocalSteamID.ToString(), out vote))
				{
					result.m_bVotedUp = vote.up;
					result.m_bVotedDown = !vote.up;
				}
			}
			return SteamAPI.Complete(result);
		}

		/// <summary>Records the local user's vote (replacing an earlier one); the outcome comes in SetUserItemVoteResult_t.</summary>
		public static SteamAPICall_t SetUserItemVote(PublishedFileId_t nPublishedFileID, bool bVoteUp)
		{
			if(!SteamAPI.Ready) return InvalidCall;
			var item = WorkshopStore.Load(nPublishedFileID.m_PublishedFileId);
			var result = new SetUserItemVoteResult_t { m_nPublishedFileId = nPublishedFileID, m_bVoteUp = bVoteUp };
			if(item == null)
			{
				result.m_eResult = EResult.k_EResultFileNotFound;
			}
			else
			{
				item.votes[WorkshopStore.LocalSteamID.ToString()] = new WorkshopVote { up = bVoteUp, time = WorkshopStore.Now() };
				WorkshopStore.Save(item);
				result.m_eResult = EResult.k_EResultOK;
				Debug.Log("[steam] vote " + (bVoteUp ? "up" : "down") + " on workshop item " + item.id + " (" + item.VotesUp + " up, " + item.VotesDown + " down)");
			}
			return SteamAPI.Complete(result);
		}
	}
}
