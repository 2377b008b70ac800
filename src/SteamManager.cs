using System;
using System.IO;
using System.Text;
using UnityEngine;
using System.Collections.Generic;
using Steamworks;

/// <summary>
/// Keeps a single Steamworks owner alive across scene loads. Start fills the static friend lists,
/// so they stay null if SteamAPI.Init failed.
/// </summary>
[DisallowMultipleComponent]
class SteamManager : MonoBehaviour {
	private static SteamManager s_instance;

	private static bool s_EverInialized;

	private bool m_bInitialized;

	SteamAPIWarningMessageHook_t m_SteamAPIWarningMessageHook;

	Callback<PersonaStateChange_t> m_PersonaStateChange;

	public static List<CSteamID> friendSteamIdList;
	public static List<CSteamID> friendRecentlyPlayerSteamIdList;
	public static List<CSteamID> usableFriendsList;

	public delegate void DelPersonaAction(string persona);
	public delegate void OnPersonaStateChange_Del(Steamworks.PersonaStateChange_t pCallback);

	/// <summary>
	/// Reading this with no live instance creates a new GameObject. If Steam was already
	/// initialized once this session, that new instance's Awake throws.
	/// </summary>
	private static SteamManager Instance {
		get {
			return s_instance ?? new GameObject("SteamManager").AddComponent<SteamManager>();
		}
	}

	public static bool Initialized {
		get {
			return Instance.m_bInitialized;
		}
	}

	static void SteamAPIDebugTextHook (int nSeverity, StringBuilder pchDebugText) {
		Debug.LogWarning(pchDebugText);
	}

