// Stand-in for Steamworks.NET: the Steam API calls the scripts make; no Steam client runs here, so nothing is logged in and no callback ever arrives.
namespace Steamworks
{
	public static class SteamAPI
	{
		// Without a Steam client the API cannot start.
		public static bool Init()
		{
			return false;
		}
	}

	public struct AppId_t
	{
		public uint m_AppId;
	}

	public struct CSteamID
	{
		public ulong m_SteamID;

		public override string ToString()
		{
			return m_SteamID.ToString();
		}
	}

	public struct CGameID
	{
		public ulong m_GameID;

		public CGameID(AppId_t nAppID)
		{
			m_GameID = nAppID.m_AppId;
		}

		public static explicit operator ulong(CGameID that)
		{
			return that.m_GameID;
		}
	}

	public enum EResult
	{
		k_EResultOK = 1,
		k_EResultInvalidParam = 8
	}

	public struct UserStatsReceived_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	public struct UserStatsStored_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	public struct UserAchievementStored_t
	{
		public ulong m_nGameID;
		public string m_rgchAchievementName;
		public uint m_nCurProgress;
		public uint m_nMaxProgress;
	}

	// Holds the handler for as long as its owner keeps it; with no client nothing dispatches to it.
	public class Callback<T>
	{
		public delegate void DispatchDelegate(T param);

		private readonly DispatchDelegate m_Func;

		private Callback(DispatchDelegate func)
		{
			m_Func = func;
		}

		public static Callback<T> Create(DispatchDelegate func)
		{
			return new Callback<T>(func);
		}
	}

	// No user is logged in: stats are never received, so reads and writes fail.
	public static class SteamUserStats
	{
		public static bool RequestCurrentStats()
		{
			return false;
		}

		public static bool StoreStats()
		{
			return false;
		}

		public static bool GetStat(string pchName, out int pData)
		{
			pData = 0;
			return false;
		}

		public static bool SetStat(string pchName, int nData)
		{
			return false;
		}

		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			pbAchieved = false;
			return false;
		}

		public static bool SetAchievement(string pchName)
		{
			return false;
		}

		public static string GetAchievementDisplayAttribute(string pchName, string pchKey)
		{
			return string.Empty;
		}

		public static bool IndicateAchievementProgress(string pchName, uint nCurProgress, uint nMaxProgress)
		{
			return false;
		}

		public static bool ResetAllStats(bool bAchievementsToo)
		{
			return false;
		}
	}

	public static class SteamUser
	{
		// The nil id: no one is logged in.
		public static CSteamID GetSteamID()
		{
			return new CSteamID();
		}
	}

	public static class SteamUtils
	{
		// The invalid app id: no app is running under Steam.
		public static AppId_t GetAppID()
		{
			return new AppId_t();
		}
	}

	public static class SteamFriends
	{
		public static string GetPersonaName()
		{
			return string.Empty;
		}

		// No overlay without a client.
		public static void ActivateGameOverlay(string pchDialog)
		{
		}
	}

	public static class SteamMatchmaking
	{
		public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue)
		{
			return false;
		}

		public static bool RequestLobbyData(CSteamID steamIDLobby)
		{
			return false;
		}
	}
}
