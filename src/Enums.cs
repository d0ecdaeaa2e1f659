// The game's enums. Where a number is read from data (JSON templates, game data, store records,
// scenes) the value is written out and must match that data.

/// <summary>
/// Undefined (0) is no gem. Weapon, Magic, Pet and Potion are 2..5 (SpellTemplate.IsPlayerSpell).
/// </summary>
public enum GemTypes
{
	Undefined = 0,
	Stone = 1,
	Weapon = 2,
	Magic = 3,
	Pet = 4,
	Potion = 5,
	SolidStone = 6,
	Critical = 7,
	Bomb = 8,
	Heal = 9,
	Win = 10,
	Quest = 11,
	OutOfBounds = 12
}

public enum GemSubTypes { Undefined = 0 }

public enum GemDropBehaviors { Hold, Pool }

public enum GameBoardTypes { STANDARD_BATTLE_BOARD }

public enum CellAttackResults { Undefined, Hit, Kill }

public enum AnimationRules { Undefined, Loop, Oneshot, Kill, Hide, Wait }

public enum TrackType { SFX = 0, MUSIC = 1, LOOP = 2 }

public enum SceneTypes { Login = 0, Map = 1, Game = 2, CutScene = 3 }

public enum Commands
{
	AdvanceGame, AnimationsComplete, CleanupBattle, CutSceneEnd, CutSceneEvent, Enable, FreezeGems,
	GameEndPress, GamePhotoOp, GameReplay, GemSelectionValid, LoadCustomize, LoadEnergy,
	LoadFrameReward, LoadFrameUpgrade, LoadInventory, LoadMailbox, LoadOption, LoadScene, LoadShop,
	LoadShopSelection, LoadStore, LoadTalentSelection, MakeBoardInteractive, MapClick, MapClickClose,
	MapClickCutscene, MapClickThrough, OnCharacterCreate, OnClick, OnSceneLoginContinue,
	PlayerAnimationComplete, RefreshMap, SceneBack, ShopItemBuy, UnfreezeGems
}

public enum SEventTypes
{
	AnimationOnly, BattleAnimationComplete, BattleAnimationTimescaleReset, CombatEvent, EffectApply,
	GameBoardDeferredGenerate, GameBoardScan, GameEnd, InteractionLockoutExpired,
	PlayerAnimationComplete, Tick
}

/// <summary>
/// The player's spell types are 1..4 (SpellTemplate.IsPlayerSpell), in gem order.
/// </summary>
public enum SpellTypes
{
	Board = 0,
	Player_Weapon = 1,
	Player_Magic = 2,
	Player_Pet = 3,
	Player_Potion = 4,
	NPC_Physical = 5,
	NPC_Magical = 6,
	NPC_Special = 7
}

/// <summary>
/// How a spell effect prefab is placed: on the target (ENEMY) or sent from the caster (SHOT).
/// </summary>
public enum SpellType { ENEMY = 0, SHOT = 1 }

/// <summary>
/// 0 (absent in the data) is no side effect.
/// </summary>
public enum SideEffects { FreezePet = 1 }

public enum STEffectTargets { Caster = 0, TargetAnyHostile = 1 }

public enum EffectTypes { Buff = 0, Debuff = 1, DoT = 2, HoT = 3, Shield = 4 }

/// <summary>
/// 0 (absent in the data) is no status.
/// </summary>
public enum Statuses { Stunned = 1 }

public enum CombatPhases { }

public enum ResultEventTypes { BoardDamage, Damage, Heal, DoT, HoT }

/// <summary>
/// Item (0) is what a reward is when the data gives no type.
/// </summary>
public enum RewardItemType { Item = 0, Gold = 1, SpellTemplate = 2, Talent = 3 }

/// <summary>
/// In StatReward's order: 0 weapon, 1 magic, 2 potion, 3 pet, 4 hp.
/// </summary>
public enum CoreStats { Weapon = 0, Magic = 1, Potion = 2, Pet = 3, HP = 4 }

/// <summary>
/// The player's side of the board is the left.
/// </summary>
public enum BoardSide { Left = 0, Right = 1, Player = Left }

/// <summary>
/// A message prints when its level is at least Say.verbosity.
/// </summary>
public enum SayVerbosity { Debugging = 0 }

public enum EntityType { NPC = 0, Player = 1 }

/// <summary>
/// 0 (absent in the data) is an animation of the character itself.
/// </summary>
public enum AnimationOwners { Pet = 1 }

/// <summary>
/// NPC (0) is the battle of a new session: a quest battle.
/// </summary>
public enum BattleType { NPC = 0, FRIENDPVP = 1, WORLDPVP = 2 }

public enum Difficulties { }

public enum Gender { Male, Female }

public enum MapObjectTypes
{
	Undefined, Node, Path, Boss, Town, Shop, Story, GlobalProps, Spine, Backgrounds, BackgroundsX, Prop
}

public enum MapInfoType { Quest = 0, Boss = 1, Shop = 2 }

public enum MapRefreshType { Default, Facebook, Facebook_Friends, PositioningRefresh, QuestSave, Reward }

public enum MapEventType { Tween, StateChange, SpineAnimate }

public enum FBFriendType { FRIEND }

public enum DevicesTypes { }

public enum DeviceOS { }

/// <summary>
/// CutScene.playState: -1 (the default) never plays by itself; LAUNCH_ONCE is the intro, played when
/// an unlocked quest that is not turned in is entered; FINISH_QUEST is the ending, played after the
/// quest is turned in. FrameQuest's replay buttons follow this order.
/// </summary>
public enum CutScenePlayState { LAUNCH_ONCE = 0, FINISH_QUEST = 1 }

namespace SydeTia
{
	public enum ApiErrorCode { }
}
