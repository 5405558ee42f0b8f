// Stand-in storage for the Steam Workshop (Steam's servers and download cache): each item is a folder under
// <persistentDataPath>/SteamWorkshop/items/<id>/ holding item.json (metadata, votes), content/ and its preview; the
// local user's installed items are kept in users/<steamid>.json. Used by SteamUGC and SteamFriends.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Steamworks
{
	internal class WorkshopItem
	{
		public ulong id;
		public uint creatorApp;
		public uint consumerApp;
		public ulong owner;
		public string ownerName = "";
		public string title = "";
		public string description = "";
		public ERemoteStoragePublishedFileVisibility visibility = ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPrivate;
		public uint timeCreated;
		public uint timeUpdated;
		/// <summary>File name of the preview inside the item folder; null before one is set.</summary>
		public string preview;
		/// <summary>Votes by Steam id (as text).</summary>
		public Dictionary<string, WorkshopVote> votes = new Dictionary<string, WorkshopVote>();

		[JsonIgnore]
		public uint VotesUp
		{
			get { uint n = 0; foreach(var v in votes.Values) if(v.up) n++; return n; }
		}

		[JsonIgnore]
		public uint VotesDown
		{
			get { uint n = 0; foreach(var v in votes.Values) if(!v.up) n++; return n; }
		}

		/// <summary>The share of up votes, taken at the low end of its 95% confidence range (Wilson), so few votes rank
		/// below many; 0 with no votes.</summary>
		[JsonIgnore]
		public float Score
		{
			get
			{
				double up = VotesUp, n = up + VotesDown;
				if(n <= 0) return 0f;
				const double z = 1.96;
				double p = up / n;
				double lower = (p + z * z / (2 * n) - z * Math.Sqrt((p * (1 - p) + z * z / (4 * n)) / n)) / (1 + z * z / n);
				return (float)Math.Max(0.0, lower);
			}
		}

		/// <summary>Up votes minus down votes cast since the given time.</summary>
		public int NetVotesSince(uint since)
		{
			int net = 0;
			foreach(var v in votes.Values)
				if(v.time >= since) net += v.up ? 1 : -1;
			return net;
		}
	}

	internal class WorkshopVote
	{
		public bool up;
		public uint time;
	}

	internal class WorkshopUserState
	{
		/// <summary>Installed items (id as text) with the item's update time that was installed.</summary>
		public Dictionary<string, uint> installed = new Dictionary<string, uint>();
		public Dictionary<string, uint> subscribed = new Dictionary<string, uint>();
		public Dictionary<string, uint> favorited = new Dictionary<string, uint>();
	}

	internal static class WorkshopStore
	{
		/// <summary>The signed-in local user.</summary>
		public const ulong LocalSteamID = 76561198000000001ul;
		public const string LocalPersonaName = "Player";

		const ulong FirstItemID = 2000000001ul;

		static string Root { get { return Path.Combine(Application.persistentDataPath, "SteamWorkshop"); } }
		static string ItemsDir { get { return Path.Combine(Root, "items"); } }

		public static string ItemDir(ulong id) { return Path.Combine(ItemsDir, id.ToString()); }
		public static string ContentDir(ulong id) { return Path.Combine(ItemDir(id), "content"); }
		static string ItemFile(ulong id) { return Path.Combine(ItemDir(id), "item.json"); }
		static string UserFile { get { return Path.Combine(Root, "users", LocalSteamID + ".json"); } }

		public static uint Now()
		{
			return (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		public static WorkshopItem Load(ulong id)
		{
			string file = ItemFile(id);
			if(!File.Exists(file)) return null;
			try
			{
				var item = JsonConvert.DeserializeObject<WorkshopItem>(File.ReadAllText(file));
				if(item == null) return null;
				item.id = id;
				if(item.votes == null) item.votes = new Dictionary<string, WorkshopVote>();
				return item;
			}
			catch(Exception e)
			{
				Debug.LogWarning("[steam] unreadable workshop item " + file + ": " + e.Message);
				return null;
			}
		}

		public static List<WorkshopItem> All()
		{
			var items = new List<WorkshopItem>();
			if(!Directory.Exists(ItemsDir)) return items;
			foreach(var dir in Directory.GetDirectories(ItemsDir))
			{
				ulong id;
				if(!ulong.TryParse(Path.GetFileName(dir), out id)) continue;
				var item = Load(id);
				if(item != null) items.Add(item);
			}
			return items;
		}

		public static void Save(WorkshopItem item)
		{
			Directory.CreateDirectory(ItemDir(item.id));
			File.WriteAllText(ItemFile(item.id), JsonConvert.SerializeObject(item, Formatting.Indented));
		}

		/// <summary>A new item owned by the local user: private, empty, with the next free id.</summary>
		public static WorkshopItem Create(uint creatorApp, uint consumerApp)
		{
			ulong id = FirstItemID;
			foreach(var existing in All())
				if(existing.id >= id) id = existing.id + 1;
			uint now = Now();
			var item = new WorkshopItem
			{
				id = id,
				creatorApp = creatorApp,
				consumerApp = consumerApp,
				owner = LocalSteamID,
				ownerName = LocalPersonaName,
				timeCreated = now,
				timeUpdated = now,
			};
			Save(item);
			return item;
		}

		/// <summary>Ready to use: content has been uploaded.</summary>
		public static bool HasContent(ulong id)
		{
			string dir = ContentDir(id);
			return Directory.Exists(dir) && Directory.GetFileSystemEntries(dir).Length > 0;
		}

		/// <summary>Replaces the item's content with a copy of a folder's files, or of a single file.</summary>
		public static bool CopyContent(ulong id, string source)
		{
			string target = ContentDir(id);
			string staging = target + ".incoming";
			if(Directory.Exists(staging)) Directory.Delete(staging, true);
			if(File.Exists(source))
			{
				Directory.CreateDirectory(staging);
				File.Copy(source, Path.Combine(staging, Path.GetFileName(source)));
			}
			else if(Directory.Exists(source))
			{
				CopyFolder(source, staging);
			}
			else
			{
				return false;
			}
			if(Directory.Exists(target)) Directory.Delete(target, true);
			Directory.Move(staging, target);
			return true;
		}

		static void CopyFolder(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach(var file in Directory.GetFiles(from))
				File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
			foreach(var dir in Directory.GetDirectories(from))
				CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
		}

		/// <summary>Replaces the item's preview with a copy of the file; false when it doesn't exist.</summary>
		public static bool CopyPreview(WorkshopItem item, string source)
		{
			if(!File.Exists(source)) return false;
			string name = "preview" + Path.GetExtension(source);
			byte[] bytes = File.ReadAllBytes(source);
			if(item.preview != null)
			{
				string old = Path.Combine(ItemDir(item.id), item.preview);
				if(File.Exists(old)) File.Delete(old);
			}
			File.WriteAllBytes(Path.Combine(ItemDir(item.id), name), bytes);
			item.preview = name;
			return true;
		}

		public static string PreviewPath(WorkshopItem item)
		{
			return item.preview == null ? null : Path.Combine(ItemDir(item.id), item.preview);
		}

		public static long FolderSize(string dir)
		{
			if(!Directory.Exists(dir)) return 0;
			long size = 0;
			foreach(var file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
				size += new FileInfo(file).Length;
			return size;
		}

		public static WorkshopUserState LoadUser()
		{
			string file = UserFile;
			if(File.Exists(file))
			{
				try
				{
					var state = JsonConvert.DeserializeObject<WorkshopUserState>(File.ReadAllText(file));
					if(state != null)
					{
						if(state.installed == null) state.installed = new Dictionary<string, uint>();
						if(state.subscribed == null) state.subscribed = new Dictionary<string, uint>();
						if(state.favorited == null) state.favorited = new Dictionary<string, uint>();
						return state;
					}
				}
				catch(Exception e)
				{
					Debug.LogWarning("[steam] unreadable user state " + file + ": " + e.Message);
				}
			}
			return new WorkshopUserState();
		}

		public static void SaveUser(WorkshopUserState state)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(UserFile));
			File.WriteAllText(UserFile, JsonConvert.SerializeObject(state, Formatting.Indented));
		}

		/// <summary>The persona name Steam knows for a user: the local user's, or the one stored with an item they own.</summary>
		public static string KnownName(ulong steamID)
		{
			if(steamID == LocalSteamID) return LocalPersonaName;
			foreach(var item in All())
				if(item.owner == steamID && !string.IsNullOrEmpty(item.ownerName)) return item.ownerName;
			return null;
		}
	}
}
