/*
 * Keeps the signed-in player's data in memory and syncs it with a remote server through a queue of
 * DBRequest objects that Update sends one at a time. Most save methods first change playerData
 * locally, then check the connection and login state, build a typed request and enqueue it with
 * AddRequest. When a request finishes, Update passes it to a handler chosen by its Type, which may
 * update state, call the request's callback or raise one of the events. Store product identifiers
 * map to numeric upgrade IDs, and lives regenerate over time from LifeRegenTS. GetInstance lazily
 * creates a DataManagerMobile, and subclasses supply the item, shop and NPC lookups and the
 * abstract load hooks.
 */
using DBEntities;
using Facebook.Unity;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Most methods here dereference playerData, user and gameState without null checks, so these must
/// be assigned before such calls are made.
/// </summary>
public abstract class DataManager
{
    #region Error Messages
    /// <summary>
    /// Error text put into a DBResponse or event response when a request is refused before it is
    /// queued. LoadGameData uses ERROR_REQUESTINPROGRESS when a game data request is already
    /// waiting.
    /// </summary>
    public const string ERROR_NETWORKUNREACHABLE = "Network Unreachable!";
    public const string ERROR_REQUESTINPROGRESS = "Request is already in Progress.";
    public const string ERROR_NOTLOGGEDIN = "Request not authorized without login.";
    public const string ERROR_INVALIDREQUEST = "Request not valid.";
    #endregion

    #region Game Data Objects
    /// <summary>
    /// Supplies the ID and Token that Update passes to DBRequest.Load for each request as it leaves
    /// the queue, so it must be set before the first request is sent.
    /// </summary>
    public DBEntities.User user;
    /// <summary>
    /// Null until a subclass assigns it. PlayerData exposes it read-only, and DeliverUpgrade and
    /// OnAppUsersLoaded do nothing while it is null.
    /// </summary>
    protected DBEntities.PlayerData playerData;
    protected DBEntities.GameState gameState;
    /// <summary>
    /// Set to true only by a successful response in OnDBRequestAuthFBComplete. IsLoggedIn(callback)
    /// gates the save requests on this flag.
    /// </summary>
    protected bool isLoggedIn = false;
    #endregion

    #region String Temp Keys for local data
    /// <summary>
    /// Free-form string store reached through getTempData and setTempData. OnAQWLink writes the
    /// AQWID and AQWUsername keys here.
    /// </summary>
    private Dictionary<string, string> tempData = new Dictionary<string, string>();
    #endregion

    #region Facebook Objects
    public FBManager fbmanager;
    /// <summary>
    /// Together with lastFriendRequest, this throttles LoadFriendsCharacters. It holds the friend
    /// ID string sent with the last friends request.
    /// </summary>
    protected string lastFBIDs = String.Empty;
    /// <summary>
    /// Holds realtimeSinceStartup at the last friends request. Zero means none has been sent in
    /// this run, which forces the next call to send.
    /// </summary>
    private float lastFriendRequest;
    #endregion

    #region Database Transaction 
    /// <summary>
    /// The single request whose www transfer is in flight, or null while idle. Update dequeues the
    /// next request only after clearing this, so requests finish strictly in queue order.
    /// </summary>
    private DBRequest curRequest = null;
    /// <summary>
    /// Requests waiting to be sent. GetRequestByType and GetRequest search only this queue and
    /// never curRequest.
    /// </summary>
    private Queue<DBRequest> requests = new Queue<DBRequest>();
    #endregion

    #region DataManager Statics (Shhhh stay Shtum!)
    private static DataManager instance = null;

    /// <summary>
    /// Seconds per regenerated life. The same window is reused as the cache lifetime for the
    /// friends and leaderboard requests.
    /// </summary>
    public const int TOTAL_REGEN_TIME = 600;  //10 minutes
    /// <summary>
    /// Cap for natural regeneration. RefillLives and most upgrades set Lives to 40, above this cap,
    /// and GetLives then returns that stored value unchanged.
    /// </summary>
    public const int MAX_LIVES = 15;
    /// <summary>
    /// Length in seconds (48 hours) of the repeating window that GetIntroPackageInSeconds counts
    /// down.
    /// </summary>
    public const int TOTAL_INTROPACKAGE_TIME = 172800;
    #endregion

    public Action AQWLinkFailed;

    #region Events
    /// <summary>
    /// NetworkActivityStart is raised by AddRequest for every enqueued request. NetworkActivityEnd
    /// is raised only when Update finishes a request and finds the queue empty, so the two are not
    /// paired one to one.
    /// </summary>
    public event EventHandler NetworkActivityStart;
    public event EventHandler NetworkActivityEnd;
    /// <summary>
    /// PlayerDataUpdated is raised through DeliverOnPlayerDataUpdated after quest and node-ticket
    /// changes, and directly by DeliverUpgrade after gold is granted.
    /// </summary>
    public event Action PlayerDataUpdated;
    public event Action PlayerGoldUpdated;
    /// <summary>
    /// Raised by EquipItem after the customization save has been queued or refused.
    /// </summary>
    public event Action<Item> ItemEquip;
    /// <summary>
    /// Raised by OnAQWLink with the pair (newUpgrade, isVerify).
    /// </summary>
    public event Action<bool, bool> AQWLinked;
    /// <summary>
    /// Raised with false when a friends request is already queued, when the response text is empty
    /// or when its Status is false. Raised with true on success or when a throttled call reuses
    /// existing data.
    /// </summary>
    public event Action<bool> FriendsDataLoaded;
    /// <summary>
    /// Raised with the response Status after every auth response, after the request callback has
    /// run.
    /// </summary>
    public event Action<bool> FBAuthComplete;
    #endregion

    #region Public Methods
    /// <summary>
    /// Hooks OnAppUsersLoaded to the static FBManager.FBLoginCompleted event, but only when
    /// FBManager.GetInstance returned an instance.
    /// </summary>
    public DataManager()
    {
        fbmanager = FBManager.GetInstance();
        if (fbmanager != null)
        {
            FBManager.FBLoginCompleted += OnAppUsersLoaded;
        }
    }

    /// <summary>
    /// Called by OnFriendsCharactersComplete with the returned friends' PlayerData, after their
    /// FBFriends entries have been updated.
    /// </summary>
    protected abstract void OnPlayerDataLoaded(List<PlayerData> playerDatas);

    /// <summary>
    /// Called at the end of ParseInitGameData. It receives the file's first line as build and the
    /// three parsed lists.
    /// </summary>
    protected abstract void OnGameDataLoaded(string build, List<Item> items, List<NPCData> npcs, List<Shop> shops);

    /// <summary>
    /// GetEquippedItems, SellItem, AddItem and RemoveItem treat a null result from this lookup as
    /// an unknown ID.
    /// </summary>
    public abstract DBEntities.Item GetItem(int ID);

    public abstract DBEntities.NPCData GetNPCData(int ID);

    /// <summary>
    /// GetInvItems filters this list by playerData.HasItem.
    /// </summary>
    public abstract List<Item> GetAllItems();

    public abstract List<Item> GetStoryItems(int ID);

    public abstract Shop GetShop(int shopID);

    public abstract List<Shop> GetAllShops();

    public abstract DBEntities.PlayerData GetPlayerData(int playerID);

    public abstract NodeScores GetNodeScores(int nodeID);

    /// <summary>
    /// Forwards to FriendsDataLoaded only when there is a subscriber. OnFBAuthComplete below
    /// follows the same pattern.
    /// </summary>
    protected void OnFriendsDataLoaded(bool status)
    {
        if (FriendsDataLoaded != null)
        {
            FriendsDataLoaded(status);
        }
    }

    protected void OnFBAuthComplete(bool status)
    {
        if (FBAuthComplete != null)
        {
            FBAuthComplete(status);
        }
    }

    /// <summary>
    /// Hook called for each FBFriends entry that OnFriendsCharactersComplete updates. The base
    /// version does nothing.
    /// </summary>
    protected virtual void OnFBUserUpdated(DBEntities.FBUser fbUser)
    {

    }

    #endregion