	void Awake() {
		// Only one instance of SteamManager at a time!
		if (s_instance != null) {
			// A second instance removes itself before taking over s_instance, so the first
			// instance keeps ownership of the API.
			Destroy(gameObject);
			return;
		}
		s_instance = this;

		// This flag is set only after a successful Init, so an instance whose Init failed does not
		// block a later one from trying again.
		if (s_EverInialized) {
			// This is almost always an error.
			// The most common case where this happens is when SteamManager gets destroyed because of Application.Quit(),
			// and then some Steamworks code in some other OnDestroy gets called afterwards, creating a new SteamManager.
			// You should never call Steamworks functions in OnDestroy, always prefer OnDisable if possible.
			throw new System.Exception("Tried to Initialize the SteamAPI twice in one session!");
		}

		DontDestroyOnLoad(gameObject);

		if (!Packsize.Test()) {
			Debug.LogError("[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.", this);
		}

		if (!DllCheck.Test()) {
			Debug.LogError("[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.", this);
		}

		try {
			// If Steam is not running or the game wasn't started through Steam, SteamAPI_RestartAppIfNecessary starts the
			// Steam client and also launches this game again if the User owns it. This can act as a rudimentary form of DRM.
			if (SteamAPI.RestartAppIfNecessary(new AppId_t(597150))) {
				// "SR" counts restart requests across launches in PlayerPrefs. Stored values 0, 1
				// and 2 only quit; at 3, the fourth request, steam_appid.txt is also written so a
				// direct launch can still find the app ID.
				int restartNr = PlayerPrefs.GetInt("SR", 0);
				PlayerPrefs.SetInt("SR", restartNr + 1);
				PlayerPrefs.Save();
				Debug.Log("RestartAppIfNecessary");
				if (restartNr >= 3) { // If it failed to restart the app 3 times, generate steam_appid.txt.
					File.WriteAllText("steam_appid.txt", "" + 597150);
				}
				// Quitting is required here because Steam launches a new copy of the game.
				Application.Quit();
				return;
			}
		} catch (System.DllNotFoundException e) { // We catch this exception here, as it will be the first occurence of it.
			Debug.LogError("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e, this);

			Application.Quit();
			return;
		}

		// Initializes the Steamworks API.
		// If this returns false then this indicates one of the following conditions:
		// [*] The Steam client isn't running. A running Steam client is required to provide implementations of the various Steamworks interfaces.
		// [*] The Steam client couldn't determine the App ID of game. If you're running your application from the executable or debugger directly then you must have a [code-inline]steam_appid.txt[/code-inline] in your game directory next to the executable, with your app ID in it and nothing else.
		// [*] Your application is not running under the same OS user context as the Steam client, such as a different user or administration access level.
		// [*] Ensure that you own a license for the App ID on the currently active Steam account. Your game must show up in your Steam library.
		// [*] Your App ID is not completely set up, i.e. in Release State: Unavailable, or it's missing default packages.
		// Valve's documentation for this is located here:
		// https://partner.steamgames.com/documentation/bootstrap_error
		m_bInitialized = SteamAPI.Init();
		if (!m_bInitialized) {
			Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed. Refer to Valve's documentation or the comment above this line for more information.", this);
			return;
		}

		s_EverInialized = true;

	}

	void Start() {
		// When Init failed, the friend lists are never created. SetupUsableFriendsList checks for
		// that null case.
		if (!m_bInitialized) {
			return;
		}

		Debug.Log("SteamManager Started (" + GetSteamIDString() + ")");

		Steamworks_Cloud.Init();


		friendSteamIdList = new List<CSteamID>();
		EFriendFlags friendFlags = EFriendFlags.k_EFriendFlagAll;
		int friendCount = SteamFriends.GetFriendCount(friendFlags);
		for (int i = 0; i < friendCount; i++) {
			CSteamID friendSteamId = SteamFriends.GetFriendByIndex(i, friendFlags);
			friendSteamIdList.Add(friendSteamId);
		}

		// Current Unix time in whole seconds, compared against the co-play timestamp below. For
		// example, a game played 259200 seconds ago gives 259200 / 86400 = 3 days, so that friend
		// is kept.
		int utcTimeInSeconds = (int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
		friendCount = SteamFriends.GetCoplayFriendCount();
		friendRecentlyPlayerSteamIdList = new List<CSteamID>();
		for (int i = 0; i < friendCount; i++) {
			CSteamID friendSteamId = SteamFriends.GetCoplayFriend(i);
			// Co-play users who are no longer friends are skipped.
			if (SteamFriends.HasFriend(friendSteamId, EFriendFlags.k_EFriendFlagAll)) {
				int coplayTime = (int)((utcTimeInSeconds - SteamFriends.GetFriendCoplayTime(friendSteamId)) / 60f / 60f / 24f);
				if (coplayTime < 90) { // Played within 90 days
					friendRecentlyPlayerSteamIdList.Add(friendSteamId);
				}
			}
		}


		Workshop.LoadAll(true);


		if (SteamApps.BIsDlcInstalled(new AppId_t(694200))) {
			Debug.Log("DLC: Challenges");
		}

	}

	public static bool DoesOwnDLC(int dlcAppId) {
		return SteamApps.BIsDlcInstalled(new AppId_t(694200));
	}

	public static bool DoesOwnDLC_Challenges() {
		return SteamApps.BIsDlcInstalled(new AppId_t(694200));
	}

	/// <summary>
	/// Rebuilds the list from the current option on every call. It copies the entries, so the picks
	/// removed later never touch the source lists. The "No" option leaves the list empty.
	/// </summary>
	public static void SetupUsableFriendsList() {
		Debug.Log("Setting up UsableFriendsList: " + Options.useSteamFriendsNames);
		usableFriendsList = new List<CSteamID>();
		switch (Options.useSteamFriendsNames) {
		case Options.UseSteamFriendsName.No:
			break;
		case Options.UseSteamFriendsName.All:
			if (SteamManager.friendSteamIdList != null) {
				foreach (CSteamID steamId in SteamManager.friendSteamIdList) {
					usableFriendsList.Add(steamId);
				}
			}
			break;
		case Options.UseSteamFriendsName.RecentlyPlayed:
			if (SteamManager.friendRecentlyPlayerSteamIdList != null) {
				foreach (CSteamID steamId in SteamManager.friendRecentlyPlayerSteamIdList) {
					usableFriendsList.Add(steamId);
				}
			}
			break;
		}

	}

	public static bool HasRandomSteamFriendName() {
		return usableFriendsList != null && usableFriendsList.Count > 0;
	}
	/// <summary>
	/// Each pick removes the chosen ID, so a friend is used at most once until the list is rebuilt.
	/// Returns null once the list runs out. The local nickname wins over the persona name, and the
	/// result can be an empty string if every character is filtered out.
	/// </summary>
	public static string GetRandomSteamFriendName() {
		if (usableFriendsList != null && usableFriendsList.Count > 0) {
			int index = UnityEngine.Random.Range(0, usableFriendsList.Count);
			CSteamID steamId = usableFriendsList[index];
			usableFriendsList.RemoveAt(index);
			string name = SteamFriends.GetPlayerNickname(steamId);
			if (name != null && name != string.Empty) {
				return ValidateSteamFriendName(name);
			}
			name = SteamFriends.GetFriendPersonaName(steamId);
			return ValidateSteamFriendName(name);
		}
		return null;
	}

	/// <summary>
	/// Dashes and underscores become spaces first. After that, a character is kept only when its
	/// lowercase form is in core. Example: "Dr_Who-2!" becomes "Dr Who 2".
	/// </summary>
	private static string ValidateSteamFriendName(string name) {
		string core = "abcdefghijklmnopqrstuvxywz0123456789-_ ";
		name = name.Replace('-', ' ');
		name = name.Replace('_', ' ');

		string returnName = string.Empty;
		foreach (char c in name) {
			if (core.IndexOf(c.ToString().ToLower()) != -1) {
				returnName += c;
			}
		}
		return returnName;
	}

	public static string GetPersonaName() {
		string personaName = SteamFriends.GetPersonaName();
		return ValidateSteamFriendName(personaName);
	}

	public static CSteamID GetSteamID() {
		return SteamUser.GetSteamID();
	}

	public static string GetSteamIDString() {
		return GetSteamID().ToString();
	}

	/// <summary>
	/// OnEnable runs after Awake, so m_bInitialized is already known here. The null checks stop a
	/// re-enable from registering the hooks twice.
	/// </summary>
	void OnEnable() {
		if (s_instance == null) {
			s_instance = this;
		}

		if (!m_bInitialized) {
			return;
		}

		if (m_SteamAPIWarningMessageHook == null) {
			// Set up our callback to recieve warning messages from Steam.
			// You must launch with "-debug_steamapi" in the launch args to recieve warnings.
			m_SteamAPIWarningMessageHook = new SteamAPIWarningMessageHook_t(SteamAPIDebugTextHook);
			SteamClient.SetWarningMessageHook(m_SteamAPIWarningMessageHook);
		}

		if (m_PersonaStateChange == null) {
			m_PersonaStateChange = Callback<PersonaStateChange_t>.Create(OnPersonaStateChange);
		}
	}

	void OnDestroy() {
		// Only the owning instance shuts the API down. Destroyed duplicates return early.
		if (s_instance != this) {
			return;
		}

		s_instance = null;

		if (!m_bInitialized) {
			return;
		}

		SteamAPI.Shutdown();
	}

	/// <summary>
	/// Steam callbacks, including persona changes, are delivered only while this keeps running.
	/// </summary>
	void Update() {
		if (!m_bInitialized) {
			return;
		}

		// Run Steam client callbacks
		SteamAPI.RunCallbacks();
	}

	public static OnPersonaStateChange_Del onPersonaStateChange_Del;
	private void OnPersonaStateChange(Steamworks.PersonaStateChange_t pCallback) {
		if (onPersonaStateChange_Del != null) {
			onPersonaStateChange_Del(pCallback);
		}
	}

	/// <summary>
	/// The callback runs immediately when the name is already available. Otherwise it runs later
	/// from a PersonaStateChange event. It receives "unknown" when the ID does not parse or Steam
	/// is not initialized.
	/// </summary>
	public static void GetPersonaFromId(string steamId, DelPersonaAction delPersonaAction) {
		if (steamId == "76561190000000001") { // Hardcoded
			delPersonaAction("Northwind Games");
			return;
		}
		if (Initialized) {
			ulong uSteamId;
			bool parseResult = ulong.TryParse(steamId, out uSteamId);
			if (parseResult == false) {
				delPersonaAction("unknown");
				return;
			}
			CSteamID personaSteamId = new CSteamID(uSteamId);
			// True means the name is not cached yet, so the answer has to wait for the persona
			// change callback.
			if (SteamFriends.RequestUserInformation(personaSteamId, true)) {
				// The handler is declared before it is assigned, so the lambda can unsubscribe
				// itself after the matching ID arrives.
				OnPersonaStateChange_Del tmpDel = null;
				tmpDel = (pCallback) => {
					if (pCallback.m_ulSteamID == uSteamId) {
						delPersonaAction(SteamFriends.GetFriendPersonaName(personaSteamId));
						onPersonaStateChange_Del -= tmpDel;
					}
				};
				onPersonaStateChange_Del += tmpDel;
			} else {
				delPersonaAction(SteamFriends.GetFriendPersonaName(personaSteamId));
			}
		} else {
			delPersonaAction("unknown");
		}
	}

	public static void OpenDLCStorePageOverlay(int dlcAppId) {
		SteamFriends.ActivateGameOverlayToStore(new AppId_t((uint)dlcAppId), EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);
	}

	public static void OpenStorePageOverlay() {
		SteamFriends.ActivateGameOverlayToStore(new AppId_t(597150), EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);
	}

	public static void OpenGameReviewOverlay() {
		SteamFriends.ActivateGameOverlayToWebPage("http://store.steampowered.com/recommended/recommendgame/" + 597150);
	}

	public static void OpenOverlayURL(string url) {
		SteamFriends.ActivateGameOverlayToWebPage(url);
	}

	public static void ShowForums() {
		SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/app/" + 597150 + "/discussions/");
	}

	public static void ShowWorkshop(string workshopId) {
		SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/sharedfiles/filedetails/?id=" + workshopId);
	}

	public static void ShowWorkshop() {
		SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/app/" + 597150 + "/workshop/");
	}

}
