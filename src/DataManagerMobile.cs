/*
 * Keeps the player's game data on the device in two Siaqodb stores. The user store holds the user,
 * game state, player records, temp values, store transactions and friends. The app store holds the
 * item, NPC and shop catalogs, either copied from streaming assets or replaced by downloaded game
 * data. The constructor must run first: once per build number it backs up existing folders, then
 * opens or creates both stores, refreshes the app store when the build changes, and reconciles
 * player records by ID. After a social login, the validated token decides whether the player is
 * re-created remotely, merged in SyncPlayer, or replaced by the remote record.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using DBEntities;
using Sqo;
using SydeTia;
using Newtonsoft.Json;

/// <summary>
/// Overrides the DataManager storage hooks. db and dbapp are set in the constructor, and every
/// other member assumes they are open.
/// </summary>
public class DataManagerMobile : DataManager 
{
	/// <summary>
	/// Passed to SiaqodbConfigurator before any store is opened.
	/// </summary>
	private const string LICENSE_KEY = "YOUR_SIAQODB_LICENSE_KEY";
	/// <summary>
	/// These paths are static and reassigned by every constructor call, so all instances share the
	/// latest values.
	/// </summary>
	private static string dbUserPath;
	private static string dbAppPath;
	private static string dbStreamingPath;
	/// <summary>
	/// Per-user store; it also receives the backed-up DB files' contents on first run.
	/// </summary>
	private Siaqodb db;
	/// <summary>
	/// App catalog store; it is opened only after CopyStreamingDB has finished writing its files.
	/// </summary>
	private Siaqodb dbapp;
	private string BackupFolder;

	public DataManagerMobile()
	{
		Debug.Log (">>>>>>> Got to this Siaqodb setup");

		SiaqodbConfigurator.SetLicense (LICENSE_KEY);

		// The name carries the build number, so if Main.BUILD_NUMBER were 42 the backup goes to
		// "_backup_42" and each build backs up at most once.
		BackupFolder = "_backup_" + Main.BUILD_NUMBER;

		
		Debug.Log (">>>>>>> Android DB Setup");
		// Set Siaqodb folders
		dbStreamingPath = Application.streamingAssetsPath + Path.DirectorySeparatorChar + "AppDB";
		dbUserPath = Application.persistentDataPath + Path.DirectorySeparatorChar + "DB";
		dbAppPath	= Application.persistentDataPath + Path.DirectorySeparatorChar + "AppDB";
	

		// Get Back up from player
				Debug.Log(">>>>>>>" + Directory.Exists( Application.persistentDataPath + Path.DirectorySeparatorChar + "AppDB"));
		Debug.Log(">>>>>>>" + Application.persistentDataPath + Path.DirectorySeparatorChar + "AppDB");

		// Backup only happens when a persistent AppDB folder is already there, so a device with no
		// prior data skips it.
		if(Directory.Exists( Application.persistentDataPath + Path.DirectorySeparatorChar + "AppDB"))
		{
		
			DirectoryInfo backupFolder = new DirectoryInfo(Application.persistentDataPath + Path.DirectorySeparatorChar + BackupFolder);
		
			Debug.Log(">>>>>>>" + backupFolder);

			DirectoryInfo backUpAppFolder = new DirectoryInfo(Application.persistentDataPath + Path.DirectorySeparatorChar + BackupFolder + Path.DirectorySeparatorChar + "AppDB");
			DirectoryInfo backUpDBFolder = new DirectoryInfo(Application.persistentDataPath + Path.DirectorySeparatorChar + BackupFolder + Path.DirectorySeparatorChar + "DB");
		
			// The backup folder's presence is the marker: once it is created for this build, later
			// launches of the same build skip the copy.
			if(!backupFolder.Exists)
			{
				backupFolder.Create();
				
				backUpAppFolder.Create();
				backUpDBFolder.Create();

				BackUpOldUsersAppDB();
				BackUpOldUsersDB();
			}
		}

		float t = Time.realtimeSinceStartup;
		
		// Create Siaqodb Store
		if(!Directory.Exists(dbUserPath))
		{
			NewUser();
		}
		else
		{
			// Any exception while opening or reading the store, including gameState being null
			// when no GameState was stored, falls through to NewUser.
			try
			{
				db = new Siaqodb(dbUserPath);
				gameState = db.Cast<GameState>().FirstOrDefault();
				user = db.Cast<User>().FirstOrDefault();
				 
				// Update app database...
				if(gameState.Build != Main.BUILD_ID || Main.DEBUG_MODE)
				{
					if(!Directory.Exists(dbAppPath))
					{
						Directory.CreateDirectory(dbAppPath);
					}
					
					CopyStreamingDB();
					
					// Recording the build here means the next launch of the same build skips the
					// copy unless debug mode is on.
					gameState.Build = Main.BUILD_ID;
					db.StoreObject(gameState);
					
					db.Flush();
				}
				
				dbapp = new Siaqodb(dbAppPath);
			}
			catch(Exception ex)
			{
				NewUser();
			}
		}
		
		// Load PlayerData
		int playerID = user.ID;
		// A record with ID 0 was made before the user had a server ID; the checks below either
		// adopt it or fold it into the real record.
		playerData = db.Cast<PlayerData>().Where(p => p.ID == playerID).FirstOrDefault();
		if(playerData == null)
		{
			// check for local player data without an id 
			playerData = db.Cast<PlayerData>().Where(p => p.ID == 0).FirstOrDefault();
			// The orphan becomes this user's record by taking the user's ID, and it is flushed at
			// once.
			if(playerData != null)
			{
				playerData.ID = user.ID;
				db.StoreObject(playerData);
				
				db.Flush();

			}
		}
		else if(playerData.ID != 0)
		{
			// clean-up. just in case.
			PlayerData empty = db.Cast<PlayerData>().Where(p => p.ID == 0).FirstOrDefault();
			if(empty != null)
			{

				MergePlayerDatas(playerData, empty);
				
				db.StoreObject(playerData);
				db.Delete(empty);
				
				db.Flush();
			}
		}
		// The FBFriends list is created first because the Find call below would throw on a null
		// list.
		if(playerData != null)
		{
			// Missing new FBFriends field
			if(playerData.FBFriends == null)
			{				
				playerData.FBFriends = new List<FBUser>();
				
				db.StoreObject(playerData);
				db.Flush();
			}
			
			// FBData becomes the friend entry whose ID matches the user's own, or null if there is
			// none.
			playerData.FBData = playerData.FBFriends.Find(p => p.strFBID == user.strFBID);
		}
		
		// These are static events, so each constructed instance adds its own pair of handlers.
		FBManager.FBLoginCompleted += OnLoginCompleted;
		FBManager.FBLoggedOut += () => OnLoggedOut(this, EventArgs.Empty);
	}

	/// <summary>
	/// SyncBegin is raised before token validation; SyncEnd is raised at the end of
	/// OnFBTokenValidated, whatever the outcome.
	/// </summary>
	public event Action SyncBegin;
	public event Action SyncEnd;

	/// <summary>
	/// The user starts with ID 0 and keeps it until a login response assigns a server ID. The game
	/// state is stamped with the current build so the constructor's update branch does not copy
	/// again.
	/// </summary>
	private void NewUser()
	{
		Directory.CreateDirectory(dbUserPath);
		
		db = new Siaqodb(dbUserPath);
		
		user = new User();
		user.UpdateUser(0, 0, string.Empty);
		
		db.StoreObject(user);
		
		// intialize game state
		gameState = new GameState();
		gameState.UpdateGameState(Main.BUILD_ID, true, true);
		
		db.StoreObject(gameState);
		
		db.Flush();
		
		// setup app DB
		Directory.CreateDirectory(dbAppPath);
		CopyStreamingDB();
		dbapp = new Siaqodb(dbAppPath); 
	}


	/// <summary>
	/// Copies only top-level files, overwriting any earlier copies. Errors are logged so the
	/// constructor carries on.
	/// </summary>
	private void BackUpOldUsersAppDB()
	{
		try
		{
			DirectoryInfo sourceFolder = new DirectoryInfo(Application.persistentDataPath + "/AppDB");

			String  backupFolder = Application.persistentDataPath + "/" + BackupFolder + "/AppDB/";

		    foreach (var fileInfo in sourceFolder.GetFiles())
		    {
		        fileInfo.CopyTo(backupFolder + fileInfo.Name, true);
		    } 
		}
		catch(Exception ex)
		{
			Debug.Log ("ERROR:" + ex);
		}
	}

	/// <summary>
	/// Same as the AppDB backup, but for the user store folder.
	/// </summary>
	private void BackUpOldUsersDB()
	{
		try
		{
			DirectoryInfo sourceFolder = new DirectoryInfo(Application.persistentDataPath + "/DB");

			String  backupFolder = Application.persistentDataPath + "/" + BackupFolder + "/DB/";

		    foreach (var fileInfo in sourceFolder.GetFiles())
		    {
		        fileInfo.CopyTo(backupFolder + fileInfo.Name, true);
		    } 
		}
		catch(Exception ex)
		{
			Debug.Log ("ERROR:" + ex);
		}
	}

	/// <summary>
	/// Streaming assets are read through WWW because on Android they sit inside the package, where
	/// File APIs cannot reach them. The busy-wait blocks the calling thread until each download
	/// ends. An exception stops the remaining files without any report.
	/// </summary>
	private void CopyStreamingDB()
	{
		string[] files = new string[]
		{
			"DBEntities.Item. DBEntities.sqo",
			"DBEntities.NPCData. DBEntities.sqo",
			"DBEntities.Shop. DBEntities.sqo",
			"indexinfo2.sqo",
			"rawdatainfo.sqo",
			"rawdata.sqr"
		};
		
		try
		{
			foreach(string file in files)
			{
				WWW streamDB = new WWW(dbStreamingPath + Path.DirectorySeparatorChar + file);
				while(!streamDB.isDone) {}
				File.WriteAllBytes(dbAppPath + Path.DirectorySeparatorChar + file, streamDB.bytes);
			}
		}
		catch(Exception ex) {}
	}
	
	/// <summary>
	/// The callback succeeds straight away when the stored build matches; only a different build
	/// goes to the network.
	/// </summary>
	public override void LoadGameData(string build, DBRequestCallback callback)
	{
		// if we already have the build, we don't need to load it from the network
		if(gameState.Build == build)
		{
			callback(new DBResponse(true, string.Empty));
		}
		else
		{
			base.LoadGameData (build, callback);
		}
	}
	
	/// <summary>
	/// Each catalog type is dropped and bulk-inserted again, so the app store ends up exactly
	/// mirroring the downloaded lists. The new build is stored but not flushed here.
	/// </summary>
	protected override void OnGameDataLoaded(string build, List<Item> items, List<NPCData> npcs, List<Shop> shops)
	{
		dbapp.DropType<Item>();
		dbapp.DropType<NPCData>();
		dbapp.DropType<Shop>();

		dbapp.StartBulkInsert( new Type[] { typeof(Item), typeof(NPCData), typeof(Shop) });
		foreach(Item item in items)
		{
			dbapp.StoreObject(item);
		}
		
		foreach(NPCData npc in npcs)
		{
			dbapp.StoreObject(npc);
		}
		
		foreach(Shop shop in shops)
		{
			dbapp.StoreObject(shop);
		}

		dbapp.EndBulkInsert( new Type[] { typeof(Item), typeof(NPCData), typeof(Shop) });
		
		gameState.Build = build;
		db.StoreObject(gameState);
	}
	
	protected void OnSyncBegin()
	{
		// The null check covers the case where nobody has subscribed.
		if(SyncBegin != null) SyncBegin();
	}
	
	protected void OnSyncEnd()
	{
		if(SyncEnd != null) SyncEnd();
	}
	
	protected override void OnFBUserUpdated(FBUser fbUser)
	{
		// Works as an upsert keyed on facebookID: when no stored friend matches, the friend is
		// inserted.
		if(!db.UpdateObjectBy("facebookID", fbUser))
		{
			db.StoreObject(fbUser);
		}
	}
	
	public override void ValidateFBToken (DBRequestCallback callback)
	{
		// Raised before the base call so listeners see the start before any response can end the
		// sync.
		OnSyncBegin();
		base.ValidateFBToken (callback);
	}

	/// <summary>
	/// A record is skipped when either its ID or its social ID matches the current user, so the
	/// player's own record is never overwritten by this list. Other records are upserted by ID.
	/// </summary>
	protected override void OnPlayerDataLoaded(List<PlayerData> playerDatas)
	{
		if(playerDatas != null && playerDatas.Count > 0)
		{
			foreach(PlayerData data in playerDatas)
			{
				if(data.ID != user.ID && data.facebookID != user.strFBID)
				{
					if(!db.UpdateObjectBy("ID", data))
						db.StoreObject(data);
				}
			}
		}
	}

	// App Data
	public override Item GetItem (int ID)
	{
		// The catalog lookups return null, or an empty list, when the app store has no match.
		return dbapp.Cast<Item>().Where(item => item.ID == ID).FirstOrDefault();
	}
	
	public override NPCData GetNPCData (int ID)
	{
		return dbapp.Cast<NPCData>().Where(nData => nData.ID == ID).FirstOrDefault();
	}
	
	public override List<Item> GetAllItems ()
	{
		return dbapp.Cast<Item>().ToList();
	}
	
	public override List<Item> GetStoryItems (int ID)
	{
		return dbapp.Cast<Item>().Where(item => item.StoryID == ID).ToList();
	}
	
	public override string getTempData(string name)
	{
		TempValue tempValue = db.Cast<TempValue>().Where(data => data.Name == name).FirstOrDefault();
		if(tempValue == null)
			return null;		   
		else
			return tempValue.value;
	}
	
	/// <summary>
	/// Upserting by Name keeps one value per name, so the last write wins.
	/// </summary>
	public override void setTempData(string name, string obj)
	{
		TempValue data = new TempValue();
		data.Name = name;
		data.value = obj;
		
		if(!db.UpdateObjectBy("Name", data))
			db.StoreObject(data);
		
	}
	
	public override Shop GetShop (int shopID)
	{
		return dbapp.Cast<Shop>().Where(shop => shop.ID == shopID).FirstOrDefault();
	}
	
	public override List<Shop> GetAllShops()
	{
		return dbapp.Cast<Shop>().ToList();
	}
	
	public override PlayerData GetPlayerData (int playerID)
	{
		return db.Cast<PlayerData>().Where(pData => pData.ID == playerID).FirstOrDefault();
	}
	
	public override NodeScores GetNodeScores (int nodeID)
	{
		return db.Cast<NodeScores>().Where(ns => ns.NodeID == nodeID).FirstOrDefault();
	}
	
	/// <summary>
	/// Refuses when a record is already loaded. Otherwise the new record takes the user's current
	/// ID, which is 0 before login. Saved transactions are reapplied before the base create and the
	/// product request.
	/// </summary>
	public override void CreatePlayer (PlayerData pData, DBRequestCallback callback)
	{
		if(playerData != null)
		{
			callback (new DBResponse(false, "Character already exists."));
			return;
		}
		
		playerData = pData;
		playerData.ID = user.ID;
		
		db.StoreObject(playerData);
        List<IOSTransaction> temp = db.Cast<IOSTransaction>().Select(t => t).ToList();

        IAPStore.ApplySaved(temp);

        base.CreatePlayer (pData, callback);
        IAPStore.RequestProductData();
	}
	
	/// <summary>
	/// Like the other save overrides, this stores playerData locally, answers the caller at once,
	/// then hands the base a null callback.
	/// </summary>
	protected override void SaveCustomizationDB(DBRequestCallback callback)
	{
		db.StoreObject(playerData);
		if(callback != null)
			callback(new DBResponse(true, string.Empty));

		base.SaveCustomizationDB(null);
	}
	
	protected override void SaveBattleDB(DBRequestCallback callback)
	{
		db.StoreObject( playerData);
		if(callback != null)
			callback(new DBResponse(true, string.Empty));

		base.SaveBattleDB(null);
	}
	
	protected override void SaveQuestDB(int questIndex, byte questValue, DBRequestCallback callback)
	{
		db.StoreObject( playerData);
		if(callback != null)
			callback(new DBResponse(true, string.Empty));

		base.SaveQuestDB(questIndex, questValue, null);
	}
	
	/// <summary>
	/// This one stores and forwards but never invokes the caller's callback.
	/// </summary>
	protected override void SaveStatsDB(DBRequestCallback callback)
	{
		db.StoreObject( playerData);
		
		base.SaveStatsDB(null);
	}
	
	protected override void SaveInventoryDB(DBRequestCallback callback)
	{
		db.StoreObject( playerData);
		if(callback != null)
			callback(new DBResponse(true, string.Empty));

		base.SaveInventoryDB(null);
	}
	
	protected override void SaveSpellsDB(DBRequestCallback callback)
	{
		db.StoreObject( playerData);
		if(callback != null)
			callback(new DBResponse(true, string.Empty));

		base.SaveSpellsDB(null);
	}
	
	protected override void SetSpellTalentDB(DBRequestCallback callback)
	{
		db.StoreObject( playerData);
		if(callback != null)
			callback(new DBResponse(true, string.Empty));

		base.SetSpellTalentDB(null);
	}
	
	public override void SaveNodeTicketDB(NodeTicket nodeTicket, DBRequestCallback callback)
	{
		db.StoreObject( playerData);
		if(callback != null)
			callback(new DBResponse(true, string.Empty));

		base.SaveNodeTicketDB(nodeTicket, null);
	}
	
	/// <summary>
	/// Local store only; the base method is not called here.
	/// </summary>
	protected override void AddLifeDB(DBRequestCallback callback)
	{
		db.StoreObject( playerData);
		if(callback != null)
			callback(new DBResponse(true, string.Empty));
	}
	
	/// <summary>
	/// Example: if GetMaxLives returned 5, Lives becomes 30.
	/// </summary>
	public override void RefillLives()
	{
		playerData.Lives = GetMaxLives() + 25;
		db.StoreObject(playerData);
	}
	
	public override void AddUpgrade (int id)
	{
		// The base method changes playerData first, so this store captures that change; the same
		// order holds in the upgrade overrides below.
		base.AddUpgrade(id);
		
		db.StoreObject(playerData);
	}
	public override void AddIntroUpgrade (int id)
	{
		base.AddIntroUpgrade(id);
		
		db.StoreObject(playerData);
	}
	public override void AddTwoXGoldUpgrade (int id)
	{
		base.AddTwoXGoldUpgrade(id);
		
		db.StoreObject(playerData);
	}
	public override void AddSkeletonKeyUpgrade (int id)
	{
		base.AddSkeletonKeyUpgrade(id);
		
		db.StoreObject(playerData);
	}
	public override void AddUlimitedEnergyUpgrade (int id)
	{
		base.AddUlimitedEnergyUpgrade(id);
		
		db.StoreObject(playerData);
	}
	public override void AddGold (int g)
	{
		// A negative g lowers the gold.
		playerData.Gold += g;
		db.StoreObject( playerData);
		Sync ();
	}

	private void OnLoggedOut(object sender, EventArgs e)
	{
		isLoggedIn = false;
		
		// Clears the stored friends so the next login starts with no friend data.
		ClearFBFriends();
	}

	private void OnLoginCompleted()
	{
		// Validation only starts when the social SDK reports an active session.
		if(Facebook.Unity.FB.IsLoggedIn)
		{
			ValidateFBToken (OnFBTokenValidated);
		}
			
	}

	public void Sync()
	{

	}

	/// <summary>
	/// If the response says the server has no player, the local record is re-created remotely when
	/// its ID is 0 or equals the server user ID. If the server has a player, a local record with ID
	/// 0 or the same ID is merged through SyncPlayer; otherwise the remote record replaces the
	/// local one. Branch errors are logged, and the end-of-sync calls always run.
	/// </summary>
	private void OnFBTokenValidated(DBResponse response)
	{
		Debug.Log ("Getting Back From FBTokenValidate" + response.Status);

		if(response.Status)
		{
			Debug.Log ("Attempting to Cast DBResponse: ");
			DBResponseAuthFB responseLogin = response as DBResponseAuthFB;
			Debug.Log ("Response Login Cast: " + responseLogin.FBID);
			// sync the local IDs
			user.ID = responseLogin.UserID;
			user.facebookID = responseLogin.FBID;
			user.Token = responseLogin.Token;
			
			Debug.Log ("Userid being set to: " + user.ID);
			Debug.Log ("Token being set.");
			
			db.StoreObject(user);

			try{

				if(responseLogin.Data == null)
				{
					if(playerData != null)
					{
						Debug.Log ("Sync: local only");
						
						Debug.Log ("responseLogin.UserID: " + responseLogin.UserID);
						Debug.Log ("playerData.ID: " + playerData.ID);
						
						// creation of local character failed, or we never received a response. let's try again...
						if(playerData.ID == 0 || playerData.ID == responseLogin.UserID)
						{
							playerData.ID = user.ID;
							db.StoreObject(playerData);
				
							base.CreatePlayer(playerData, OnDataSynced);
						}
					}
				}
				else
				{
					// local character owned by this user: sync. otherwise take the remote data
					
					// need to make sure to hold onto our data if the create failed or didn't confirm...  otherwise, sync to the new data
					if(playerData != null && (playerData.ID == 0 || playerData.ID == responseLogin.Data.ID))
					{
						SyncPlayer(responseLogin.Data, OnDataSynced);
					}
					else
					{
						playerData = responseLogin.Data;
						// The adopted remote record starts with an empty friend list, so
						// ClearFBFriends and Find never meet null.
						playerData.FBFriends = new List<FBUser>();
						
						if(!db.UpdateObjectBy("ID", playerData))
							db.StoreObject(playerData);
				
						OnDataSynced(new DBResponse(true, string.Empty));
					}
				}

			}catch(Exception e){
				Debug.Log (e);
			}
			// Flushes the user, ID and player changes together once the success branch has run.
			db.Flush();
		}


		Debug.Log ("Sync Ended... Calling EndSync()");
		
		OnSyncEnd();	

		OnAppUsersLoaded();
	}
	
	/// <summary>
	/// Takes the larger of each numeric value on both sides and sends it. For example, local gold
	/// 120 and remote 90 both become 120. Cosmetic fields are sent from local data. Name, PvP and
	/// trophy fields are copied from remote but not sent. If the records already match, the
	/// callback runs with no request.
	/// </summary>
	private void SyncPlayer(PlayerData pData, DBRequestCallback callback)
	{
		if(playerData.ID == 0) 
		{
			playerData.ID = user.ID;
			db.StoreObject(playerData);
		}
		
		// Returns early so that no request is queued when nothing differs.
		if(playerData.IsPlayerRecordSync(pData))
		{
			callback(new DBResponse(true, string.Empty));
			return;
		}
		
		DBRequestSyncPlayer request = new DBRequestSyncPlayer();
		request.UserID = user.ID;
		request.Token = user.Token;
		request.callback = callback;
		
		request.Data = new DBPlayerRecord();
		request.Data.SkinColor = playerData.SkinColor;
		request.Data.EyeColor = playerData.EyeColor;
		request.Data.HairColor = playerData.HairColor;
		request.Data.Eyes = playerData.Eyes;
		request.Data.Hair = playerData.Hair;
		request.Data.Gender = playerData.Gender;
		request.Data.Helm = playerData.Helm;
		request.Data.Weapon = playerData.Weapon;
		request.Data.Back = playerData.Back;
		request.Data.Armor = playerData.Armor;
		request.Data.Pet = playerData.Pet;
		request.Data.Gold = playerData.Gold = Mathf.Max (playerData.Gold, pData.Gold);
		request.Data.XP = playerData.XP = Mathf.Max (playerData.XP, pData.XP);
		request.Data.NodeID = playerData.NodeID = Mathf.Max (playerData.NodeID, pData.NodeID);
		request.Data.Level = playerData.Level = Mathf.Max (playerData.Level, pData.Level);
		request.Data.StatWeapon = playerData.StatWeapon = Mathf.Max (playerData.StatWeapon, pData.StatWeapon);
		request.Data.StatMagic = playerData.StatMagic = Mathf.Max (playerData.StatMagic, pData.StatMagic);
		request.Data.StatPet = playerData.StatPet = Mathf.Max (playerData.StatPet, pData.StatPet);
		request.Data.StatPotion = playerData.StatPotion = Mathf.Max (playerData.StatPotion, pData.StatPotion);
		request.Data.StatHP = playerData.StatHP = Mathf.Max (playerData.StatHP, pData.StatHP);
		
		// Lives are reset to the maximum on every sync that reaches this point, whatever either side held.
		playerData.Lives = DataManager.MAX_LIVES;

		playerData.PVPEnabled = pData.PVPEnabled;
		playerData.Name1 = pData.Name1;
		playerData.Name2 = pData.Name2;
		playerData.Name3 = pData.Name3;
		playerData.Trophies = pData.Trophies;

		// add unique booleans
		for(int i = 0; i < playerData.Upgrades.Count(); i++)
		{
			playerData.Upgrades[i] |= pData.Upgrades[i];
		}
		
		for(int i = 0; i < playerData.Items.Count(); i++)
		{
			playerData.Items[i] |= pData.Items[i];
		}
		
		request.Data.Items = playerData.Items;
		
		for(int i = 0; i < playerData.Spells.Count(); i++)
		{
			playerData.Spells[i] |= pData.Spells[i];
		}
		
		request.Data.Spells = playerData.Spells;
		
		for(int i = 0; i < playerData.Talents.Count(); i++)
		{
			playerData.Talents[i] |= pData.Talents[i];
		}
		
		request.Data.Talents = playerData.Talents;
		request.Data.TalentsActive = playerData.TalentsActive;

		// Quest progress keeps the larger value at each index.
		for(int i = 0; i < playerData.Quests.Length; i++)
		{
			if(playerData.Quests[i] < pData.Quests[i])
				playerData.Quests[i] = pData.Quests[i];
		}
		
		request.Data.Quests = playerData.Quests;
		
		// NodeTickets
		if(!playerData.IsTicketsSync(pData))
		{
			foreach(NodeTicket remoteNodeTicket in pData.NodeTickets)
			{
				NodeTicket localNodeTicket = playerData.NodeTickets.SingleOrDefault(p => p.NodeID == remoteNodeTicket.NodeID);
				if (localNodeTicket == null)
				{
					playerData.NodeTickets.Add(remoteNodeTicket);
					localNodeTicket = remoteNodeTicket;
				}
				else if (localNodeTicket.Tickets.Count < 3)
				{
					// add any missing tickets
					List<long> missingTickets = remoteNodeTicket.Tickets.Except(localNodeTicket.Tickets).ToList();
					for(int i = 0; i < missingTickets.Count; i++)
					{
						if(missingTickets[i] > 0)
							localNodeTicket.Tickets.Add(missingTickets[i]);
						if(localNodeTicket.Tickets.Count >= 3)
							break;
					}
				}
				
				if(localNodeTicket.strTickets == null)
					localNodeTicket.strTickets = new List<string>();
				
				// strTickets mirrors Tickets as strings and only gains entries that are missing,
				// so repeated syncs add no duplicates.
				foreach(long l in localNodeTicket.Tickets)
				{
					string stre = l.ToString();
					if(localNodeTicket.strTickets.IndexOf(stre) < 0)
						localNodeTicket.strTickets.Add(stre);
				}
			}
			
			request.Data.NodeTickets = playerData.NodeTickets;
		}
		
		// Saved locally and announced before the request is queued, so listeners see the merged
		// data even while the server call is pending; the request carries the callback.
		db.StoreObject(playerData);
		
		DeliverOnPlayerDataUpdated();
		
		AddRequest(request);
	}
	
	/// <summary>
	/// Tries six transaction types in a fixed order and links using the receipt of the first one
	/// found. If none is found, AQWLinkFailed is raised and no request is sent.
	/// </summary>
	public override void LinkAQWAccountToFounder(string username, string password)
	{
		IOSTransaction founderTransaction = GetTransactionByType ("FOUNDER");
		if(founderTransaction == null)
		{
			founderTransaction = GetTransactionByType ("DRAGONSLAYERPACKAGE");
		}
		if(founderTransaction == null)
		{
			founderTransaction = GetTransactionByType ("INTRODRAGONSLAYERPACKAGE");
		}
		if(founderTransaction == null)
		{
			founderTransaction = GetTransactionByType ("com.brabedor.aqbattlegems.founder");
		}
		if(founderTransaction == null)
		{
			founderTransaction = GetTransactionByType ("com.brabedor.aqbattlegems.dragonslayer");
		}
		if(founderTransaction == null)
		{
			founderTransaction = GetTransactionByType ("com.brabedor.aqbattlegems.introdragonslayer");
		}
		if(founderTransaction == null)
		{
			if(AQWLinkFailed != null)
				AQWLinkFailed();
			return;
		}
		Debug.Log (JsonConvert.SerializeObject(founderTransaction));

		DBRequestLinkAQWFounders request = new DBRequestLinkAQWFounders();
		request.username = username;
		request.password = password;
		request.platform = "google";
		request.receipt = founderTransaction.Receipt;
		AddRequest(request);
	}
	
	/// <summary>
	/// Checks only the first type and adds a sandbox flag in debug mode.
	/// </summary>
	public void oldLinkAQWAccountToFounder(string username, string password)
	{
		IOSTransaction founderTransaction = GetTransactionByType ("FOUNDER");
		if(founderTransaction == null)
			return;
		
		DBRequestLinkAQWFounders request = new DBRequestLinkAQWFounders();
		request.username = username;
		request.password = password;
		request.receipt = founderTransaction.Receipt;
		request.platform = "google";
		if(Main.DEBUG_MODE)
			request.sandbox = 1;
		AddRequest(request);
	}

	
	private void OnDataSynced(DBResponse response)
	{
	}
	
	/// <summary>
	/// This overload only raises the network-activity-start event.
	/// </summary>
	private void OnGameDataLoaded(DBResponse response)
	{
		this.OnNetworkActivityStart(EventArgs.Empty);
	}
	
	public void ClearSavedTransactions()
	{
		// Removes every stored transaction of this type.
		db.DropType<IOSTransaction>();
	}
	
	/// <summary>
	/// A transaction whose type and TransactionID both match a stored one is skipped. With no store
	/// open, nothing is saved.
	/// </summary>
	public void AddTransaction(IOSTransaction transaction)
	{
		Debug.Log ("AddTransaction");
		List<IOSTransaction> list = this.getTransactions ();
		if(db != null && list.Count > 0)
		{
			IOSTransaction existingTransaction = list.Where(x => x.type == transaction.type && x.TransactionID == transaction.TransactionID).FirstOrDefault();
			if(existingTransaction != null)
			{
				Debug.Log ("Found existing entry, ignoring.");
			  	return;  								
			}
				 
		}
		if(db != null)
		{
			Debug.Log ("Saving DB Transaction..." + JsonConvert.SerializeObject(transaction));
			db.StoreObject(transaction);
		}
	}
	
	public void UpdateTransaction(IOSTransaction transaction)
	{
		Debug.Log ("update Transaction");
		// Update and delete both locate the stored row by TransactionID.
		db.UpdateObjectBy("TransactionID", transaction);
	}
	
	public void DeleteTransaction(IOSTransaction transaction)
	{
		db.DeleteObjectBy("TransactionID", transaction);
	}
	
	public override IOSTransaction GetTransactionByType(string type)
	{
		// Returns the first stored transaction of that type, or null.
		return db.Cast<IOSTransaction>().Where(nData => nData.type == type).FirstOrDefault();
	}
	
	/// <summary>
	/// Setters write straight through to the stored game state; there is no getter override here.
	/// </summary>
	public override bool Sound
	{
		set
		{
			gameState.Sound = value;
			db.StoreObject( gameState);
		}
	}
	
	public override bool Music
	{
		set
		{
			gameState.Music = value;
			db.StoreObject( gameState);
		}
	}


	/// <summary>
	/// Flushes pending writes when the app goes to the background; resuming while logged in calls
	/// Sync.
	/// </summary>
	public void OnApplicationPause(bool pause)
	{
		if(pause)
		{
			db.Flush();
		}else if(isLoggedIn){

			Sync();
		}
	}


	public override void Close()
	{
		// Flushing before closing writes out pending changes first.
		db.Flush();
		db.Close();
	}

	/// <summary>
	/// lastFBIDs is reset even when no player record is loaded.
	/// </summary>
	private void ClearFBFriends()
	{
		lastFBIDs = string.Empty;
		if(playerData == null)
			return;
		
		if(playerData.FBFriends.Count > 0)
		{
			playerData.FBFriends.Clear();
		}
		
		if(playerData.FBData != null)
		{
			playerData.FBData = null;				
		}
		
		db.StoreObject(playerData);
	}
	
	/// <summary>
	/// Merges oldData into newData: the larger of each number, OR'd flags and the larger quest
	/// progress. Loop bounds come from the playerData field, and the constructor passes that same
	/// record as newData.
	/// </summary>
	private void MergePlayerDatas(PlayerData newData, PlayerData oldData)
	{
		newData.Gold = Mathf.Max(newData.Gold, oldData.Gold);
		newData.XP = Mathf.Max(newData.XP, oldData.XP);
		newData.NodeID = Mathf.Max(newData.NodeID, oldData.NodeID);
		newData.Level = Mathf.Max(newData.Level, oldData.Level);
		newData.StatWeapon = Mathf.Max(newData.StatWeapon, oldData.StatWeapon);
		newData.StatMagic = Mathf.Max(newData.StatMagic, oldData.StatMagic);
		newData.StatPet = Mathf.Max(newData.StatPet, oldData.StatPet);
		newData.StatPotion = Mathf.Max(newData.StatPotion, oldData.StatPotion);
		newData.StatHP = Mathf.Max(newData.StatHP, oldData.StatHP);

		for(int i = 0; i < playerData.Upgrades.Count(); i++)
		{
			newData.Upgrades[i] |= oldData.Upgrades[i];
		}
			
		for(int i = 0; i < playerData.Items.Count(); i++)
		{
			newData.Items[i] |= oldData.Items[i];
		}
		
		for(int i = 0; i < playerData.Spells.Count(); i++)
		{
			newData.Spells[i] |= oldData.Spells[i];
		}
		
		for(int i = 0; i < playerData.Talents.Count(); i++)
		{
			newData.Talents[i] |= oldData.Talents[i];
		}
		
		for(int i = 0; i < newData.Quests.Length; i++)
		{
			if(newData.Quests[i] < oldData.Quests[i])
				newData.Quests[i] = oldData.Quests[i];
		}

	}

	/// <summary>
	/// The base class is told only about a successful save; a disk exception turns that into a
	/// failed response carrying an error message.
	/// </summary>
	protected override void OnPVPNameSaved(DBResponsePVPSaveName response)
	{
		if(response.Status)
		{
			try
			{
				db.StoreObject( playerData);
				 base.OnPVPNameSaved(response);
			}
			catch(Exception ex)
			{
				base.OnPVPNameSaved(new DBResponsePVPSaveName(false, "Data could not be saved to disk."));
			}
		}
	}

	/// <summary>
	/// The base method is always notified, but a local store only happens on success.
	/// </summary>
	protected override void OnPVPFightSaved(DBResponsePVPSaveFight response)
	{
		if(response.Status)
		{
			db.StoreObject( playerData);
		}
		base.OnPVPFightSaved(response);
	    
	}
		
	public void CompleteAllQuests()
	{
		List<Quest> quests = GameData.GetAllQuests ();
		foreach (Quest q in quests) {
			// Example: a quest with DropCount 3 gets progress 4.
			playerData.setQuestProgress(q.ProgressIndex, (byte)(q.DropCount+1));
		}
		db.StoreObject( playerData);
	}


	/// <summary>
	/// Always returns a list: an empty one when db is null, the query is null or any exception is
	/// thrown.
	/// </summary>
	public List<IOSTransaction> getTransactions()
	{
		if (db != null)
		{
			try
			{
				var test = db.Query<IOSTransaction>();
				
				if(test != null)
				{
					var list = test.Select(( c ) => c);
					
					if(list != null)
					{
						return list.ToList ();
					}
				}
			}
			catch(Exception ex)
			{
				return new List<IOSTransaction>();
			}
		}
		return new List<IOSTransaction> ();
	}
	
}
