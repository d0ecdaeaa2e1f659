/*
 * Keeps the game's server-backed data in memory: items, NPCs, shops, players and node scores in
 * dictionaries keyed by ID, plus the signed-in user and the game state. Load callbacks from the
 * base manager fill these caches, and the getters read them back, returning null for unknown IDs.
 * Server commands check the connection and login first, then queue a request carrying the user's
 * ID and token. Sound and music settings are saved as strings in PlayerPrefs and read back when
 * the object is constructed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using Newtonsoft.Json;
using System.Linq;
using DBEntities;

public class DataManagerWeb : DataManager {
	private const string GAMESOUND = "GAMESOUND";
	private const string GAMEMUSIC = "GAMEMUSIC";

	public Dictionary<int, Item> Items;
	public Dictionary<int, NPCData> NPCs;
	public Dictionary<int, Shop> Shops;
	public Dictionary<int, PlayerData> Players;
	public List<IOSTransaction> transactions;
	public Dictionary<int, NodeScores> NodeScoresMap;
	
	public DataManagerWeb() { 
		Items = new Dictionary<int, Item>();
		NPCs = new Dictionary<int, NPCData>();
		Shops = new Dictionary<int, Shop>();
		Players = new Dictionary<int, PlayerData>();
		NodeScoresMap = new Dictionary<int, NodeScores>();
		transactions = new List<IOSTransaction>();

		// Start with an empty user and default game state so fields are never null before Facebook
		// auth finishes.
		user = new User();
		user.UpdateUser (0, 0, string.Empty);

		gameState = new GameState ();
		gameState.UpdateGameState (string.Empty, true, true);

		if (PlayerPrefs.HasKey (GAMESOUND)) {
			// bool.ToString writes "True" or "False", so this comparison reads back what the Sound
			// setter stored.
			gameState.Sound = PlayerPrefs.GetString (GAMESOUND) == "True" ? true : false;
		}

		if (PlayerPrefs.HasKey (GAMEMUSIC)) {
			gameState.Music = PlayerPrefs.GetString (GAMEMUSIC) == "True" ? true : false;
		}
	}
	
	// ============= Request Callbacks =========
	protected override void OnDBRequestAuthFBComplete(DBRequest request) 
	{ 
		Debug.Log("AUTH FACEBOOK COMPLETE >>>>>>> " + request.www.text);
		// The response JSON supplies the user ID, Facebook ID, token and the player's saved data.
		DBResponseAuthFB response = JsonConvert.DeserializeObject<DBResponseAuthFB>(request.www.text);
		
		//We have a user now!
		user = new User();
		user.UpdateUser(response.UserID, response.FBID, response.Token);
		playerData = response.Data;
		
		//Update Facebook Data
		playerData.FBData = new FBUser();
		// FBManager.me must already hold the player's Facebook profile, including picture data, or
		// these lines fail.
		playerData.FBData.facebookID = FBManager.me.id;
		playerData.FBData.FBName = FBManager.me.name;
		playerData.FBData.FBPic = FBManager.me.picture.data.url;
		playerData.FBData.NodeID = playerData.NodeID;
		playerData.FBData.Level = playerData.Level;
		playerData.FBData.UserID = playerData.ID;
		
		// Called before the base handler, so the user and FBData are set when it runs.
		OnAppUsersLoaded();
		base.OnDBRequestAuthFBComplete(request);
	}
	
	protected override void OnGameDataLoaded(string build, List<DBEntities.Item> items, List<NPCData> npcs, List<Shop> shops) 
	{
		// A null or empty list leaves the previous cache untouched, and ToDictionary throws if two
		// entries share an ID.
		if(items != null && items.Count > 0) {		
			Items = items.ToDictionary(x => x.ID, x=>x); 
		}
		if(npcs != null && npcs.Count > 0) {
			NPCs = npcs.ToDictionary(x => x.ID, x=>x);
		}
		if(shops != null && shops.Count > 0) {
			Shops = shops.ToDictionary(x => x.ID, x=>x);
		}
	}

	public IOSTransaction GetTransactionByType(string type)
	{
		// Returns the first transaction of that type, or null if none matches.
		return transactions.Where (p => p.type == type).FirstOrDefault ();
	}

	protected override void OnPlayerDataLoaded(List<PlayerData> playerDatas) {
		foreach(var p in playerDatas) {
			// The indexer overwrites, so a repeated ID keeps the last entry instead of throwing.
			Players[p.ID] = p;
		}	
	}
	
	public override void LinkAQWAccountToFounder(string username, string password) 
	{
		DBRequestLinkAQWFounders request = new DBRequestLinkAQWFounders ();
		request.username = username;
		request.password = password;
		request.receipt = user.FBID.ToString ();
		AddRequest (request);
	}

	public override Item GetItem(int ID) {
		Debug.Log("Get Item from manager");
		if (!Items.ContainsKey(ID)) {
			return null;
		}
		
		return Items[ID];
	}
	
	public override NPCData GetNPCData(int ID) {
		Debug.Log("Get NPCData from manager");
		if (NPCs.ContainsKey(ID)) {
			return NPCs[ID];
		}
		
		return null;
	}
	
	public override List<Item> GetAllItems() {
		return Items.Values.ToList();
	}
	
	public override List<Item> GetStoryItems(int ID) {
		return Items.Values.Where (p => p.StoryID == ID).ToList ();
	}
	
	public override Shop GetShop(int shopID) {
		if (Shops.ContainsKey (shopID)) {
			return Shops[shopID];
		}

		return null;
	}
	
	public override List<Shop> GetAllShops() {
		return Shops.Values.ToList();
	}
	
	public override PlayerData GetPlayerData(int playerID) {
		Debug.Log ("Get player data from manager");
		// Returns null when no cached player has this ID, like the other getters.
		PlayerData player;
		return Players.TryGetValue(playerID, out player) ? player : null;
	}
	
	public override NodeScores GetNodeScores(int nodeID) {
		if(NodeScoresMap.ContainsKey(nodeID)) {
			return NodeScoresMap[nodeID];
		}
		
		return null;
	}
	
	//=============== Database Commands ========
	public override void CreatePlayer(PlayerData pData, DBRequestCallback callback) {
		playerData = pData;
		// The new player's ID is set to the signed-in user's ID before the base call runs.
		playerData.ID = user.ID;		
		base.CreatePlayer(pData, callback);
	}
	
	protected override void AddLifeDB(DBRequestCallback callback) {
		// The request is queued only when both checks pass.
		if ( !IsConnected(callback) || !IsLoggedIn(callback) ) {
			return;
		}
		
		DBRequest request = new DBRequest(DBCom.Type_AddLife);
		request.UserID = user.ID;
		request.Token = user.Token;

		AddRequest (request);
	}

	public void ServerRefillLives(DBRequestCallback callback) {
		if ( !IsConnected(callback) || !IsLoggedIn(callback) ) {
			return;
		}
		
		DBRequest request = new DBRequest(DBCom.Type_RefillLives);
		request.UserID = user.ID;
		request.Token = user.Token;
		
		AddRequest (request);
	}

	public void ServerAddUpgrade(string product_id, DBRequestCallback callback) {
		if ( !IsConnected(callback) || !IsLoggedIn(callback) ) {
			return;
		}
		
		DBRequestAddUpgrade request = new DBRequestAddUpgrade();
		request.UserID = user.ID;
		request.Token = user.Token;
		request.product_id = product_id;
		
		AddRequest (request);
	}

	public override bool Sound { 
		set {
			gameState.Sound = value;
			PlayerPrefs.SetString (GAMESOUND, value.ToString());
		}
	}
	
	public override bool Music { 
		set {
			gameState.Music = value;
			PlayerPrefs.SetString (GAMEMUSIC, value.ToString());
		}
	}
	
	/// <summary>
	/// Clears login and player state but leaves the item, NPC, shop and player caches filled.
	/// </summary>
	public void Reset() {
		isLoggedIn = false;
		lastFBIDs = string.Empty;
		playerData = null;
	}
}
