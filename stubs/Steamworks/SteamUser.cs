// Stand-in for Steamworks.NET's SteamUser and SteamFriends (the signed-in Steam user, persona names and the overlay):
// one local user is signed in; names are the local user's or the ones stored with workshop items; overlay pages are
// printed instead of opened.
using UnityEngine;

namespace Steamworks
{
	public static class SteamUser
	{
		public static CSteamID GetSteamID()
		{
			return new CSteamID(WorkshopStore.LocalSteamID);
		}
	}

	public static class SteamFriends
	{
		/// <summary>False when the name is known already (read it with GetFriendPersonaName); otherwise true, and a
		/// PersonaStateChange_t for the name follows.</summary>
		public static bool RequestUserInformation(CSteamID steamIDUser, bool bRequireNameOnly)
		{
			if(WorkshopStore.KnownName(steamIDUser.m_SteamID) != null) return false;
			SteamAPI.Post(new PersonaStateChange_t { m_ulSteamID = steamIDUser.m_SteamID, m_nChangeFlags = EPersonaChange.k_EPersonaChangeName });
			return true;
		}

		/// <summary>"[unknown]" for a user Steam knows nothing about, as Steam answers.</summary>
		public static string GetFriendPersonaName(CSteamID steamIDFriend)
		{
			return WorkshopStore.KnownName(steamIDFriend.m_SteamID) ?? "[unknown]";
		}

		public static void ActivateGameOverlayToWebPage(string pchURL, EActivateGameOverlayToWebPageMode eMode = EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default)
		{
			Debug.Log("[steam overlay] " + pchURL);
		}
	}
}
