using System;
using System.Collections.Generic;

using DBEntities;

public class Account {
	public string Name;

	public int MASID;
	public long LastGameUpdated;

	public Account() {

	}
}

// Difference between GameState and PlayerData and Player:
//  Player - has all user + account data in e.g. Player.Current
//  PlayerData - is instance of GameState; has collected user + account data that is ready to be saved or loaded. Player.Current uses PlayerData
//  GameState - is a snapshot of user data at time of loading or saving. GameState is created and synced from current player.
//  GameStateSerialized - a serialized version of GameState that is stored in an sqlite database
public sealed class DBCom {
	/// <summary>
	/// Must be sent first to authenticate the client. All future requests need the PlayerID and security Key
	/// </summary>
	public const int Type_None = 0;
	/// <summary>
	/// These values go out as a request's Type field. They are not contiguous: 2, 3, 8 and 10 are
	/// unused.
	/// </summary>
	public const int Type_AuthFB = 1;
	/// <summary>
	/// Loads GameData, events, daily puzzle, question, multiplayer, tournament
	/// </summary>
	public const int Type_LoadGameData = 4;
	/// <summary>
	/// Updates only the login screen fields for a character. (Used in World scene when skip to deploy)
	/// </summary>
	public const int Type_SyncPlayer = 9;
	public const int Type_CreatePlayer = 5;
	public const int Type_SaveCustomization = 6;
	public const int Type_SaveInventory = 7;
	public const int Type_SaveSpells = 11;
	public const int Type_SetSpellTalent = 12;
	public const int Type_SaveNodeTicket = 13;
	public const int Type_AddLife = 14;
	public const int Type_SaveTalents = 15;
	public const int Type_ErrorSave = 16;
	public const int Type_SaveBattle = 17;
	public const int Type_SaveQuest = 18;
	public const int Type_SaveStats = 19;
	public const int Type_LoadFriendsCharacters = 20;
		public const int Type_LinkAQWFounders = 21; // AQWFounders are converted to BGFounders
		public const int Type_TxDebug = 22; //For debugging of reported transactions
		public const int Type_PVPSaveName = 23;
	public const int Type_LoadLeaderboard = 24;
	public const int Type_PVPFightLoad = 25;
	public const int Type_PVPFightSave = 26;
	public const int Type_Support = 27;

	/// <summary>
	/// Data required for battle
	/// </summary>
	[Obsolete]
	public const int Type_LoadNodeDesigns = -1;
	[Obsolete]
	public const int Type_LoadLevelDesigns = -2;
	public const int Type_LoadGameDataFile = -3;
	public const int Type_RefillLives = -4;
	public const int Type_AddUpgrade = -5;
}

/// <summary>
/// FBIDs is sent as one string, not a list.
/// </summary>
public class DBRequestFriendsCharacters : DBRequest {
	public string FBIDs;

	public DBRequestFriendsCharacters() {
		Type = DBCom.Type_LoadFriendsCharacters;
	}
}

/// <summary>
/// Responses carry the same Type value as their request.
/// </summary>
public class DBResponseFriendsCharacters : DBResponse {
	public List<DBEntities.PlayerData> Friends;
	public DBResponseFriendsCharacters() {
		Type = DBCom.Type_LoadFriendsCharacters;
	}

	//convenience constructor for error codes
	public DBResponseFriendsCharacters(bool status, string message) : base(status, message) {
		Type = DBCom.Type_LoadFriendsCharacters;
	}
}
