/*
 * Runs one gem-board battle between the player (left) and an NPC or PvP opponent (right), from
 * setup to the result screens. Update waits until 0.1 s of real time have passed and then calls
 * build, which creates both entities, the board, battle and background frames, the solver and the
 * victory rules, and finally sets isReady. Each avatar that finishes loading calls OnLoadComplete,
 * which queues an event that unlocks the board; after that, Update passes pointer input to the
 * board. Each valid selection is solved and then checked against the victory rules. Once the game
 * is over and animations finish, a GameEnd event calls EndGame, which leads to the reward frames
 * or the PvP save.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// SceneGame.cs
/// 
/// Handles any battle
/// </summary>
public class SceneGame : Scene {

	public static int MIN_SELECTION_SIZE = 3;

	public static int MIN_BONUS_SIZE = 4;

	public static float CRIT_POWER_PER_SIDE = 0.5f;

	public static float PLUS_MINUS_PLAYER = 0.2f;

	public static float PLUS_MINUS_NPC = 0.2f;

	/// <summary>
	/// build overwrites this with the current battle's critRate, so 0.05 holds only until the first
	/// build. Because it is static, every reader of SceneGame.CRIT_CHANCE_NPC sees the last
	/// battle's value.
	/// </summary>
	public static float CRIT_CHANCE_NPC = 0.05f;

	public static float CRIT_POWER_NPC = 1.5f;



	string resourceDir = "SceneGame/";

	private FrameGameBoard gameboard;

	private GameObject gameboardGO;

	private GameObject gameboardRelatives;

	public Battle battleDetails; // holds metadata

	public FrameBattle battle; // FrameBattle

	private GameObject battleGO;

	public FrameGameBG bg;

	private GameObject bgGO;



	private FrameGameMenuUI gameMenu;

	private Solver solver;

	public GameBoardTypes gameBoardType = GameBoardTypes.STANDARD_BATTLE_BOARD;



	// Misc
	private LayoutGame layout; // layout manager

	public Entity left; // player
	public Entity right; // npc, player
	private Session session;

	/// <summary>
	/// Update calls build only while this is false. build sets it as its last step, so a battle is
	/// built once, and the event loop and input handling start on the next frame.
	/// </summary>
	private bool isReady = false; // flag for preloading initial layout (2 frames)

	/// <summary>
	/// handlePlayerTurn increments this static counter once per solved selection. Nothing in this
	/// class resets it, so it carries over between SceneGame instances.
	/// </summary>
	public static int TURN_CURRENT = 0;

	public static float DELTA_BETWEEN_ATTACKS;

	// Logic condition flags
	private bool isSuspended = false;
	/// <summary>
	/// Set by handlePlayerTurn and never cleared here. With isSuspended still false, it makes
	/// AnimationsComplete queue the GameEnd event.
	/// </summary>
	private bool isGameOver = false;
	/// <summary>
	/// True only when the victory rules end the game as a win. EndGame, OnPVPFightSaved and the PvP
	/// retry all read it, so each reports the same outcome.
	/// </summary>
	private bool win = false;

	// State
	private Vector3 pointerPosPx = new Vector3();
	/// <summary>
	/// Pointer position as a fraction of the screen size, from 0 to 1. This is the space
	/// gameboard.ContainsPoint and the pointer handlers take.
	/// </summary>
	private Vector3 pointerPos = new Vector3();

	// sequencing
	private Sequencer sequencer = new Sequencer();

	// pvp
	private bool isTrophyPVP = false;

	// Rules that define if the game ended and what should happen
	private List<AIRule> VictoryRules;

	// Novigation
	private Quest quest;
	private MapLocation node;
	private NodeProgress nodeProgress;

	// story 
	private Story story;

	// DB Maanger
	DataManager db;

	/// <summary>
	/// Subscribes to the DataManager singleton's events at construction, before Init. Destroy
	/// removes both handlers so the shared DataManager stops calling into a torn-down scene.
	/// </summary>
	public SceneGame() : base() {
		db = DataManager.GetInstance ();
		db.ItemEquip += DataItemEquip;
		db.PVPFightSaved += OnPVPFightSaved;
	}

	/// <summary>
	/// Nothing is built here; build runs later from Update. The seven commands registered below
	/// must match the seven that Destroy deregisters.
	/// </summary>
	public override void Init(ISceneManager sceneManager, GameObject sceneGO) {
		Debug.Log("SceneGame.Init()");
		base.Init(sceneManager, sceneGO);

		// camera and other hardware, orientation, resolution, aspect
		Camera.main.orthographicSize = 4f;

		// load menu
		gameMenu = ui.LoadFrameGameMenu ();

		// register handlers with UI
		ui.RegisterHandler(this, Commands.LoadShop);
		ui.RegisterHandler(this, Commands.LoadInventory);
		ui.RegisterHandler(this, Commands.LoadCustomize);
		ui.RegisterHandler(this, Commands.LoadStore);
		ui.RegisterHandler(this, Commands.LoadMailbox);
		ui.RegisterHandler(this, Commands.LoadEnergy);
		ui.RegisterHandler(this, Commands.LoadTalentSelection);
	}

	/// <summary>
	/// Each frame reference is null-checked because build runs only after 0.1 s of real time, so a
	/// scene destroyed earlier has none of them.
	/// </summary>
	public override void Destroy() {
		if (gameboard != null)
			gameboard.Destroy ();

		if (battle != null)
			battle.Destroy ();

		if (bgGO != null)
			GameObject.Destroy(bgGO);

		if (bg != null)
			bg.Destroy ();
		
		// Destroy any remaining Effect Gems (any pieces in this scene)
		GamePieces.DestroyAll(); // need to keep track of any stray Effect pieces

		// Deregister commands
		ui.DeRegisterHandler(this, Commands.LoadShop);
		ui.DeRegisterHandler(this, Commands.LoadInventory);
		ui.DeRegisterHandler(this, Commands.LoadCustomize);
		ui.DeRegisterHandler(this, Commands.LoadStore);
		ui.DeRegisterHandler(this, Commands.LoadMailbox);
		ui.DeRegisterHandler(this, Commands.LoadEnergy);
		ui.DeRegisterHandler(this, Commands.LoadTalentSelection);
		db.ItemEquip -= DataItemEquip;
		db.PVPFightSaved -= OnPVPFightSaved;

		base.Destroy ();
	}

	/// <summary>
	/// Step order matters here. Stats are built before hp is set to hpMax, the frames exist before
	/// SetFrameParameters and ArrangeFrames, the board is initialized before the entities get their
	/// battle references, and isReady is set last.
	/// </summary>
	private void build() {
		session = Session.GetInstance ();

		// build node
		node = session.currentMapLocation;
		if (node != null) {
			quest = node.quest;
		}

		// get current battle details
		battleDetails = session.getCurrentBattle();
											
		// PLAYER 

		CRIT_CHANCE_NPC = battleDetails.critRate;
		CRIT_POWER_NPC = battleDetails.critPower;

		left = new Player (db.PlayerData);
		left.name = "Player01";
		left.LoadAvatar();
		left.myAvatar.OnLoadComplete += OnLoadComplete;

		left.LoadPetAvatar ();
		left.petAvatar.OnLoadComplete += OnLoadComplete;

		left.myAvatar.facing = Vector3.right;
		left.petAvatar.facing = Vector3.right;

		Player.me = (Player)left;

		// NPC
		
		if (session.BattleType != BattleType.NPC) {
			// In PvP the opponent is a Player built from session.pvpOpp. Its level is capped at
			// 472 before it feeds the story lookup, the stat baseline and the requiredLevel of the
			// battle from GameData.GetPvPBattle.
			DBEntities.PlayerData opp = session.pvpOpp;

			opp.Level = Mathf.Min (opp.Level, 472);

			right = new Player(opp);
			right.level = opp.Level;
			
			// Only WORLDPVP counts as trophy PvP, which makes EndGame go through the server save.
			// Other non-NPC types take the FB name and use the local result frames.
			if (session.BattleType == BattleType.WORLDPVP) {
				isTrophyPVP = true;
				right.name = PVPNames.GetName(opp.Name1, opp.Name2, opp.Name3);

			} else {
				right.name = opp.FBData.FBName;
			}

			story = GameData.GetStoryByLevel (opp.Level);

			Solver.SetPvPStatBaseline((DBEntities.PlayerData)right.EntityData, right.level, story);

			// Replacing session.currentBattle here means VictoryRules and tutorialSteps come from
			// the PvP battle. battleDetails still holds the battle read earlier, with its crit
			// values and background.
			session.currentBattle = GameData.GetPvPBattle ();
			session.currentBattle.requiredLevel = opp.Level;

		} else {
			int npcID;
			// An NPC id of 0 in the battle data falls back to NPC 1.
			npcID = npcID = battleDetails.npcInfo [battleDetails.NPCIndex].ID;
			if (npcID == 0)
				npcID = 1;

			Debug.Log ("Trying to load NPCID: " + npcID + " Node: " + node.ID);

			DBEntities.NPCData npcData = db.GetNPCData (npcID);

			right = new NPC (npcData);

			right.name = npcData.name;
			right.level = battleDetails.requiredLevel;

			// A non-empty overrideName replaces the name from the NPC data.
			if (!string.IsNullOrEmpty(battleDetails.npcInfo [battleDetails.NPCIndex].overrideName)) {
				right.name = battleDetails.npcInfo [battleDetails.NPCIndex].overrideName;
			}

			right.resists = battleDetails.resists;

			story = session.currentMapLocation.story;

			// HardMode is static on Solver and is set before the NPC baseline is computed from the
			// battle and story.
			Solver.HardMode = ((Player)left).HardMode ();
			Solver.SetNPCStatBaseline ((NPC)right, battleDetails, story);
		}

		right.LoadAvatar();
		right.myAvatar.OnLoadComplete += OnLoadComplete;
		right.myAvatar.facing = Vector3.left;

		// NPC opponents load no pet. OnLoadComplete treats a null right.petAvatar as loaded.
		if (right is Player) {
			right.LoadPetAvatar();
			right.petAvatar.OnLoadComplete += OnLoadComplete;
			right.petAvatar.facing = Vector3.left;
		}

		// append BUFFS
		left.BuildAllStats();
		right.BuildAllStats();

		// set hp to max
		left.statsCurrent.hp = left.statsCurrent.hpMax;
		// hp starts at the hpMax that BuildAllStats just computed; setting it before BuildAllStats
		// would start the fight with stale values.
		right.statsCurrent.hp = right.statsCurrent.hpMax;

		// build layout
		layout = new LayoutGame ();
		layout.Init("GameLayout", this);

		// - Make a meshframe for gameboard
		gameboardGO = new GameObject ("Gameboard_wrapper");
		gameboardGO.transform.SetParent (sceneGO.transform);
		gameboard = new FrameGameBoard ();
		layout.gameBoard = gameboard;
	
		// - Make a custom meshframe for battle
		battleGO = new GameObject ("Battle_wrapper");
		battleGO.transform.SetParent (sceneGO.transform);
		battle = new FrameBattle ();
		layout.battle = battle;

		// - Make a meshframe for things related
		gameboardRelatives = new GameObject ("GameBoard_releatives");
		gameboardRelatives.transform.SetParent (sceneGO.transform);
		layout.gameboardRelatives = gameboardRelatives;
	
		// - Make a meshframe for background
		bgGO = new GameObject ("BG_wrapper");
		bgGO.transform.SetParent (sceneGO.transform);
		bg = new FrameGameBG ();

		// create BG prefab wrapper that the bg frame can dictate position to
		GameObject bgSprite = (GameObject)UnityEngine.Object.Instantiate (Resources.Load ("UI/UnityUIPrefabs/BG"));
		bgSprite.name = "BG";
		bgSprite.transform.SetParent (bgGO.transform);
		bgSprite.transform.localPosition = new Vector3 (0, -2.4f, 1);
		bgSprite.transform.localScale = new Vector3 (25, 15, 1);

		// Assign the meshframes to the layout manager
		layout.bg = bg;

		// Call explicitly after all the frames exist
		layout.SetFrameParameters (7, 6);	// width, height
		
		// loads the background associated to this battle
		bg.prefabURL = battleDetails.backgroundPrefab;

		// initalizes the backgrounds pixel positions according to their offset percentages
		bg.Init ("GameBG", this, bgGO);

		gameboard.relatives = gameboardRelatives;
		gameboard.Init ("Gameboard", this, gameboardGO);

		left.setBattleReferences (gameboard, right);
		right.setBattleReferences (gameboard, left);

		VictoryRules = session.currentBattle.VictoryRules;

		// Battles without their own rules get two greedy defaults: defeat when player hp equals 0,
		// and victory when enemy hp equals 0. Either one alone ends the game.
		if(VictoryRules == null) {
			VictoryRules = new List<AIRule>();

			AIRule rule = new AIRule();
			AITest test = new AITest();
			test.field = "player hp";
			test.test = "=";
			test.value = "0";
			test.valueType = "int";
			rule.greedy = true;
			rule.tests = new AITest[] { test };
			rule.action = "defeat";
			VictoryRules.Add(rule);

			rule = new AIRule();
			test = new AITest();
			test.field = "enemy hp";
			test.test = "=";
			test.value = "0";
			test.valueType = "int";
			rule.greedy = true;
			rule.tests = new AITest[] { test };
			rule.action = "victory";
			VictoryRules.Add(rule);
		}
	

		battle.Init ("Battle", this, battleGO);
		battle.SetEntities (left, right);

		if (session.currentBattle.tutorialSteps != null && session.currentBattle.tutorialSteps.Length > 0) {
			gameboard.SetTutorialSteps(session.currentBattle.tutorialSteps);
		}

		// this cannot be put into loadUI or it will not have access to the built pixel dimensions of the frames
		layout.ArrangeFrames();

		// SOLVERS
		solver = new Solver(battle, gameboard);

		sceneGO = GameObject.Find ("scene");
		sceneGO.transform.localPosition = new Vector3 (0, 0, 2);

		// The board stays non-interactive until Update handles the InteractionLockoutExpired event
		// queued by OnLoadComplete.
		gameboard.isInteractive = false;

		isReady = true;
		
	}

	/// <summary>
	/// Called once per avatar that finishes loading. Only a call that finds the player avatar, the
	/// player pet, the opponent avatar and any opponent pet all loaded queues the 0.3 s lockout
	/// expiry.
	/// </summary>
	private void OnLoadComplete(Avatar avt) {
		if (left.myAvatar.IsLoaded && left.petAvatar.IsLoaded && right.myAvatar.IsLoaded) {
			// add 0.3s delay to postpone interaction so that the avatars have time to look in the correct direction
			if(right.petAvatar == null || right.petAvatar.IsLoaded) {
				sequencer.Add(new SequencedEvent(SEventTypes.InteractionLockoutExpired, 0.3f)) ;
			}
		} 
	}

	// Handle Commands
	public override void Handle(Command c) {
		switch (c.type) {
		case Commands.GemSelectionValid :
			handlePlayerTurn((CommandGemSelection)c);
			break;
		case Commands.PlayerAnimationComplete :
			break;
		case Commands.CleanupBattle :
			battle.Destroy();
			gameboard.Destroy ();
			GameObject.Destroy(bgGO);
			break;
		// Queues GameEnd only while the game is over and the ending has not started. Once the
		// GameEnd event sets isSuspended, later completions add nothing.
		case Commands.AnimationsComplete :
			// IF GAME IS OVER
			if (isGameOver && !isSuspended) {
				Debug.Log("===========GAME OVER - SETTING UP FINAL SEEVENT================");
				sequencer.Add(new SequencedEvent(SEventTypes.GameEnd, 0.5f));
			}
			break;
		case Commands.AdvanceGame :
			// Sends the board a new AdvanceGame command with this scene as sender, instead of
			// passing c on.
			Command ccc = new Command(this);
			ccc.type = Commands.AdvanceGame;
			gameboard.Handle(ccc);
			break;
		case Commands.GameEndPress :
			sceneManager.Load(SceneTypes.Map);
			break;
		case Commands.GamePhotoOp :
			ui.LoadFramePhoto();
			break;
		case Commands.FreezeGems : 
			handleFreezeGems((CommandGemFreeze)c);
			break;
		case Commands.UnfreezeGems :
			handleUnfreezeGems((CommandGemUnfreeze)c);
			break;
		case Commands.GameReplay :
			sceneManager.Load(SceneTypes.Game);
			break;
		case Commands.LoadFrameReward :
			ui.LoadFrameReward();
			break;
		default :
			base.Handle(c);
			break;
		}
	}




	/// <summary>
	/// Equipping a pet reloads the pet texture for the player's gender. Any other slot reloads the
	/// whole player avatar, if it exists.
	/// </summary>
	private void DataItemEquip(DBEntities.Item item) {
		if (item.Slot == DBEntities.EquipSlots.Pet) {
			left.petAvatar.Load (AssetPath.GetItemTexture (item, left.getEntityData ().Gender), 3);
		} else {
			if(left != null && left.myAvatar != null) {
				left.myAvatar.Reload ();
			}
		}
	}

	private void handlePlayerTurn(CommandGemSelection c) {
		TURN_CURRENT++;

		// The results are queued for animation before any rule is checked, so the final turn still
		// plays out before GameEnd.
		SolverResultSeries data = solver.SolveTurn(left, right, (CommandGemSelection)c);

		battle.QueueResults(data);
		int wins = 0;
		int starGiven = 0;
		int defeats = 0;
		int yesTestCount = 0;
		int noTestCount = 0;
		int greedyWins = 0;
		int greedyDefeat = 0;

		// run through all tests to see if the state of the game allows for the game to end
		foreach (AIRule rule in VictoryRules) {
			// handle test
			if (DefinedTests.handleTest (rule, left, right, gameboard)) {
				switch (rule.action) {
				case "star":
					starGiven++;
					break;
				case "victory":
					wins++;
					if (rule.greedy) {
						greedyWins++;
					}
					break;
				case "defeat":
					defeats++;
					if (rule.greedy)
						greedyDefeat++;
					break;
				}
			} else {
				switch (rule.action) {
				case "victory":
					yesTestCount++;
					break;
				case "defeat":
					noTestCount++;
					break;
				}
			}
		}

		// A defeat ends the game when any greedy defeat rule passed, or when at least one defeat
		// rule passed and none failed; victory uses the same test. For example, two non-greedy
		// victory rules where only one passes give wins = 1 and yesTestCount = 1, so play
		// continues. Star rules are only counted.
		if (greedyDefeat > 0 || (noTestCount == 0 && defeats > 0)) {
			isGameOver = true;
		}

		// This is checked after defeat, so a turn that meets both sets win and takes the victory
		// path.
		if (greedyWins > 0 || (yesTestCount == 0 && wins > 0)) {
			isGameOver = true;
			win = true;
		}

		if (isGameOver) {
			gameboard.isGameOver = true;
			gameboard.isGameWin = win;

			if (win) {
				battle.QueueVictoryDance(left);
				// The gem animation gets battle.currentAnimationStartTime minus the current real
				// time, along with the player avatar's position.
				gameboard.AnimateGemsVictory(battle.currentAnimationStartTime - Time.realtimeSinceStartup, left.myAvatar.transform.position);
			}

			gameMenu.Destroy();
		}
	}

	private void handleFreezeGems(CommandGemFreeze c) {
		Debug.Log("SceneGame > Freeze gems ");
		gameboard.FreezeCellsByType(c.gemType);
	}

	private void handleUnfreezeGems(CommandGemUnfreeze c) {
		gameboard.UnfreezeCellsByType (c.gemType);
	}

	/*
	 rand(0.8 - 1.2) * GoldXP of Level
	 */
	public int goldReward() {
		// PvP pays by the lower of the player's and the opponent's level; for example, player 10
		// against opponent 25 uses level 10. NPC battles use battleDetails.requiredLevel. Each
		// call rolls a new factor between 0.8 and 1.2, so two calls give different amounts.
		if (session.BattleType != BattleType.NPC) {
			int opplvl = session.pvpOpp.Level;
			opplvl = Mathf.Min(db.PlayerData.Level, session.pvpOpp.Level);


			return (int)(GameData.GetGoldXPByLevel (opplvl) * UnityEngine.Random.RandomRange (0.8f, 1.2f));
		}

		return (int)(GameData.GetGoldXPByLevel (battleDetails.requiredLevel) * UnityEngine.Random.Range (0.8f, 1.2f));
	}

	// EVENT LOOP

	public override void Update() {
		base.Update();
		
		// Before isReady is set, every frame after the first 0.1 s of real time calls build.
		if (isReady) {
			// check for sequenced events
			LinkedList<SequencedEvent> events = sequencer.GetCurrentEvents();
			// Due events are taken off the front one at a time until the list is empty, so events
			// that fall due together are all handled in this frame.
			while (events.Count > 0) {
				SequencedEvent evt = events.First.Value;
				events.RemoveFirst();

				switch (evt.type) {
				case SEventTypes.InteractionLockoutExpired :
					gameboard.Handle(new Command(Commands.MakeBoardInteractive, this));

					// The tip appears only when the battle has helper text and the node's quest
					// value is 0.
					if(!String.IsNullOrEmpty(battleDetails.helper) && this.quest != null && this.quest.GetQuestValue() == 0) {
						FrameHelperBattle.ShowText("Game Tip", battleDetails.helper);
					}
					break;
				case SEventTypes.GameEnd :
					// Setting isSuspended stops board input and any further GameEnd queuing before
					// EndGame runs.
					isSuspended = true;

					gameboard.wrapper.SetActive(false);
					EndGame();
					break;
				}
			}
			// Input reaches the board only while the scene is not suspended and no UI has focus.
			// Positions are divided by the screen size; for example, x = 540 on a 1080-pixel-wide
			// screen gives 0.5. Releasing outside the board during a selection still ends it, with
			// Vector3.zero as the point.
			if (!isSuspended && !ui.IsUIFocused) {
				pointerPosPx = InputManager.Position();
				pointerPos.x = pointerPosPx.x / Screen.width;
				pointerPos.y = pointerPosPx.y / Screen.height;
				if(gameboard.ContainsPoint(pointerPos)) {
					if(InputManager.Down()) {
						gameboard.HandlePointerDown(pointerPos);
					}
					if(InputManager.Up()) {
						gameboard.HandlePointerUp(pointerPos);
					}
					if(InputManager.DownHold()) {
						gameboard.HandlePointerPosition(pointerPos);
					}
				} else if (InputManager.Up() && gameboard.isSelecting) {
					gameboard.HandlePointerUp(Vector3.zero);
				}
			}
			gameboard.Update();
			battle.Update();

		} else if (Time.realtimeSinceStartup > 0.1f) {
			// This code assumes all assets are already pre loaded

			// load out BG & Board 
			build();

		}
	}



	public override void OnBack() {
		sceneManager.Load (SceneTypes.Map);
	}

	public Avatar getAvatar(bool isPlayer=true) {
		if (isPlayer) {
			return left.myAvatar;
		} else {
			return right.myAvatar;
		}
	}

	private void EndGame() {
		// Trophy PvP saves the result to the server and waits for OnPVPFightSaved. Other battles
		// show a local frame; a defeat pays 15% of a new goldReward roll, rounded, so 100 gives
		// 15.
		if (isTrophyPVP) {
			Helper.ShowBusy ("Connecting to server...");
			db.SavePVPFight (session.pvpOpp.ID, win);

		} else {
			if(win) {
				ui.LoadFrameVictory(goldReward());
			} else {
				ui.LoadFrameDefeat((int)Math.Round(goldReward()*0.15));
			}
		}
	}

	private void OnPVPFightSaved(DBResponsePVPSaveFight response) {
		// If the save fails, the confirm dialog passes the choice to OnPVPError.
		if (response.Status) {
			Helper.Close ();

			if (win) {
				ui.LoadFramePVPVictory (response.Trophies);
			} else {
				ui.LoadFramePVPDefeat ();
			}
		} else {
			Helper.ShowConfirm ("PVP Fight Result", "Error: "+response.Message, "Retry", "Close", OnPVPError);
		}
	}

	void OnContinue(bool confirmed) {
		Helper.Close ();
		sceneManager.Load (SceneTypes.Map);
	}

	void OnPVPError(bool confirmed) {
		// A confirmed choice sends the same fight again with the stored win flag, so the outcome
		// cannot change between attempts. Otherwise it returns to the map.
		if (confirmed) {
			Helper.ShowBusy ("Connecting to server...");
			db.SavePVPFight (session.pvpOpp.ID, win);
		} else {
			Helper.Close ();
			sceneManager.Load (SceneTypes.Map);
		}
	}


}