    /// <summary>
    /// Maps a product identifier, given either as its short code or its full store form, to an
    /// upgrade ID and grants it through AddUpgrade(int), which also resets Lives. ENERGYREFILL and
    /// unknown identifiers grant nothing. The intro and full slayer packages share upgrade 21.
    /// </summary>
    public void AddUpgrade(string productIdentifier)
    {
        switch (productIdentifier)
        {
            case "ENERGYREFILL":
            case "com.brabedor.aqbattlegems.energyrefill":
                break;
            case "DRAGONSHORDE":
            case "com.brabedor.aqbattlegems.dragonshorde":
                AddUpgrade(16);
                break;
            case "FOUNDER":
            case "com.brabedor.aqbattlegems.founder":
                AddUpgrade(1);
                break;
            case "GOLDBOOSTSKELETONKEY":
            case "com.brabedor.aqbattlegems.goldboostskeletonkey":
                AddUpgrade(17);
                break;
            case "GOLDBOOST":
            case "com.brabedor.aqbattlegems.goldboost":
                AddUpgrade(18);
                break;
            case "SKELETONKEY":
            case "com.brabedor.aqbattlegems.skeletonkey":
                AddUpgrade(19);
                break;
            case "UNLIMITEDENERGY":
            case "com.brabedor.aqbattlegems.unlimitedenergy":
                AddUpgrade(20);
                break;
            case "STORY03":
            case "com.brabedor.aqbattlegems.story03":
                AddUpgrade(3);
                break;
            case "STORY04":
            case "com.brabedor.aqbattlegems.story04":
                AddUpgrade(4);
                break;
            case "STORY05":
            case "com.brabedor.aqbattlegems.story05":
                AddUpgrade(5);
                break;
            case "STORY06":
            case "com.brabedor.aqbattlegems.story06":
                AddUpgrade(6);
                break;
            case "STORY07":
            case "com.brabedor.aqbattlegems.story07":
                AddUpgrade(7);
                break;
            case "STORY08":
            case "com.brabedor.aqbattlegems.story08":
                AddUpgrade(8);
                break;
            case "STORY09":
            case "com.brabedor.aqbattlegems.story09":
                AddUpgrade(9);
                break;
            case "STORY10":
            case "com.brabedor.aqbattlegems.story10":
                AddUpgrade(10);
                break;
            case "STORY11":
            case "com.brabedor.aqbattlegems.story11":
                AddUpgrade(11);
                break;
            case "STORY12":
            case "com.brabedor.aqbattlegems.story12":
                AddUpgrade(12);
                break;
            case "STORY13":
            case "com.brabedor.aqbattlegems.story13":
                AddUpgrade(13);
                break;
            case "STORY14":
            case "com.brabedor.aqbattlegems.story14":
                AddUpgrade(14);
                break;
            case "STORY15":
            case "com.brabedor.aqbattlegems.story15":
                AddUpgrade(15);
                break;
            case "INTRODRAGONSLAYERPACKAGE":
            case "DRAGONSLAYERPACKAGE":
            case "com.brabedor.aqbattlegems.introdragonslayer":
            case "com.brabedor.aqbattlegems.dragonslayer":
                AddUpgrade(21);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Answers from the upgrades already on PlayerData, using the same identifier-to-ID table as
    /// AddUpgrade(string). Story products and both slayer packages also count as purchased when
    /// upgrade 1 (granted by FOUNDER) is present. ENERGYREFILL and unknown identifiers always give
    /// false, and every other case needs PlayerData to be loaded.
    /// </summary>
    public bool IsProductPurchased(string productItentifier)
    {
        bool purchased = false;
        switch (productItentifier)
        {
            case "ENERGYREFILL":
            case "com.brabedor.aqbattlegems.energyrefill":
                break;
            case "DRAGONSHORDE":
            case "com.brabedor.aqbattlegems.dragonshorde":
                purchased = PlayerData.HasUpgrade(16);
                break;
            case "FOUNDER":
            case "com.brabedor.aqbattlegems.founder":
                purchased = PlayerData.HasUpgrade(1);
                break;
            case "GOLDBOOSTSKELETONKEY":
            case "com.brabedor.aqbattlegems.goldboostskeletonkey":
                purchased = PlayerData.HasUpgrade(17);
                break;
            case "GOLDBOOST":
            case "com.brabedor.aqbattlegems.goldboost":
                purchased = PlayerData.HasUpgrade(18);
                break;
            case "SKELETONKEY":
            case "com.brabedor.aqbattlegems.skeletonkey":
                purchased = PlayerData.HasUpgrade(19);
                break;
            case "UNLIMITEDENERGY":
            case "com.brabedor.aqbattlegems.unlimitedenergy":
                purchased = PlayerData.HasUpgrade(20);
                break;
            case "STORY03":
            case "com.brabedor.aqbattlegems.story03":
                purchased = PlayerData.HasUpgrade(3) || PlayerData.HasUpgrade(1);
                break;
            case "STORY04":
            case "com.brabedor.aqbattlegems.story04":
                purchased = PlayerData.HasUpgrade(4) || PlayerData.HasUpgrade(1);
                break;
            case "STORY05":
            case "com.brabedor.aqbattlegems.story05":
                purchased = PlayerData.HasUpgrade(5) || PlayerData.HasUpgrade(1);
                break;
            case "STORY06":
            case "com.brabedor.aqbattlegems.story06":
                purchased = PlayerData.HasUpgrade(6) || PlayerData.HasUpgrade(1);
                break;
            case "STORY07":
            case "com.brabedor.aqbattlegems.story07":
                purchased = PlayerData.HasUpgrade(7) || PlayerData.HasUpgrade(1);
                break;
            case "STORY08":
            case "com.brabedor.aqbattlegems.story08":
                purchased = PlayerData.HasUpgrade(8) || PlayerData.HasUpgrade(1);
                break;
            case "STORY09":
            case "com.brabedor.aqbattlegems.story09":
                purchased = PlayerData.HasUpgrade(9) || PlayerData.HasUpgrade(1);
                break;
            case "STORY10":
            case "com.brabedor.aqbattlegems.story10":
                purchased = PlayerData.HasUpgrade(10) || PlayerData.HasUpgrade(1);
                break;
            case "STORY11":
            case "com.brabedor.aqbattlegems.story11":
                purchased = PlayerData.HasUpgrade(11) || PlayerData.HasUpgrade(1);
                break;
            case "STORY12":
            case "com.brabedor.aqbattlegems.story12":
                purchased = PlayerData.HasUpgrade(12) || PlayerData.HasUpgrade(1);
                break;
            case "STORY13":
            case "com.brabedor.aqbattlegems.story13":
                purchased = PlayerData.HasUpgrade(13) || PlayerData.HasUpgrade(1);
                break;
            case "STORY14":
            case "com.brabedor.aqbattlegems.story14":
                purchased = PlayerData.HasUpgrade(14) || PlayerData.HasUpgrade(1);
                break;
            case "STORY15":
            case "com.brabedor.aqbattlegems.story15":
                purchased = PlayerData.HasUpgrade(15) || PlayerData.HasUpgrade(1);
                break;
            case "INTRODRAGONSLAYERPACKAGE":
            case "DRAGONSLAYERPACKAGE":
            case "com.brabedor.aqbattlegems.introdragonslayer":
            case "com.brabedor.aqbattlegems.dragonslayer":
                purchased = PlayerData.HasUpgrade(21) || PlayerData.HasUpgrade(1);
                break;
            default:
                break;
        }
        return purchased;
    }

    /// <summary>
    /// Applies a completed purchase to the current player. Unlike AddUpgrade(string), it also
    /// handles consumables: ENERGYREFILL refills lives, and GOLDBAG and GOLDCHEST grant gold. Some
    /// products go through dedicated grant methods instead of AddUpgrade(int). While no PlayerData
    /// is loaded it only logs and returns.
    /// </summary>
    internal void DeliverUpgrade(string productID)
    {
        int goldAmount = 0;
        int totalGold = 0;

        if (PlayerData == null)
        {
            Debug.Log("Character doesnt exist yet.. Product will be applied post Character Creation!");
            return;
        }

        switch (productID)
        {
            case "ENERGYREFILL":
            case "com.brabedor.aqbattlegems.energyrefill":
                RefillLives();
                break;
            case "DRAGONSHORDE":
            case "com.brabedor.aqbattlegems.dragonshorde":
                // DRAGONSHORDE is granted only once. If spell 97 is already owned, no gold, spell
                // or upgrade is given again. AddSpell also queues a spells save, and
                // AddUpgrade(16) sets Lives to 40.
                if (!PlayerData.HasSpell(97))
                {
                    totalGold = 50000000;
                    AddSpell(97, null);
                    AddUpgrade(16);
                }
                break;
            case "FOUNDER":
            case "com.brabedor.aqbattlegems.founder":
                AddUpgrade(1);
                break;
            case "GOLDBOOSTSKELETONKEY":
            case "com.brabedor.aqbattlegems.goldboostskeletonkey":
                // The combined product goes through AddIntroUpgrade, which grants 17 together with
                // 18 and 19 and leaves Lives unchanged.
                AddIntroUpgrade(17);
                break;
            case "GOLDBOOST":
            case "com.brabedor.aqbattlegems.goldboost":
                // These virtual grant methods only add the upgrade in this base class. Unlike
                // AddUpgrade(int), they leave Lives unchanged unless a subclass overrides them.
                AddTwoXGoldUpgrade(18);
                break;
            case "SKELETONKEY":
            case "com.brabedor.aqbattlegems.skeletonkey":
                AddSkeletonKeyUpgrade(19);
                break;
            case "UNLIMITEDENERGY":
            case "com.brabedor.aqbattlegems.unlimitedenergy":
                AddUlimitedEnergyUpgrade(20);
                break;
            case "STORY03":
            case "com.brabedor.aqbattlegems.story03":
                AddUpgrade(3);
                break;
            case "STORY04":
            case "com.brabedor.aqbattlegems.story04":
                AddUpgrade(4);
                break;
            case "STORY05":
            case "com.brabedor.aqbattlegems.story05":
                AddUpgrade(5);
                break;
            case "STORY06":
            case "com.brabedor.aqbattlegems.story06":
                AddUpgrade(6);
                break;
            case "STORY07":
            case "com.brabedor.aqbattlegems.story07":
                AddUpgrade(7);
                break;
            case "STORY08":
            case "com.brabedor.aqbattlegems.story08":
                AddUpgrade(8);
                break;
            case "STORY09":
            case "com.brabedor.aqbattlegems.story09":
                AddUpgrade(9);
                break;
            case "STORY10":
            case "com.brabedor.aqbattlegems.story10":
                AddUpgrade(10);
                break;
            case "STORY11":
            case "com.brabedor.aqbattlegems.story11":
                AddUpgrade(11);
                break;
            case "STORY12":
            case "com.brabedor.aqbattlegems.story12":
                AddUpgrade(12);
                break;
            case "STORY13":
            case "com.brabedor.aqbattlegems.story13":
                AddUpgrade(13);
                break;
            case "STORY14":
            case "com.brabedor.aqbattlegems.story14":
                AddUpgrade(14);
                break;
            case "STORY15":
            case "com.brabedor.aqbattlegems.story15":
                AddUpgrade(15);
                break;
            case "INTRODRAGONSLAYERPACKAGE":
            case "DRAGONSLAYERPACKAGE":
            case "com.brabedor.aqbattlegems.introdragonslayer":
            case "com.brabedor.aqbattlegems.dragonslayer":
                AddUpgrade(21);
                break;
            case "GOLDBAG":
            case "com.brabedor.aqbattlegems.goldbag":
                // Twice the level-scaled amount, with a floor of 10000. If GetScaledGoldAmount
                // returns 3000, the doubled 6000 is below the floor and 10000 is granted. A result
                // of 8000 gives 16000.
                goldAmount = (int)GameData.GetScaledGoldAmount(PlayerData.Level, 1000) * 2;
                totalGold = goldAmount > 10000 ? goldAmount : 10000;
                break;
            case "GOLDCHEST":
            case "com.brabedor.aqbattlegems.goldchest":
                // Fifteen times the scaled amount, with a floor of 75000. A scaled result of 4000
                // gives 60000, so 75000 is granted. A result of 6000 gives 90000.
                goldAmount = (int)GameData.GetScaledGoldAmount(PlayerData.Level, 1000) * 15;
                totalGold = goldAmount > 75000 ? goldAmount : 75000;
                break;
            default:
                break;
        }

        // Only the gold branches set totalGold, apart from a first DRAGONSHORDE delivery. AddGold
        // changes the local total only, with no save queued in this base class.
        if (totalGold > 0)
        {
            AddGold(totalGold);
            PlayerDataUpdated();
        }

    }

    /// <summary>
    /// Creates a DataManagerMobile on the first call and returns that same object afterwards. Its
    /// construction runs the base constructor, which hooks the Facebook login event.
    /// </summary>
    public static DataManager GetInstance()
    {
        if (instance == null)
        {
            instance = new DataManagerMobile();
        }
        return instance;
    }

    public DBEntities.PlayerData PlayerData
    {
        get
        {
            return playerData;
        }
    }

    /// <summary>
    /// LoadGameDataFile, LoadNodeDesigns and LoadLevelDesigns only enqueue a request with no
    /// callback. The response is handled by whichever branch of OnDBRequestComplete matches the
    /// request's Type.
    /// </summary>
    public void LoadGameDataFile()
    {
        DBRequestLoadGameDataFile request = new DBRequestLoadGameDataFile();
        AddRequest(request);
    }

    public void LoadNodeDesigns()
    {
        DBRequestLoadNodeDesigns request = new DBRequestLoadNodeDesigns();
        AddRequest(request);
    }

    public void LoadLevelDesigns()
    {
        DBRequestLoadLevelDesigns request = new DBRequestLoadLevelDesigns();
        AddRequest(request);
    }

    /// <summary>
    /// Responses of Type_Support are passed as raw text to SupportSend.SupportCallback instead of
    /// going to a request callback.
    /// </summary>
    public void sendSupport(string data)
    {
        DBRequestSupport request = new DBRequestSupport();
        request.data = data;
        AddRequest(request);
    }

    /// <summary>
    /// Queues an error report only when Main.DEBUG_MODE is set. The player ID and node ID are
    /// filled in only when a player is loaded and a node template is current; otherwise those
    /// request fields keep their defaults.
    /// </summary>
    public void saveError(String log, String stack, String scene, String type)
    {
        if (Main.DEBUG_MODE)
        {
            DBRequestErrorSave request = new DBRequestErrorSave();
            if (playerData != null)
            {
                request.playerID = playerData.ID;
            }
            if (Session.GetInstance().currentNodeTemplate != null)
            {
                request.nodeID = Session.GetInstance().currentNodeTemplate.ID;
            }
            request.stack = stack;
            request.log = log;
            request.gamestate = scene;
            request.type = type;
            request.buildid = Main.BUILD_ID;
            AddRequest(request);
        }
    }

    protected void OnNetworkActivityStart(EventArgs e)
    {
        if (NetworkActivityStart != null)
        {
            NetworkActivityStart(this, e);
        }
    }

    protected void OnNetworkActivityEnd(EventArgs e)
    {
        if (NetworkActivityEnd != null)
        {
            NetworkActivityEnd(this, e);
        }
    }

    protected void OnItemEquip(Item item)
    {
        if (ItemEquip != null)
        {
            ItemEquip(item);
        }
    }

    protected void DeliverOnPlayerDataUpdated()
    {
        if (PlayerDataUpdated != null)
        {
            PlayerDataUpdated();
        }
    }

    protected void OnPlayerGoldUpdated()
    {
        if (PlayerGoldUpdated != null)
        {
            PlayerGoldUpdated();
        }
    }

    /// <summary>
    /// Drives the queue one step per call. While a request is in flight, it waits for the www
    /// transfer to finish, routes the request to the error or completion handler, clears it, and
    /// raises NetworkActivityEnd if nothing else is queued. When idle, it dequeues the next request
    /// and starts it. Finishing one request and starting the next happen in separate calls, so
    /// Update must be called repeatedly for the queue to drain.
    /// </summary>
    public void Update()
    {
        if (curRequest != null)
        {
            if (curRequest.www.isDone)
            {
                if (!String.IsNullOrEmpty(curRequest.www.error))
                {
                    OnDBRequestError(curRequest);
                }
                else
                {
                    OnDBRequestComplete(curRequest);
                }
                // Cleared only after the handler has run. A handler that enqueues a new request
                // leaves it for a later Update call.
                curRequest = null;
                if (requests.Count == 0)
                    OnNetworkActivityEnd(EventArgs.Empty);
            }
        }
        else if (requests.Count > 0)
        {
            curRequest = requests.Dequeue();
            // The ID and Token are read from user when the request starts, not when it was queued.
            curRequest.Load(user.ID, user.Token);
        }
    }

    /// <summary>
    /// Every enqueue raises NetworkActivityStart, even when requests are already pending. Nothing
    /// is deduplicated here, so callers such as LoadGameData and LoadFriendsCharacters check
    /// GetRequestByType themselves.
    /// </summary>
    protected void AddRequest(DBRequest request)
    {
        OnNetworkActivityStart(EventArgs.Empty);
        requests.Enqueue(request);
    }

    /// <summary>
    /// Finds the first waiting request of the given type, or null. A request of that type already
    /// in curRequest is not found.
    /// </summary>
    private DBRequest GetRequestByType(int type)
    {
        return requests.Where(r => r.Type == type).FirstOrDefault();
    }

    /// <summary>
    /// Finds the first waiting request with this TxnID, or null.
    /// </summary>
    private DBRequest GetRequest(int txnID)
    {
        return requests.Where(r => r.TxnID == txnID).FirstOrDefault();
    }

    /// <summary>
    /// Sends a transport error to the same handlers the success path uses. PVP and leaderboard
    /// types receive typed failure responses carrying the www error. Friends requests go to
    /// OnFriendsCharactersComplete, which reads whatever text the request holds. Every other type
    /// gets a failed DBResponse passed to its callback, if the request has one.
    /// </summary>
    private void OnDBRequestError(DBRequest request)
    {
        Debug.Log("<< " + "OnDBRequestError: " + request.Type + " " + request.www.error);
        switch (request.Type)
        {
            case DBCom.Type_PVPSaveName:
                OnPVPNameSaveResponse(new DBResponsePVPSaveName(false, request.www.error));
                break;
            case DBCom.Type_LoadLeaderboard:
                OnLoadLeaderboardResponse(new DBResponseLoadLeaderboard(false, request.www.error));
                break;
            case DBCom.Type_LoadFriendsCharacters:
                OnFriendsCharactersComplete(request);
                break;
            case DBCom.Type_PVPFightLoad:
                OnPVPFightLoaded(new DBResponsePVPLoadFight(false, request.www.error));
                break;
            case DBCom.Type_PVPFightSave:
                OnPVPFightSavedResponse(new DBResponsePVPSaveFight(false, request.www.error));
                break;
            default:
                if (request.callback != null)
                {
                    request.callback(new DBResponse(false, request.www.error));
                }
                break;
        }

    }

    /// <summary>
    /// Routes a successful transfer by request Type. The default branch deserializes a plain
    /// DBResponse and passes it to the callback, and the typed branches deserialize into their own
    /// response classes. Any exception from parsing or from a handler, callback or event subscriber
    /// is caught and logged. The queue therefore keeps moving, but the request's callback may never
    /// run.
    /// </summary>
    private void OnDBRequestComplete(DBRequest request)
    {
        try
        {
            // Response bodies of node-ticket saves and game-data loads are left out of the log.
            if (request.Type != DBCom.Type_SaveNodeTicket && request.Type != DBCom.Type_LoadGameData)
            {
                Debug.Log("<< " + "Response: " + request.www.text);
            }

            switch (request.Type)
            {
                case DBCom.Type_LinkAQWFounders:
                    OnAQWLink(request);
                    break;
                case DBCom.Type_AuthFB:
                    OnDBRequestAuthFBComplete(request);
                    break;
                case DBCom.Type_LoadGameData:
                    OnDBRequestLoadGameDataComplete(request);
                    break;
                case DBCom.Type_CreatePlayer:
                    OnDBRequestCreatePlayerComplete(request);
                    break;
                case DBCom.Type_LoadFriendsCharacters:
                    OnFriendsCharactersComplete(request);
                    break;
                case DBCom.Type_LoadGameDataFile:
                    OnGameDataFileComplete(request);
                    break;
                case DBCom.Type_PVPSaveName:
                    OnPVPNameSaveResponse(JsonConvert.DeserializeObject<DBResponsePVPSaveName>(request.www.text));
                    break;
                case DBCom.Type_LoadLeaderboard:
                    OnLoadLeaderboardResponse(JsonConvert.DeserializeObject<DBResponseLoadLeaderboard>(request.www.text));
                    break;
                case DBCom.Type_PVPFightLoad:
                    OnPVPFightLoaded(JsonConvert.DeserializeObject<DBResponsePVPLoadFight>(request.www.text));
                    break;
                case DBCom.Type_PVPFightSave:
                    OnPVPFightSavedResponse(JsonConvert.DeserializeObject<DBResponsePVPSaveFight>(request.www.text));
                    break;
                case DBCom.Type_Support:
                    SupportSend.SupportCallback(request.www.text);
                    break;
                default:
                    DBResponse response = JsonConvert.DeserializeObject<DBResponse>(request.www.text);
                    if (request.callback != null)
                    {
                        request.callback(response);
                    }
                    break;
            }
        }
        catch (Exception e)
        {
            Debug.Log("ERROR:" + e.ToString());
        }
    }

    protected virtual void OnAQWNew(DBRequest request)
    {
    }

    /// <summary>
    /// Parses the response as key=value pairs separated by '&amp;', not as JSON, then raises
    /// AQWLinked(newUpgrade, isVerify). Status 0 stores aqwID and aqwUsername in tempData and
    /// reports newUpgrade as true. Any other status shows an error dialog and reports false. Both
    /// error branches set isVerify back to false, so subscribers receive either (true, false) or
    /// (false, false).
    /// </summary>
    protected virtual void OnAQWLink(DBRequest request)
    {
        Debug.Log("Getting to onAQWLInk in DBManager");
        Debug.Log(request.www.text);
        bool newUpgrade = false;
        bool isVerify = false;
        try
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();

            string[] pairs = request.www.text.Split('&');
            Debug.Log("List:" + pairs.ToString());
            // Duplicate keys keep their first value, so 'status=0&aqwID=5&status=3' yields status
            // 0. A pair without '=' makes parts[1] throw. The outer catch logs and rethrows that
            // exception, so AQWLinked is not raised.
            for (int i = 0; i < pairs.Length; i++)
            {
                string[] parts = pairs[i].Split('=');
                Debug.Log("-" + parts[0] + ":" + parts[1]);
                if (!dictionary.ContainsKey(parts[0]))
                {
                    dictionary.Add(parts[0], parts[1]);
                }
            }
            int status = -1;

            // A missing or non-numeric status becomes -1234 and is then handled as an error.
            try
            {
                status = Int32.Parse(dictionary["status"]);
            }
            catch
            {
                status = -1234;
            }

            if (status != 0)
            {
                string message = "Post Error";
                isVerify = true;
                if (dictionary.ContainsKey("error"))
                {
                    message = dictionary["error"];
                }

                // 10237 is the only error status that still records the returned account ID and
                // name before its message is shown. Both keys must be present, because a missing
                // one throws.
                if (status == 10237)
                {
                    this.setTempData("AQWID", dictionary["aqwID"]);
                    this.setTempData("AQWUsername", dictionary["aqwUsername"]);

                    newUpgrade = false;
                    isVerify = false;
                    Helper.ShowText("Error", "Error " + status + ":  Puchase was claimed already on a different AQW Account.  If you belive this is in error, contact our support team.");

                }
                else
                {

                    newUpgrade = false;
                    isVerify = false;
                    Helper.ShowText("Error", "Error " + status + ". " + dictionary["error"]);
                }
            }
            else
            {
                this.setTempData("AQWID", dictionary["aqwID"]);
                this.setTempData("AQWUsername", dictionary["aqwUsername"]);

                newUpgrade = true;
                isVerify = false;
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
            throw e;
        }
        if (AQWLinked != null)
        {
            AQWLinked(newUpgrade, isVerify);
        }
    }

    /// <summary>
    /// On a true Status, sets the server timestamp through GameTime.SetServerTS and then marks the
    /// session as logged in. The request callback runs before the FBAuthComplete event, and both
    /// also run when Status is false.
    /// </summary>
    protected virtual void OnDBRequestAuthFBComplete(DBRequest request)
    {
        Debug.Log("Deserialize DBREsponseAuthFB:" + request.www.text);
        DBResponseAuthFB response = JsonConvert.DeserializeObject<DBResponseAuthFB>(request.www.text);
        Debug.Log("Success?");
        if (response.Status)
        {
            Debug.Log("Server Time:" + response.TS);
            GameTime.SetServerTS(response.TS);
            Debug.Log(GameTime.CurrentTime);
            isLoggedIn = true;
        }
        if (request.callback != null)
        {
            request.callback(response);
        }
        OnFBAuthComplete(response.Status);
    }

    /// <summary>
    /// Wraps the raw response bytes in a stream for ParseInitGameData. The callback receives a
    /// success DBResponse only after parsing and OnGameDataLoaded complete, because a parse
    /// exception skips it and is caught in OnDBRequestComplete.
    /// </summary>
    protected virtual void OnDBRequestLoadGameDataComplete(DBRequest request)
    {
        ParseInitGameData(new MemoryStream(request.www.bytes));

        if (request.callback != null)
        {
            request.callback(new DBResponse(true, String.Empty));
        }
    }

    /// <summary>
    /// Empty text reports failure at once. Otherwise, each returned friend is matched to an
    /// FBFriends entry whose strFBID equals its facebookID, and that entry takes the friend's user
    /// ID, node and level. Friends with no matching entry are not added here but are still passed
    /// to OnPlayerDataLoaded. playerData must already hold the FBFriends list, which
    /// OnAppUsersLoaded fills.
    /// </summary>
    private void OnFriendsCharactersComplete(DBRequest request) {
        string res = request.www.text;
        if (string.IsNullOrEmpty(res)) {
            OnFriendsDataLoaded(false);
        }
        else {
            Debug.Log("TRY TO DESERIALIZE FRIENDS ---> "+res);
			DBResponseFriendsCharacters response = JsonConvert.DeserializeObject<DBResponseFriendsCharacters>(res);
        
			if (response.Status) {
				foreach (PlayerData fb in response.Friends) {
					var element = this.playerData.FBFriends.Find(p => p.strFBID == fb.facebookID);
					if (element != null) {
						element.UserID = fb.ID;
						element.NodeID = fb.NodeID;
						element.Level = fb.Level;
						this.OnFBUserUpdated(element);
					}
				}
				// Once we get the friends that play in our game, the message should be updated
				OnPlayerDataLoaded(response.Friends);
			}
			OnFriendsDataLoaded(response.Status);
		}
    }

    /// <summary>
    /// On success, the local playerData takes the account's user ID. This handler does not create
    /// playerData, so it must already be assigned when the response arrives.
    /// </summary>
    private void OnDBRequestCreatePlayerComplete(DBRequest request)
    {
        DBResponse response = JsonConvert.DeserializeObject<DBResponse>(request.www.text);
        if (response.Status)
        {
            playerData.ID = user.ID;
        }

        if (request.callback != null)
        {
            request.callback(response);
        }
    }

    /// <summary>
    /// Passes the JSON text to GameData.Init. If that throws, the exception is logged and
    /// Application.Quit is called, rather than continuing with partly initialised game data.
    /// </summary>
    protected virtual void OnGameDataFileComplete(DBRequest request)
    {
        String jsonString = request.www.text;
        Debug.Log("jsonString " + jsonString);
        try
        {
            GameData.Init(jsonString, true);
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
            Application.Quit();
        }
    }

    #region Public Helpers
    /// <summary>
    /// Static twin of IsConnected: true only for carrier data or local-area reachability, so
    /// NotReachable gives false. It reflects Unity's reachability flag, not whether the server
    /// answers.
    /// </summary>
    public static bool IsOnline()
    {
        switch (Application.internetReachability)
        {
            case NetworkReachability.ReachableViaCarrierDataNetwork:
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                return true;
            default:
                return false;
        }
    }

    public bool IsConnected()
    {
        bool isConnected = false;
        switch (Application.internetReachability)
        {
            case NetworkReachability.ReachableViaCarrierDataNetwork:
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                isConnected = true;
                break;
            default:
                break;
        }
        return isConnected;
    }

    /// <summary>
    /// Guard used before queuing saves. When offline, it reports ERROR_NETWORKUNREACHABLE through
    /// the callback, if one is given, and returns false. Callers chain it with IsLoggedIn(callback)
    /// using &amp;&amp;, so an offline call reports only the network error.
    /// </summary>
    protected bool IsConnected(DBRequestCallback callback)
    {
        if (IsConnected())
        {
            return true;
        }
        else
        {
            if (callback != null)
            {
                callback(new DBResponse(false, ERROR_NETWORKUNREACHABLE));
            }
            return false;
        }
    }

    public bool IsLoggedIn()
    {
        return this.isLoggedIn;
    }

    /// <summary>
    /// Guard that reports ERROR_NOTLOGGEDIN through the callback, if one is given, and returns
    /// false until an auth response has set isLoggedIn.
    /// </summary>
    protected bool IsLoggedIn(DBRequestCallback callback)
    {
        if (IsLoggedIn())
        {
            return true;
        }
        else
        {
            if (callback != null)
            {
                callback(new DBResponse(false, ERROR_NOTLOGGEDIN));
            }
            return false;
        }
    }
    #endregion

    /// <summary>
    /// Copies FBManager's friend list into new FBAPIUser objects holding each friend's ID, name and
    /// picture URL.
    /// </summary>
    protected List<FBAPIUser> GetFBAPIUsersFromFBManager()
    {
        List<FBAPIUser> fbAPIUsers = new List<FBAPIUser>();
        foreach (iFBUserData frnd in FBManager.Friends)
        {
            FBAPIUser fbAPIUser = new FBAPIUser(frnd.getID(), frnd.getName(), frnd.getPictureURL());
            fbAPIUsers.Add(fbAPIUser);
        }
        return fbAPIUsers;
    }

    /// <summary>
    /// Runs when Facebook login completes. It merges the Facebook friend list into
    /// playerData.FBFriends by Facebook ID, adding unknown friends and refreshing the name and
    /// picture of known ones, so entries already filled by OnFriendsCharactersComplete keep their
    /// game data. It does nothing while no player is loaded.
    /// </summary>
    protected void OnAppUsersLoaded()
    {
        if (playerData != null)
        {
            Debug.Log("ONAPPUSERS LOADED!!! <<<<<<<");
            foreach (FBAPIUser fbAPIuser in GetFBAPIUsersFromFBManager())
            {
                FBUser fbUser = playerData.FBFriends.Find(p => p.strFBID == fbAPIuser.facebookID);
                if (fbUser == null)
                {
                    fbUser = new FBUser(fbAPIuser.facebookID, fbAPIuser.name, fbAPIuser.pic_square);
                    playerData.FBFriends.Add(fbUser);
                }
                else
                {
                    fbUser.FBName = fbAPIuser.name;
                    fbUser.FBPic = fbAPIuser.pic_square;
                }
            }
            // FBData becomes the FBFriends entry whose ID equals the signed-in user's own strFBID,
            // or null if the list has no such entry.
            playerData.FBData = playerData.FBFriends.Find((FBUser p) => (p.strFBID == user.strFBID));
        }
    }

    /// <summary>
    /// Sends the current Facebook access token string. OnDBRequestAuthFBComplete handles the
    /// response and sets isLoggedIn. There is no IsLoggedIn guard here; such a guard could not pass
    /// before this request's response sets the flag.
    /// </summary>
    public virtual void ValidateFBToken(DBRequestCallback callback)
    {
        Debug.Log("DataManager.ValidateFBToken");
        DBRequestAuthFB request = new DBRequestAuthFB();
        request.callback = callback;
        request.AccessToken = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
        AddRequest(request);
    }

    /// <summary>
    /// Returns null for an unknown key instead of throwing.
    /// </summary>
    public virtual string getTempData(string name)
    {
        if (tempData.ContainsKey(name))
        {
            return tempData[name];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Overwrites an existing key, so AQWID and AQWUsername always hold the values from the latest
    /// link response that set them.
    /// </summary>
    public virtual void setTempData(string name, string value)
    {
        if (tempData.ContainsKey(name))
        {
            tempData[name] = value;
        }
        else
        {
            tempData.Add(name, value);
        }
    }

    /// <summary>
    /// Offline calls report only through the callback, and FriendsDataLoaded is not raised. If a
    /// friends request is already waiting, FriendsDataLoaded(false) is raised and nothing new is
    /// queued.
    /// </summary>
    public void LoadFriendsCharacters(DBRequestCallback callback = null)
    {
        if (IsConnected(callback))
        {
            if (GetRequestByType(DBCom.Type_LoadFriendsCharacters) != null)
            {
                OnFriendsDataLoaded(false);
            }
            else
            {
                string fbIDs = FBManager.getFriendIDs();
                // Sends when the friend ID list has changed, when nothing has been sent yet, or
                // when more than 600 seconds have passed since the last send. For example, with
                // the last send at 100 s and unchanged IDs, a call at 400 s is answered with true
                // from existing data, while a call at 701 s sends again. The time is recorded when
                // the request is queued, not when it succeeds.
                if (lastFBIDs != fbIDs || lastFriendRequest == 0 || Time.realtimeSinceStartup > (lastFriendRequest + DataManager.TOTAL_REGEN_TIME))
                {
                    lastFBIDs = fbIDs;
                    lastFriendRequest = Time.realtimeSinceStartup;

                    Debug.Log("ADDING REQUEST  FOR FRIENDS CHARACTERS ----->>  ");

                    DBRequestFriendsCharacters request = new DBRequestFriendsCharacters();
                    request.callback = callback;
                    request.UserID = user.ID;
                    request.Token = user.Token;
                    request.FBIDs = fbIDs;
                    AddRequest(request);
                }
                else {
                    OnFriendsDataLoaded(true);
                }
            }
        }
    }

    /// <summary>
    /// Refuses with ERROR_REQUESTINPROGRESS while a game data request is already waiting in the
    /// queue. Otherwise it queues one whose response is parsed by OnDBRequestLoadGameDataComplete.
    /// </summary>
    public virtual void LoadGameData(String build, DBRequestCallback callback)
    {
        if (IsConnected(callback))
        {
            if (GetRequestByType(DBCom.Type_LoadGameData) != null)
            {
                callback(new DBResponseLoadGameData(false, ERROR_REQUESTINPROGRESS));
            }
            else
            {
                DBRequestLoadGameData request = new DBRequestLoadGameData();
                request.callback = callback;
                AddRequest(request);
            }
        }
    }

    /// <summary>
    /// Reads a line-based text format. The first line is passed to OnGameDataLoaded as build. It is
    /// followed by three sections in fixed order (NPCs, shops, items), each opening with one
    /// skipped line and closing with a line that is exactly '&gt;&gt;END'. Fields are '|'-separated
    /// and read by position, so a missing column or a non-numeric value throws and nothing is
    /// delivered. If the stream ends before a '&gt;&gt;END', ReadLine returns null and Split
    /// throws.
    /// </summary>
    protected void ParseInitGameData(MemoryStream ms)
    {
        using (var sr = new StreamReader(ms))
        {
            List<Item> items = new List<Item>();
            List<NPCData> npcs = new List<NPCData>();
            List<Shop> shops = new List<Shop>();

            String line;
            String type = sr.ReadLine();

            Debug.Log(type);
            sr.ReadLine();
            while ((line = sr.ReadLine()) != ">>END")
            {
                // NPC rows need at least 17 columns. Column 11 is not read.
                string[] range = line.Split('|');
                NPCData npcData = new NPCData();
                npcData.ID = Int32.Parse(range[0]);
                npcData.name = range[1];
                npcData.fileAtlasTexture = range[2];
                npcData.AI = Int32.Parse(range[3]);
                npcData.Element = (NPCElements)Int32.Parse(range[4]);
                npcData.NPCType = Int32.Parse(range[5]);
                npcData.SkeletonTypeID = Int32.Parse(range[6]);
                npcData.Gender = range[7];
                npcData.Level = Int32.Parse(range[8]);
                npcData.SkinColor = Int32.Parse(range[9]);
                npcData.Eyes = Int32.Parse(range[10]);
                npcData.Helm = Int32.Parse(range[12]);
                npcData.Weapon = Int32.Parse(range[13]);
                npcData.Back = Int32.Parse(range[14]);
                npcData.Armor = Int32.Parse(range[15]);
                npcData.Pet = Int32.Parse(range[16]);
                npcs.Add(npcData);
            }
            // Skips the opening line of the shop section. Only the ID and name are read from each
            // shop row.
            sr.ReadLine();
            while ((line = sr.ReadLine()) != ">>END")
            {
                string[] range = line.Split('|');
                Shop shop = new Shop();
                shop.ID = Int32.Parse(range[0]);
                shop.Name = range[1];
                shops.Add(shop);
            }
            // Skips the opening line of the item section. Item rows need at least 11 columns, and
            // GenderNeutral is true only for the exact text 'True'.
            sr.ReadLine();
            while ((line = sr.ReadLine()) != ">>END")
            {
                string[] range = line.Split('|');
                Item item = new Item();
                item.ID = Int32.Parse(range[0]);
                item.Name = range[1];
                item.Description = range[2];
                item.Slot = (EquipSlots)Int32.Parse(range[3]);
                item.fileTexture = range[4];
                item.Cost = Int32.Parse(range[5]);
                item.Level = Int32.Parse(range[6]);
                item.StoryID = Int32.Parse(range[7]);
                item.SkeletonTypeID = Int32.Parse(range[8]);
                item.AI = Int32.Parse(range[9]);
                item.GenderNeutral = (range[10] == "True");
                items.Add(item);
            }
            OnGameDataLoaded(type, items, npcs, shops);
        }
    }

    /// <summary>
    /// Queues pData for creation only when connected and logged in. playerData is not set to pData
    /// here, yet on success OnDBRequestCreatePlayerComplete writes the user ID into playerData.
    /// </summary>
    public virtual void CreatePlayer(PlayerData pData, DBRequestCallback callback)
    {
        Debug.Log("DataManager.CreatePlayer()");
        Debug.Log("CreatePlayer:" + JsonConvert.SerializeObject(pData));
        if (IsConnected(callback) && IsLoggedIn(callback))
        {
            DBRequestCreatePlayer request = new DBRequestCreatePlayer();
            request.UserID = user.ID;
            request.Token = user.Token;
            request.Data = pData;
            request.callback = callback;
            AddRequest(request);
        }
    }

    #region Player Customization
    /// <summary>
    /// Applies every appearance and equipment value to playerData first, so the local state changes
    /// even when the save is refused offline. SaveCustomizationDB then sends a snapshot that also
    /// includes the unchanged Gender.
    /// </summary>
    public void SaveCustomization(int skincolor, int haircolor, int eyecolor, int eyes, int hair, int helm, int weapon, int back, int armor, int pet, DBRequestCallback callback)
    {
        playerData.SkinColor = skincolor;
        playerData.HairColor = haircolor;
        playerData.EyeColor = eyecolor;
        playerData.Eyes = eyes;
        playerData.Helm = helm;
        playerData.Hair = hair;
        playerData.Weapon = weapon;
        playerData.Back = back;
        playerData.Armor = armor;
        playerData.Pet = pet;

        SaveCustomizationDB(callback);
    }

    /// <summary>
    /// Builds the request from playerData at call time, so changes made after this call are not
    /// included.
    /// </summary>
    protected virtual void SaveCustomizationDB(DBRequestCallback callback)
    {
        if (IsConnected(callback) && IsLoggedIn(callback))
        {
            DBRequestSaveCustomization request = new DBRequestSaveCustomization();
            request.UserID = user.ID;
            request.Token = user.Token;
            request.SkinColor = playerData.SkinColor;
            request.EyeColor = playerData.EyeColor;
            request.HairColor = playerData.HairColor;
            request.Eyes = playerData.Eyes;
            request.Gender = playerData.Gender;
            request.Hair = playerData.Hair;
            request.Helm = playerData.Helm;
            request.Weapon = playerData.Weapon;
            request.Back = playerData.Back;
            request.Armor = playerData.Armor;
            request.Pet = playerData.Pet;
            request.callback = callback;
            AddRequest(request);
        }
    }
    #endregion

    #region Items
    /// <summary>
    /// Keeps the catalogue order of GetAllItems, including only the items that playerData reports
    /// as owned.
    /// </summary>
    public List<Item> GetInvItems()
    {
        List<Item> items = GetAllItems();
        List<Item> invItems = new List<Item>();
        foreach (Item item in items)
        {
            if (playerData.HasItem(item))
            {
                invItems.Add(item);
            }
        }
        return invItems;
    }

    /// <summary>
    /// Returns items in the fixed order weapon, armor, helm, back, pet. Any slot whose ID GetItem
    /// cannot resolve is left out, so the list can be shorter than five and positions do not
    /// identify slots.
    /// </summary>
    public List<Item> GetEquippedItems(EntityData entityData)
    {
        List<int> itemIDs = new List<int>();

        itemIDs.Add(entityData.Weapon);
        itemIDs.Add(entityData.Armor);
        itemIDs.Add(entityData.Helm);
        itemIDs.Add(entityData.Back);
        itemIDs.Add(entityData.Pet);

        List<Item> items = new List<Item>();
        foreach (int id in itemIDs)
        {
            Item item = GetItem(id);
            if (item != null)
            {
                items.Add(item);
            }
        }
        return items;
    }

    /// <summary>
    /// Order matters: playerData is updated before SaveCustomizationDB reads it, and ItemEquip is
    /// raised only after the save has been queued or refused.
    /// </summary>
    public void EquipItem(Item item, DBRequestCallback callback)
    {
        if (item == null)
        {
            callback(new DBResponse(false, ERROR_INVALIDREQUEST));
            return;
        }
        playerData.EquipItem(item);
        Debug.Log("Equipped: " + playerData.Weapon);
        SaveCustomizationDB(callback);
        OnItemEquip(item);
    }

    /// <summary>
    /// Adds the item, subtracts the shop price, raises PlayerGoldUpdated and applies any stat
    /// reward, all locally. Stats are added before SaveInventoryDB because that single request
    /// sends the stat totals together with gold and items.
    /// </summary>
    public void BuyItem(ShopItem shopItem, DBRequestCallback callback)
    {
        if (shopItem == null)
        {
            callback(new DBResponse(false, ERROR_INVALIDREQUEST));
            return;
        }
        playerData.AddItem(shopItem.Item);
        playerData.Gold -= shopItem.Cost;
        OnPlayerGoldUpdated();

        if (shopItem.Stats != null) {
            playerData.AddStats(shopItem.Stats.weapon, shopItem.Stats.magic, shopItem.Stats.pet, shopItem.Stats.potion, shopItem.Stats.hp);
        }

        SaveInventoryDB(callback);
    }

    /// <summary>
    /// Refunds the item's full Cost. Unlike BuyItem, it raises no gold event.
    /// </summary>
    public void SellItem(int itemID, DBRequestCallback callback)
    {
        Item item = GetItem(itemID);
        if (item == null)
        {
            callback(new DBResponse(false, ERROR_INVALIDREQUEST));
            return;
        }
        playerData.RemoveItem(item);
        playerData.Gold += item.Cost;
        SaveInventoryDB(callback);
    }

    /// <summary>
    /// Validates the ID through GetItem before adding it, then saves the whole inventory.
    /// </summary>
    public void AddItem(int itemID, DBRequestCallback callback)
    {
        Item item = GetItem(itemID);
        if (item == null)
        {
            callback(new DBResponse(false, ERROR_INVALIDREQUEST));
            return;
        }
        playerData.AddItem(item);
        SaveInventoryDB(callback);
    }

    /// <summary>
    /// Adds each ID through playerData.AddItem(int) without a GetItem lookup, so unknown IDs are
    /// not rejected here. One save covers the whole batch.
    /// </summary>
    public void AddItems(int[] itemIDs, DBRequestCallback callback)
    {
        if (itemIDs == null)
        {
            callback(new DBResponse(false, ERROR_INVALIDREQUEST));
            return;
        }
        foreach (int id in itemIDs)
        {
            playerData.AddItem(id);
        }
        SaveInventoryDB(callback);
    }

    /// <summary>
    /// Removes a validated item without changing gold, then saves the whole inventory.
    /// </summary>
    public void RemoveItem(int itemID, DBRequestCallback callback)
    {
        Item item = GetItem(itemID);
        if (item == null)
        {
            callback(new DBResponse(false, ERROR_INVALIDREQUEST));
            return;
        }
        playerData.RemoveItem(item);
        SaveInventoryDB(callback);
    }

    /// <summary>
    /// Sends the full inventory state, not a delta: gold, the complete item list and all five stat
    /// totals.
    /// </summary>
    protected virtual void SaveInventoryDB(DBRequestCallback callback)
    {
        Debug.Log("Item Added remote");
        if (IsConnected(callback) && IsLoggedIn(callback))
        {
            DBRequestSaveInventory request = new DBRequestSaveInventory();
            request.UserID = user.ID;
            request.Token = user.Token;
            request.Gold = playerData.Gold;
            request.Items = playerData.Items;
            request.StatWeapon = playerData.StatWeapon;
            request.StatMagic = playerData.StatMagic;
            request.StatPet = playerData.StatPet;
            request.StatPotion = playerData.StatPotion;
            request.StatHP = playerData.StatHP;
            request.callback = callback;
            AddRequest(request);
        }
    }
    #endregion

    #region Spells
    /// <summary>
    /// DeliverUpgrade calls this with a null callback. The spell is added locally before the save
    /// is attempted.
    /// </summary>
    public void AddSpell(int id, DBRequestCallback callback)
    {
        playerData.AddSpell(id);
        SaveSpellsDB(callback);
    }

    /// <summary>
    /// Sends the whole spell list.
    /// </summary>
    protected virtual void SaveSpellsDB(DBRequestCallback callback)
    {
        if (IsConnected(callback) && IsLoggedIn(callback))
        {
            DBRequestSaveSpells request = new DBRequestSaveSpells();
            request.UserID = user.ID;
            request.Token = user.Token;
            request.Spells = playerData.Spells;
            AddRequest(request);
        }
    }
    #endregion

    #region Talents
    /// <summary>
    /// Adds the talent locally, then saves the whole talent list.
    /// </summary>
    public void AddTalent(int id, DBRequestCallback callback)
    {
        playerData.AddTalent(id);
        SaveTalentsDB(callback);
    }

    protected virtual void SaveTalentsDB(DBRequestCallback callback)
    {
        if (IsConnected(callback) && IsLoggedIn(callback))
        {
            DBRequestSaveTalents request = new DBRequestSaveTalents();
            request.UserID = user.ID;
            request.Token = user.Token;
            request.Talents = playerData.Talents;
            request.callback = callback;
            AddRequest(request);
        }
    }
    #endregion

    #region Active Talents
    /// <summary>
    /// Pads the incoming list with zeros up to TalentsActive.Length, which changes the caller's
    /// list. Intersect compares distinct values regardless of position, so the save is skipped when
    /// four distinct values are shared. For example, [3,5,7,9] against a stored [9,7,5,3] counts 4
    /// and reports 'Same Talents' without a request. [3,3,0,0] shares at most two distinct values
    /// and is saved.
    /// </summary>
    public void SetTalents(List<byte> talents, DBRequestCallback callback)
    {
        for (var i = talents.Count; i < playerData.TalentsActive.Length; i++)
        {
            talents.Add(0);
        }
        if (talents.Intersect<byte>(playerData.TalentsActive).Count() == 4)
        {
            //Same talent tree selected as before, don't need to save
            callback(new DBResponse(true, "Same Talents"));
        }
        else
        {
            // Copies element by element into the existing TalentsActive array. Entries of a
            // talents list longer than the array are ignored.
            for (var i = 0; i < playerData.TalentsActive.Length; i++)
            {
                playerData.TalentsActive[i] = talents[i];
            }
            SetSpellTalentDB(callback);
        }
    }

    /// <summary>
    /// Sends the TalentsActive array as it is when this request is built.
    /// </summary>
    protected virtual void SetSpellTalentDB(DBRequestCallback callback)
    {
        if (IsConnected(callback) && IsLoggedIn(callback))
        {
            DBRequestSetSpellTalent request = new DBRequestSetSpellTalent();
            request.UserID = user.ID;
            request.Token = user.Token;
            request.TalentsActive = playerData.TalentsActive;
            request.callback = callback;
            AddRequest(request);
        }
    }
    #endregion

    #region Battle 
    /// <summary>
    /// Spends a life only when none of FOUNDER, either slayer package or UNLIMITEDENERGY is owned.
    /// Through IsProductPurchased, upgrade 1 alone also satisfies the slayer checks. The reward
    /// gold is then added, and SaveBattleDB sends the new gold total; the life change is not part
    /// of that request.
    /// </summary>
    public void SaveBattle(int gold, DBRequestCallback callback)
    {
        bool useLife = false;

        if (!GetInstance().IsProductPurchased("FOUNDER") && !GetInstance().IsProductPurchased("INTRODRAGONSLAYERPACKAGE") && !GetInstance().IsProductPurchased("DRAGONSLAYERPACKAGE"))
        {
            useLife = true;
        }
        else
        {
            useLife = false;
        }

        if (useLife)
        {
            if (!GetInstance().IsProductPurchased("UNLIMITEDENERGY"))
            {
                useLife = true;
            }
            else
            {
                useLife = false;
            }
        }

        if (useLife)
        {
            Debug.Log("Saving battle using life");
            UseLife();
        }

        playerData.Gold += gold;
        SaveBattleDB(callback);
    }

    /// <summary>
    /// Sends the current gold total without changing it.
    /// </summary>
    public void SaveGold(DBRequestCallback callback)
    {
        SaveBattleDB(callback);
    }

    /// <summary>
    /// Sends only the gold total.
    /// </summary>
    protected virtual void SaveBattleDB(DBRequestCallback callback)
    {
        if (IsConnected(callback) && IsLoggedIn(callback))
        {
            DBRequestSaveBattle request = new DBRequestSaveBattle();
            request.UserID = user.ID;
            request.Token = user.Token;
            request.Gold = playerData.Gold;
            request.callback = callback;
            AddRequest(request);
        }
    }
    #endregion

    #region Quest 
    /// <summary>
    /// Updates local progress before saving. On a required quest at the current map location,
    /// NodeID becomes questIndex. The story's cached starCount is reset to -1 so that GetStars
    /// recounts. The gold reward is added, and the level rises by one when questValue exceeds
    /// maxValue. Subscribers are notified after the request has been queued or refused.
    /// </summary>
    public void SaveQuest(int gold, int questIndex, byte questValue, int maxValue, DBRequestCallback callback)
    {
        if (Session.GetInstance().currentMapLocation != null && Session.GetInstance().currentMapLocation.quest.isRequired)
        {
            playerData.NodeID = questIndex;
        }
        if (Session.GetInstance().currentMapLocation != null)
        {
            Session.GetInstance().currentMapLocation.story.starCount = -1;
        }
        playerData.Gold += gold;
        if (questValue > maxValue)
        {
            playerData.Level++;
        }
        playerData.setQuestProgress(questIndex, questValue);
        SaveQuestDB(questIndex, questValue, callback);
        DeliverOnPlayerDataUpdated();
    }

    /// <summary>
    /// isRequired keeps its default when no map location is current.
    /// </summary>
    protected virtual void SaveQuestDB(int questIndex, byte questValue, DBRequestCallback callback)
    {
        if (IsConnected(callback) && IsLoggedIn(callback))
        {
            DBRequestSaveQuest request = new DBRequestSaveQuest();
            request.UserID = user.ID;
            request.Token = user.Token;
            request.Level = playerData.Level;
            request.XP = playerData.XP;
            request.Gold = playerData.Gold;
            request.QuestIndex = questIndex;
            request.QuestValue = questValue;
            if (Session.GetInstance().currentMapLocation != null)
            {
                request.isRequired = Session.GetInstance().currentMapLocation.quest.isRequired;
            }
            request.callback = callback;
            AddRequest(request);
        }
    }
    #endregion

    #region Stats
    /// <summary>
    /// A null reward still triggers a save of the current stat totals.
    /// </summary>
    public void AddStats(StatReward stat, DBRequestCallback callback)
    {
        if (stat != null) {
			playerData.AddStats(stat.weapon, stat.magic, stat.pet, stat.potion, stat.hp);
		}
        SaveStatsDB(callback);
    }

    /// <summary>
    /// Sends all five stat totals, not just the ones that changed.
    /// </summary>
    protected virtual void SaveStatsDB(DBRequestCallback callback)
    {
        if (IsConnected(callback) && IsLoggedIn(callback))
        {
            DBRequestSaveStats request = new DBRequestSaveStats();
            request.UserID = user.ID;
            request.Token = user.Token;
            request.StatWeapon = playerData.StatWeapon;
            request.StatMagic = playerData.StatMagic;
            request.StatPet = playerData.StatPet;
            request.StatPotion = playerData.StatPotion;
            request.StatHP = playerData.StatHP;
            request.callback = callback;
            AddRequest(request);
        }
    }
    #endregion

    #region Lives
    /// <summary>
    /// Computes the current count without storing it: each full 600 seconds since LifeRegenTS adds
    /// one life. With Lives at 10 and LifeRegenTS 1500 s ago, 1500/600 = 2 lives are added, giving
    /// 12. A stored value at or above the cap, such as 40 after a refill, is returned as it is. A
    /// computed value above the cap, or a negative one, becomes 15.
    /// </summary>
    public int GetLives()
    {
        int maxLives = GetMaxLives();

        if (playerData.Lives >= maxLives)
        {
            return playerData.Lives;
        }
        TimeSpan diff = GameTime.CurrentTime - playerData.LifeRegenTS;
        int plusLives = (int)(diff.TotalSeconds / TOTAL_REGEN_TIME);
        int currLives = playerData.Lives + plusLives;
        if (currLives > maxLives || currLives < 0)
        {
            currLives = maxLives;
        }
        return currLives;
    }

    /// <summary>
    /// The cap is fixed at MAX_LIVES in this class.
    /// </summary>
    public int GetMaxLives()
    {
        return DataManager.MAX_LIVES;
    }

    /// <summary>
    /// Returns the seconds left in the current 600-second period. With LifeRegenTS 1500 s ago, two
    /// full periods have passed and 300 s of the third are used, so 600 - 300 = 300 is returned.
    /// Returns 0 when the stored Lives is already at the cap.
    /// </summary>
    public int GetNextRegenInSeconds()
    {
        if (playerData.Lives >= GetMaxLives())
        {
            return 0;
        }
        TimeSpan diff = GameTime.CurrentTime - playerData.LifeRegenTS;
        int plusLives = (int)(diff.TotalSeconds / TOTAL_REGEN_TIME);
        return TOTAL_REGEN_TIME - (int)(diff.TotalSeconds - (plusLives * TOTAL_REGEN_TIME));
    }

    /// <summary>
    /// The same countdown over 172800-second windows, also measured from LifeRegenTS. With 200000 s
    /// elapsed, one window has passed and 27200 s are used, leaving 145600.
    /// </summary>
    public int GetIntroPackageInSeconds()
    {
        TimeSpan diff = GameTime.CurrentTime - playerData.LifeRegenTS;
        int plusLives = (int)(diff.TotalSeconds / TOTAL_INTROPACKAGE_TIME);
        return TOTAL_INTROPACKAGE_TIME - (int)(diff.TotalSeconds - (plusLives * TOTAL_INTROPACKAGE_TIME));
    }

    /// <summary>
    /// First banks regenerated lives into the stored count and moves LifeRegenTS forward by whole
    /// periods only, so partial progress survives; then spends one life. With Lives at 5 and
    /// LifeRegenTS 1300 s ago, 2 lives are added, the timestamp advances 1200 s leaving 100 s
    /// toward the next life, and Lives ends at 6. When at or above the cap, the timer restarts from
    /// now because regeneration was not running.
    /// </summary>
    public void UseLife()
    {
        int maxLives = GetMaxLives();
        if (playerData.Lives < maxLives)
        {
            TimeSpan diff = GameTime.CurrentTime - playerData.LifeRegenTS;
            int plusLives = (int)(diff.TotalSeconds / TOTAL_REGEN_TIME);
            playerData.Lives += plusLives;
            playerData.LifeRegenTS = playerData.LifeRegenTS.AddSeconds(plusLives * TOTAL_REGEN_TIME);
            if (playerData.Lives > maxLives)
            {
                playerData.Lives = maxLives;
            }
        }
        if (playerData.Lives >= maxLives)
        {
            playerData.Lives--;
            playerData.LifeRegenTS = GameTime.CurrentTime;
        }
        else
        {
            playerData.Lives--;
        }
    }

    /// <summary>
    /// The base version only logs. A subclass provides the actual request.
    /// </summary>
    public virtual void LinkAQWAccountToFounder(string username, string password)
    {
        Debug.Log("Fell Through to base.");
    }


    /// <summary>
    /// Grants one life only while below the cap and persists it through the subclass's AddLifeDB.
    /// At or above 15 nothing happens, and the callback is not called.
    /// </summary>
    public void AddLife(DBRequestCallback callback)
    {
        if (playerData.Lives < GetMaxLives())
        {
            playerData.Lives += 1;
            AddLifeDB(callback);
        }
    }

    protected abstract void AddLifeDB(DBRequestCallback callback);

    /// <summary>
    /// Changes only the local total. No save is queued and no gold event is raised in this base
    /// version.
    /// </summary>
    public virtual void AddGold(int g)
    {
        playerData.Gold += g;
    }

    /// <summary>
    /// Sets Lives to 40, above the regeneration cap. GetLives returns that value unchanged until
    /// spending brings it below 15.
    /// </summary>
    public virtual void RefillLives()
    {
        playerData.Lives = GetMaxLives() + 25;
    }

    /// <summary>
    /// SingleOrDefault throws if more than one ticket has this nodeID. The methods below reuse an
    /// existing ticket before adding a new one, which keeps at most one ticket per node.
    /// </summary>
    public DBEntities.NodeTicket GetNodeTicket(int nodeID)
    {
        DBEntities.NodeTicket ticket = playerData.NodeTickets.SingleOrDefault(s => s.NodeID == nodeID);
        return ticket;
    }

    /// <summary>
    /// Records a Facebook ID string on the node's ticket, creating the ticket if needed, then saves
    /// it and raises PlayerDataUpdated. The long overload below does the same with the numeric
    /// Tickets list.
    /// </summary>
    public void AddFBNodeTicket(int nodeID, String fbid, DBRequestCallback callback)
    {
        DBEntities.NodeTicket ticket = GetNodeTicket(nodeID);
        if (ticket == null)
        {
            ticket = new NodeTicket();
            ticket.NodeID = nodeID;
            playerData.NodeTickets.Add(ticket);
        }
        ticket.strTickets.Add(fbid);
        SaveNodeTicketDB(ticket, callback);
        DeliverOnPlayerDataUpdated();
    }

    public void AddFBNodeTicket(int nodeID, long fbid, DBRequestCallback callback)
    {
        DBEntities.NodeTicket ticket = GetNodeTicket(nodeID);
        if (ticket == null)
        {
            ticket = new NodeTicket();
            ticket.NodeID = nodeID;
            playerData.NodeTickets.Add(ticket);
        }
        ticket.Tickets.Add(fbid);
        SaveNodeTicketDB(ticket, callback);
        DeliverOnPlayerDataUpdated();
    }

    /// <summary>
    /// Adds the ticket to playerData only when no ticket for the same node exists yet, then saves
    /// the ticket that was passed in.
    /// </summary>
    public virtual void SaveNodeTicket(DBEntities.NodeTicket ticket, DBRequestCallback callback = null)
    {
        DBEntities.NodeTicket nodeTicket = this.playerData.NodeTickets.SingleOrDefault(p => p.NodeID == ticket.NodeID);
        if (nodeTicket != null)
            nodeTicket = ticket;
        else
            this.playerData.NodeTickets.Add(ticket);

        Debug.Log(" trying to Saving Node Ticket to DB...");
        SaveNodeTicketDB(ticket, callback);
    }

    /// <summary>
    /// Counts a completed battle on the node's ticket and stamps it with GameTime.CurrentTime.
    /// Unlike AddFBNodeTicket, it raises no PlayerDataUpdated.
    /// </summary>
    public void AddBattleNodeTicket(int nodeID, DBRequestCallback callback)
    {
        DBEntities.NodeTicket ticket = GetNodeTicket(nodeID);
        if (ticket == null)
        {
            ticket = new NodeTicket();
            ticket.NodeID = nodeID;
            playerData.NodeTickets.Add(ticket);
        }
        ticket.battleCount++;
        ticket.lastBattleCompleted = GameTime.CurrentTime;
        SaveNodeTicketDB(ticket, callback);
    }

    /// <summary>
    /// Sends the whole ticket object, so every saved field reflects its current state.
    /// </summary>
    public virtual void SaveNodeTicketDB(NodeTicket nodeTicket, DBRequestCallback callback)
    {
        Debug.Log(IsConnected(callback) + " " + IsLoggedIn(callback));
        if (IsConnected(callback) && IsLoggedIn(callback))
        {
            DBRequestSaveNodeTicket request = new DBRequestSaveNodeTicket();
            request.callback = callback;
            request.UserID = user.ID;
            request.Token = user.Token;
            request.NodeTicket = nodeTicket;
            Debug.Log(request.NodeTicket.NodeID);
            AddRequest(request);
        }
    }

    /// <summary>
    /// Grants the upgrade and resets lives. Upgrade 1 sets Lives to exactly 15, and every other ID
    /// sets 40. The current count is replaced, not added to, so a player holding 40 who receives
    /// upgrade 1 drops to 15. No save request is queued here.
    /// </summary>
    public virtual void AddUpgrade(int id)
    {
        playerData.AddUpgrade(id);
        if (id == 1)
        {
            playerData.Lives = GetMaxLives();
        }
        else
        {
            playerData.Lives = GetMaxLives() + 25;
        }
    }

    /// <summary>
    /// Grants id together with upgrades 18 and 19, which AddUpgrade(string) maps to GOLDBOOST and
    /// SKELETONKEY. Lives are not touched.
    /// </summary>
    public virtual void AddIntroUpgrade(int id)
    {
        playerData.AddUpgrade(id);
        playerData.AddUpgrade(18);
        playerData.AddUpgrade(19);
    }

    /// <summary>
    /// This and the next two grant methods only record the upgrade in the base class. They are
    /// virtual so a subclass can add effects.
    /// </summary>
    public virtual void AddTwoXGoldUpgrade(int id)
    {
        playerData.AddUpgrade(id);
    }

    public virtual void AddSkeletonKeyUpgrade(int id)
    {
        playerData.AddUpgrade(id);
    }

    public virtual void AddUlimitedEnergyUpgrade(int id)
    {
        playerData.AddUpgrade(id);
    }
    #endregion

    #region Settings
    /// <summary>
    /// Passes straight through to gameState, which must be assigned before use. Music below works
    /// the same way.
    /// </summary>
    public virtual bool Sound
    {
        get
        {
            return gameState.Sound;
        }
        set
        {
            gameState.Sound = value;
        }
    }

    public virtual bool Music
    {
        get
        {
            return gameState.Music;
        }
        set
        {
            gameState.Music = value;
        }
    }

    #endregion


    /// <summary>
    /// Caches the count of completed quests in story.starCount, where -1 means not yet counted.
    /// SaveQuest resets it to -1 so the next call recounts. For example, three of five quests
    /// complete gives 3, which later calls return from the cache.
    /// </summary>
    public int GetStars(Story story)
    {

        if (story.starCount != -1)
        {
            return story.starCount;
        }
        int stars = 0;
        foreach (Quest quest in story.quests)
        {
            if (quest.IsComplete())
            {
                stars++;
            }
        }
        story.starCount = stars;
        return stars;
    }

    /// <summary>
    /// Counts every completed quest in GameData, skipping null entries. The query passes all quests
    /// through unchanged.
    /// </summary>
    [Obsolete]
    public int GetStars()
    {
        List<Quest> quests = GameData.GetAllQuests();
        IEnumerable<Quest> requiredQuests = from p in quests
                                            select p;
        int stars = 0;
        foreach (Quest quest in requiredQuests)
        {
            if (quest != null && quest.IsComplete())
            {
                stars++;
            }
        }
        return stars;
    }

    public virtual void Close()
    {

    }

    /// <summary>
    /// The base version returns null. A subclass supplies the lookup.
    /// </summary>
    public virtual IOSTransaction GetTransactionByType(String p)
    {
        Debug.Log("Fell Through");
        return null;
    }

    /// <summary>
    /// Overwrites the level with one derived from quest state, locally only. No save is queued.
    /// </summary>
    public void SyncPlayerLevel()
    {
        if (playerData != null)
        {
            playerData.Level = SyncedQuestLevel();
        }
    }

    /// <summary>
    /// Level is 1 plus the number of turned-in quests that are not on locked nodes, so three such
    /// quests give level 4.
    /// </summary>
    protected int SyncedQuestLevel()
    {
        List<Quest> quests = GameData.GetAllQuests();
        int level = 1;
        foreach (Quest quest in quests)
        {
            if (!quest.lockedNode && quest.IsTurnedIn())
            {
                level++;
            }
        }
        return level;
    }

    /// <summary>
    /// True once PVPEnabled is set, either by a successful name save or by loaded data. False while
    /// no player is loaded.
    /// </summary>
    public bool HasPVPName()
    {
        if (playerData != null && playerData.PVPEnabled)
        {
            Debug.Log(playerData.PVPEnabled);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Failures are reported through the PVPNameSaved event, not a callback, because this request
    /// carries none. The server's answer arrives through OnPVPNameSaveResponse.
    /// </summary>
    public virtual void SavePVPName(short Name1, short Name2, short Name3)
    {
        if (!IsConnected())
        {
            OnPVPNameSaved(new DBResponsePVPSaveName(false, DataManager.ERROR_NETWORKUNREACHABLE));
        }
        else
        {
            if (!IsLoggedIn())
            {
                OnPVPNameSaved(new DBResponsePVPSaveName(false, DataManager.ERROR_NOTLOGGEDIN));
            }
            else
            {
                DBRequestPVPSaveName request = new DBRequestPVPSaveName();
                request.UserID = user.ID;
                request.Token = user.Token;
                request.Name1 = Name1;
                request.Name2 = Name2;
                request.Name3 = Name3;
                AddRequest(request);
            }
        }
    }

    /// <summary>
    /// On success, stores the three name parts returned by the server rather than the ones sent,
    /// and enables PVP.
    /// </summary>
    protected virtual void OnPVPNameSaveResponse(DBResponsePVPSaveName response)
    {
        if (response.Status)
        {
            playerData.PVPEnabled = true;
            playerData.Name1 = response.Name1;
            playerData.Name2 = response.Name2;
            playerData.Name3 = response.Name3;
        }
        OnPVPNameSaved(response);
    }

    /// <summary>
    /// Raised for guard failures in SavePVPName and for every server response, successful or not.
    /// </summary>
    public event Action<DBResponsePVPSaveName> PVPNameSaved;

    protected virtual void OnPVPNameSaved(DBResponsePVPSaveName response)
    {
        if (PVPNameSaved != null)
        {
            PVPNameSaved(response);
        }
    }

    #region Leaderboard
    /// <summary>
    /// Raised for guard failures, cache hits and server responses alike. Check Status and Ranks.
    /// </summary>
    public event Action<DBResponseLoadLeaderboard> LeaderboardLoaded;

    /// <summary>
    /// Ranks from the last successful leaderboard response. They are returned without a request
    /// while the cache is fresh.
    /// </summary>
    private List<LeaderboardRank> Ranks = null;

    /// <summary>
    /// realtimeSinceStartup of the last successful pull. Zero means no pull has succeeded yet.
    /// </summary>
    private float lastLeaderboardPull = 0;

    /// <summary>
    /// Friend ID list sent with the last leaderboard request. It is set when the request is sent,
    /// not when it succeeds.
    /// </summary>
    private string lastLeaderboardFBIDs = String.Empty;

    /// <summary>
    /// Serves the cache only when the friend IDs match the last request, a successful pull exists
    /// and less than 600 seconds have passed since it. For example, after a pull at 50 s with
    /// unchanged friends, a call at 600 s reuses the cache and a call at 650 s refetches. A failed
    /// response leaves lastLeaderboardPull unchanged, even though lastLeaderboardFBIDs has already
    /// moved to the new list.
    /// </summary>
    public void LoadLeaderboard()
    {
        if (!IsConnected())
        {
            OnLeaderboardLoaded(new DBResponseLoadLeaderboard(false, DataManager.ERROR_NETWORKUNREACHABLE));
        }
        else
        {
            if (!IsLoggedIn())
            {
                OnLeaderboardLoaded(new DBResponseLoadLeaderboard(false, DataManager.ERROR_NOTLOGGEDIN));
            }
            else
            {
                String fbIDs = FBManager.getFriendIDs();
                if (lastLeaderboardFBIDs == fbIDs && lastLeaderboardPull > 0 && Time.realtimeSinceStartup < (lastLeaderboardPull + DataManager.TOTAL_REGEN_TIME))
                {
                    DBResponseLoadLeaderboard response = new DBResponseLoadLeaderboard();
                    response.Status = true;
                    response.Ranks = this.Ranks;
                    response.TimePull = lastLeaderboardPull;
                    OnLeaderboardLoaded(response);
                }
                else
                {
                    DBRequestLoadLeaderboard request = new DBRequestLoadLeaderboard();
                    request.UserID = user.ID;
                    request.Token = user.Token;
                    request.FBIDs = fbIDs;
                    AddRequest(request);
                    lastLeaderboardFBIDs = fbIDs;
                }
            }
        }
    }

    /// <summary>
    /// Only a successful response refreshes the cache and stamps TimePull. Failures are forwarded
    /// as they are.
    /// </summary>
    private void OnLoadLeaderboardResponse(DBResponseLoadLeaderboard response)
    {
        if (response.Status)
        {
            Ranks = response.Ranks;
            lastLeaderboardPull = Time.realtimeSinceStartup;
            response.TimePull = lastLeaderboardPull;
        }
        OnLeaderboardLoaded(response);
    }

    protected virtual void OnLeaderboardLoaded(DBResponseLoadLeaderboard response)
    {
        if (LeaderboardLoaded != null)
        {
            LeaderboardLoaded(response);
        }
    }
    #endregion

    #region PVPFight

    /// <summary>
    /// Raised for guard failures in LoadPVPFight and for the server response, which is routed from
    /// both OnDBRequestComplete and OnDBRequestError.
    /// </summary>
    public event Action<DBResponsePVPLoadFight> PVPFightLoaded;

    public void LoadPVPFight()
    {
        if (!IsConnected())
        {
            OnPVPFightLoaded(new DBResponsePVPLoadFight(false, DataManager.ERROR_NETWORKUNREACHABLE));
        }
        else
        {
            if (!IsLoggedIn())
            {
                OnPVPFightLoaded(new DBResponsePVPLoadFight(false, DataManager.ERROR_NOTLOGGEDIN));
            }
            else
            {
                DBRequestPVPLoadFight request = new DBRequestPVPLoadFight();
                request.UserID = user.ID;
                request.Token = user.Token;
                AddRequest(request);
            }
        }
    }

    protected virtual void OnPVPFightLoaded(DBResponsePVPLoadFight response)
    {
        if (PVPFightLoaded != null)
        {
            PVPFightLoaded(response);
        }
    }

    public event Action<DBResponsePVPSaveFight> PVPFightSaved;

    /// <summary>
    /// Results arrive through PVPFightSaved, through OnPVPFightSavedResponse when the server
    /// answers.
    /// </summary>
    public void SavePVPFight(int pvpUserID, bool win)
    {
        if (!IsConnected())
        {
            OnPVPFightSaved(new DBResponsePVPSaveFight(false, DataManager.ERROR_NETWORKUNREACHABLE));
        }
        else
        {
            if (!IsLoggedIn())
            {
                OnPVPFightSaved(new DBResponsePVPSaveFight(false, DataManager.ERROR_NOTLOGGEDIN));
            }
            else
            {
                DBRequestPVPSaveFight request = new DBRequestPVPSaveFight();
                request.UserID = user.ID;
                request.Token = user.Token;
                request.PVPUserID = pvpUserID;
                request.Win = win;
                AddRequest(request);
            }
        }
    }

    /// <summary>
    /// On success, spends a life unless UNLIMITEDENERGY, FOUNDER or either slayer package is owned,
    /// then adds the response's trophies. Both changes are local only.
    /// </summary>
    private void OnPVPFightSavedResponse(DBResponsePVPSaveFight response)
    {
        if (response.Status)
        {
            if (!GetInstance().IsProductPurchased("UNLIMITEDENERGY") && !GetInstance().IsProductPurchased("FOUNDER") && !GetInstance().IsProductPurchased("INTRODRAGONSLAYERPACKAGE") && !GetInstance().IsProductPurchased("DRAGONSLAYERPACKAGE"))
            {
                UseLife();
            }
            playerData.Trophies += response.Trophies;
        }
        OnPVPFightSaved(response);
    }

    protected virtual void OnPVPFightSaved(DBResponsePVPSaveFight response)
    {
        if (PVPFightSaved != null)
        {
            PVPFightSaved(response);
        }
    }
    #endregion
}
