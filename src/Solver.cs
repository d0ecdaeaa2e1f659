/*
 * Resolves one combat turn between a player and an NPC from a gem selection, and holds static
 * helpers that size NPC, PvP and practice stats and hand out stat rewards. SolveTurn runs a fixed
 * pipeline. The player's damage is built from stat, variance, selection, crit, slime and talent
 * modifiers, then reduced by defense and resist. Spell effects and player-side ticks follow, then
 * the NPC's action with its freeze, lava and board side effects, then NPC-side ticks and effect
 * decay. Each step adds a SolverResult to one SolverResultSeries for the UI, and the series is
 * also kept in history. The constructor resets a static shuffled deck of stat types, which the
 * reward methods draw from one point at a time.
 */
using UnityEngine;
using System.Collections.Generic;
using DBEntities;

/// <summary>
/// Keeps per-battle state across turns: the recent gem selections, the Master of Strategy streak
/// and the freeze and lava countdowns.
/// </summary>
public class Solver
{
	private Battle battleDetails;
	private FrameBattle battle;
	private FrameGameBoard gameBoard;

	/// <summary>
	/// Most recent selection first; SolveTurn pushes the current gem before any talent checks and
	/// trims the list to selectionHistoryMaxDepth.
	/// </summary>
	private LinkedList<GemTypes> selectionHistory = new LinkedList<GemTypes>();
	private int selectionHistoryMaxDepth = 200;

	/// <summary>
	/// Added once per streak step, so a third qualifying Master of Strategy turn in a row adds 0.3
	/// to selectionMod.
	/// </summary>
	private float universalistBonus = 0.1f;
	private float strategistBonus = 0.1f;
	private float tetraBonus = 0.3f;

	/// <summary>
	/// Counts down once per turn in which the NPC acts; when it is already 0 the freeze gem is
	/// frozen and the count reloads from the battle's freezeCooldown.
	/// </summary>
	private int freezeCooldown; //current turns until freeze activates
	private int lavaCooldown; //current turns until lava activates

	/// <summary>
	/// Running totals for the battle, plus every SolverResultSeries that SolveTurn returns.
	/// </summary>
	public HistoryCombat history;

	private int universalistCount;
	private int strategistCount;
	private int tetraCount;

	/// <summary>
	/// The current battle is read from Session, so a battle must be selected there before the
	/// Solver is built. Building a Solver also replaces the static stat-reward deck, index and
	/// counter, and the static reward methods need that deck to be non-null.
	/// </summary>
	public Solver (FrameBattle battle, FrameGameBoard gameboard)
	{
		this.battle = battle;
		battleDetails = Session.GetInstance().getCurrentBattle();
		lavaCooldown = battleDetails.lavaIn;
		freezeCooldown = battleDetails.freezeIn;
		gameBoard = gameboard;
		history = new HistoryCombat();

		// 500 entries: 100 of each of the five core stats, shuffled.
		statRewards = generateStatsArray(500);
		statRewardIndex = 0;
		statRewardCounter = new StatTotalCounter();

	}

	/// <summary>
	/// Applies the player's move and the NPC's reply in one call and mutates both entities' HP,
	/// effects and stats. The returned series lists, in order, what the UI should animate.
	/// </summary>
	public SolverResultSeries SolveTurn(Entity _left, Entity _right, CommandGemSelection c)
	{
		// Read before the push below, so talent checks compare this selection with the previous
		// turn's.
		GemTypes lastSelection = selectionHistory.Count > 0 ? selectionHistory.First.Value : GemTypes.Undefined;
		selectionHistory.AddFirst(c.selectionType);
		if (selectionHistory.Count > selectionHistoryMaxDepth) {
			selectionHistory.RemoveLast();
		}

		// The left entity is expected to be a Player; for any other type the cast gives null and
		// the calls that follow need it non-null.
		Player left = _left as Player;
		Entity right = _right;
		
		SolverResultSeries res = new SolverResultSeries(); //data packet that contains the results of the solver. passed to UI for display/animation

		res.c = c;

		//declare out here for debugging purposes
		float baseStrength = 0f;
		float damage = 0f; 
		float selectionMod = 0f;
		float critMod = 0f;
		float talentMod = 0f;
		float slimeMod = 0f;

		left.HPModReset();
		right.HPModReset();

		//========================================================================================
		//Step 0: Board
		//========================================================================================
		if (c.isBoardDamage)
		{
			//setup item in history for board
			SolverResult srPlayerDamage = new SolverResult();
			srPlayerDamage.isBoardDamage = true;
			// Board damage is a share of the player's max HP, for example base 0.5 with hpMax 1000
			// gives round(0.5 × 1000 × 0.2) = 100. It is only recorded in the result here; no HP
			// is changed.
			int boardDamage = (int) Mathf.Round(c.boardDamageBase * left.statsCurrent.hpMax * 0.2f);
			srPlayerDamage.target = left;
			srPlayerDamage.targetA = left.myAvatar;
			srPlayerDamage.eventType = ResultEventTypes.BoardDamage;
			srPlayerDamage.damage = boardDamage;
			srPlayerDamage.spellType = SpellTypes.Board;
			res.boardDamagePlayer = srPlayerDamage;
		}

		SolverResult srPlayerAct = new SolverResult();
		srPlayerAct.isAction = true;
		Spell spell = left.GetSpellCast(c);

		//handle freeze
		if (c.selectionType == GemTypes.Potion)
		{
			// A potion selection asks the board to thaw the battle's freeze gem type, but only if
			// that type is frozen right now.
			if(gameBoard.IsTypeFrozen(battleDetails.freezeGem))
			{
				srPlayerAct.unfreezeGemTypes.Add(battleDetails.freezeGem);
			}
		}

		SpellTemplate spellTemplate = spell.template;
		float spellBase = 0f;
		float selectionStrength = 0f;
		
		//==========================================================
		//Step 1: Damage Numbers
		//==========================================================
		
		srPlayerAct.spell = spell;
		srPlayerAct.eventType = ResultEventTypes.Damage;
		srPlayerAct.spellType = spellTemplate.spellType;

		if (c.selectionType == GemTypes.Weapon)
		{
			selectionStrength = left.statsCurrent.weapon;
		}
		
		else if (c.selectionType == GemTypes.Magic)
		{
			selectionStrength = left.statsCurrent.magic;
		}
		else if (c.selectionType == GemTypes.Pet)
		{
			selectionStrength = left.statsCurrent.pet;
		}
		else if (c.selectionType == GemTypes.Potion)
		{
			selectionStrength = left.statsCurrent.potion;
		}
		else
		{	//if we ended up here, we have a PERFECT gem, so take the max value.
			// Perfect and any other type take the highest of the four stats, so a perfect gem
			// always uses the player's best stat.
			selectionStrength = Mathf.Max(Mathf.Max(left.statsCurrent.weapon,left.statsCurrent.magic),Mathf.Max(left.statsCurrent.pet,left.statsCurrent.potion));
		}

		//randomize within the range
		float variance = SceneGame.PLUS_MINUS_PLAYER;
		float varianceMidpoint = 1f - variance;
		// Scales strength uniformly within ±variance, for example variance 0.1 on strength 100
		// gives a value from 90 up to 110.
		selectionStrength = (varianceMidpoint * selectionStrength + Random.value * variance * 2f * selectionStrength);
		
		// Each gem beyond MIN_BONUS_SIZE adds 0.15, so a selection two gems over gives 1.3.
		selectionMod = 1f + (Mathf.Max(c.selectionSize - SceneGame.MIN_BONUS_SIZE,0) * 0.15f); //if you use a large gem, +15% attack
		switch (spell.template.damageModel)
		{
		case "ScalingLow" :
			break;
		case "ScalingHigh" :
			// ScalingHigh replaces the default bonus, counting only gems beyond six at 0.2 each:
			// an 8-gem selection gives 1.4.
			selectionMod = 1f + (Mathf.Max(c.selectionSize-6,0)* 0.2f); //if you use a large gem, +20% attack
			break;
		case "Vorpal" :
			break;
		}

		if (c.isPerfect)
		{
			// Added, not multiplied, so it stacks with the size bonus: 1.3 becomes 1.63.
			selectionMod += 0.33f; //if you use a PERFECT gem, +33% attack
		}
		
		//check for talent triggers
		if (selectionHistory.Count > 0) {
			//Master Universalist
			if(left.CanTriggerTalent("Master of Strategy"))
			{
				// The streak continues only when the type changed and the selection is larger than
				// MIN_BONUS_SIZE; otherwise it resets to zero, and a reset turn gets no bonus.
				if (c.selectionType != lastSelection && c.selectionSize > SceneGame.MIN_BONUS_SIZE)
				{
					universalistCount++;
					selectionMod += universalistBonus * universalistCount;
					history.talentUseTotal ++;
				}
				else
				{
					universalistCount = 0;
				}
			}

			//Combo Master
			if (left.CanTriggerTalent("Combo Master"))
			{
				// The streak is stored on the Talent object (intA), so it persists across turns.
				// Each repeat of the previous type adds 0.2 × streak, so the second repeat in a
				// row adds 0.4.
				Talent t = left.GetTalent("Combo Master");
				if (lastSelection == c.selectionType)
				{
					t.intA++;
					selectionMod += t.intA * 0.2f;
					history.talentUseTotal ++;
				}
				else
				{
					t.intA = 0;
				}
			}

			//Tetraphobia
			if (selectionHistory.Count > 3 && left.CanTriggerTalent("Tetraphobia"))
			{
				// Looks at the newest four selections, the current one included, and sets one bit
				// per basic gem type. Perfect or other types add no bit.
				LinkedListNode<GemTypes> node = selectionHistory.First;
				int n = 0;
				for (int i = 0; i < 4; i ++)
				{
					switch (node.Value)
					{
					case GemTypes.Weapon : n |= 1; break;
					case GemTypes.Magic : n |= 2; break;
					case GemTypes.Pet : n |= 4; break;
					case GemTypes.Potion : n |= 8; break;
					}
					node = node.Next;
				}
				Debug.Log ("Testing for tetraphobia, n=" + n);
				// 15 means all four bits are set, which needs weapon, magic, pet and potion each
				// exactly once in the last four turns.
				if (n == 15)
				{
					selectionMod += 2.7f; //for real 
					Debug.Log ("tetraphobia bonus of " + selectionMod);
					history.talentUseTotal ++;
				}
			}
		}

		//apply all modifiers
		critMod = 1f;
		if (c.isCritSpecial)
		{
			// Crit only comes from the command; for example critPower 2 gives critMod 1 + 2 ×
			// CRIT_POWER_PER_SIDE.
			critMod += c.critPower * SceneGame.CRIT_POWER_PER_SIDE; //player gets full crit bonus (but at lower odds of occurring)
			srPlayerAct.isCritical = true;
			history.critTotal++;
			history.critPowerTotal += critMod;
		}
		// 20 slimes give 0.8, and 100 or more give 0, which zeroes the player's damage.
		slimeMod = Mathf.Clamp01(1f - gameBoard.slimesCurrent * 0.01f); //1% decrease in damage done per slime on the board
		if (slimeMod < 1)
		{
			srPlayerAct.isSlimeNerfed = true;
		}
		baseStrength = selectionStrength;
		// All modifiers multiply together here. The talents below then rescale this value, and
		// defense and resist are applied last.
		damage = (selectionStrength * spellTemplate.damageTuning * selectionMod * critMod * left.statsCurrent.offense * slimeMod);


		if (Main.DEBUG_MODE && Input.GetKey(KeyCode.Space))//fun damage
		{
			damage *= 20f;
		}

		//scale damage on special models
		switch (spellTemplate.damageModel)
		{
		// Heal spells heal the caster for the full amount, then deal half of it as damage.
		case "Heal" :
			float healed = damage;
			left.HPMod(healed);
			damage *= 0.5f;
			history.totalPlayerHealingDone += healed;
			SolverResult srPlayerHeal = new SolverResult();
			srPlayerHeal.caster = left;
			srPlayerHeal.casterA = left.myAvatar;
			srPlayerHeal.target = left;
			srPlayerHeal.targetA = left.myAvatar;
			srPlayerHeal.damage = Mathf.RoundToInt(healed);
			srPlayerHeal.eventType = ResultEventTypes.Heal;
			srPlayerHeal.targetHPSnapshot = left.GetHPEstimated();
			res.playerHealSelf.Add(srPlayerHeal);
			break;
		// HealOnly still computes 75% as damage, but suppressNPCReaction keeps it off the NPC's HP
		// and out of the damage total. That value is still passed to the spell's effects.
		case "HealOnly" :
			float healedF = damage;
			left.HPMod(healedF);
			damage *= 0.75f;
			history.totalPlayerHealingDone += healedF;
			SolverResult srPlayerHealF = new SolverResult();
			srPlayerHealF.caster = left;
			srPlayerHealF.casterA = left.myAvatar;
			srPlayerHealF.target = left;
			srPlayerHealF.targetA = left.myAvatar;
			srPlayerHealF.damage = Mathf.RoundToInt(healedF);
			srPlayerHealF.eventType = ResultEventTypes.Heal;
			srPlayerHealF.targetHPSnapshot = left.GetHPEstimated();
			res.playerHealSelf.Add(srPlayerHealF);
			srPlayerAct.suppressNPCReaction = true;
			break;
		}

		//===============================
		//check for talent use
		if (left.CanTriggerTalent("Overkill"))
		{
			history.talentUseTotal++;
			// Replaces, rather than scales, the damage with a value from 74999.25 up to just under
			// 124998.75. The talents that follow still multiply it.
			damage = 99999f * (0.75f + Random.value * 0.5f);
		}

		if (left.CanTriggerTalent("Vampire Strike") && c.selectionType == GemTypes.Weapon)
		{
			if (c.selectionType == GemTypes.Weapon){
				// Heals 30% of the damage as it stands now, before defense and resist.
				float healed = damage * 0.30f;
				left.HPMod(healed);
				history.totalPlayerHealingDone += healed;
				history.talentUseTotal ++;
				SolverResult r1 = new SolverResult();
				r1.caster = left;
				r1.casterA = left.myAvatar;
				r1.target = left;
				r1.targetA = left.myAvatar;
				r1.damage = Mathf.RoundToInt(healed);
				r1.eventType = ResultEventTypes.Heal;
				res.playerHealSelf.Add(r1);
			}
		}

		if (left.CanTriggerTalent("Arcanist"))
		{
			if (c.selectionType == GemTypes.Magic)
			{
				// Fires on every magic crit and on half of the other magic hits.
				if (srPlayerAct.isCritical || Random.value > 0.5f)
				{
					history.talentUseTotal ++;
					if (srPlayerAct.isCritical)
					{
						// Turns the crit factor critMod into critMod + 0.7. For example, critMod
						// 1.5 becomes an overall 2.2.
						damage *= (critMod + 0.7f) / critMod;
					}
					else
					{
						// A non-crit trigger counts as a crit of power 0.75 in history.
						damage *= 1.75f;
						history.critTotal ++;
						history.critPowerTotal += 0.75f;
					}
					srPlayerAct.isCritical = true; //weird hack: now shows as crit even though it wasn't!
				}
			}
		}

		if (left.CanTriggerTalent("Beast Master"))
		{
			if (c.selectionType == GemTypes.Pet)
			{
				damage *= 1.2f;
				history.talentUseTotal ++;
			}
		}

		if (left.CanTriggerTalent("Double Attack"))
		{
			if (c.selectionType == GemTypes.Weapon)
			{
				// A second hit equal to the main damage so far. It goes through defense but not
				// resist, and it lands on the NPC at once, ahead of the main hit.
				float val = damage;
				ApplyDefense(right,ref val);
				right.HPMod(-val);
				history.totalPlayerDamageDone += val;
				history.talentUseTotal ++;
				SolverResult r1 = new SolverResult();
				r1.caster = left;
				r1.casterA = left.myAvatar;
				r1.target = right;
				r1.targetA = right.myAvatar;
				r1.damage = Mathf.RoundToInt(val);
				r1.eventType = ResultEventTypes.Damage;
				r1.spell = srPlayerAct.spell;
				r1.spellType = srPlayerAct.spellType;
				r1.isAction = true;
				res.playerActNPCEchoes.Add(r1);
			}
		}

		if (left.CanTriggerTalent("Arcane Feedback"))
		{
			if (c.selectionType == GemTypes.Magic)
			{
				// The Feedback effect's damage model is based on the post-defense value.
				float val = damage;
				ApplyDefense(right,ref val);
				history.talentUseTotal ++;
				STEffect e = new STEffect();
				e.effectName = "Feedback";
				e.target = STEffectTargets.TargetAnyHostile;
				playerApplyEffect(left,right,e,val,res);
			}
		}

		if (left.CanTriggerTalent("Weird Science"))
		{
			if (c.selectionType == GemTypes.Potion)
			{
				history.talentUseTotal ++;
				STEffect e = new STEffect();
				e.effectName = "Stunned";
				e.target = STEffectTargets.TargetAnyHostile;
				// Applied with 0 base damage. playerApplyEffect rebuilds the NPC's stats
				// immediately, before the Stunned check that decides whether the NPC acts.
				playerApplyEffect(left,right,e,0f,res);
			}
		}

		if (left.CanTriggerTalent("Weapon Master"))
		{
			if (c.selectionType == GemTypes.Weapon)
			{
				if (c.isPerfect)
				{
					history.talentUseTotal ++;
					// Perfect weapon hits get ×1.6. A crit also gets the same +0.7 widening of the
					// crit factor that Arcanist uses.
					damage *= 1.6f;
					if (srPlayerAct.isCritical)
					{
						damage *= (critMod + 0.7f) / critMod;
					}
				}
			}
		}

		if (left.CanTriggerTalent("Critical Bit"))
		{
			if (c.selectionType == GemTypes.Pet)
			{
				// Multiplies damage by a factor from 1.75 up to 2.25, and counts the boost in
				// history as crit power.
				float critBoost = 0.75f +  Random.value * 0.5f;
				damage *= (1f + critBoost);
				history.critTotal++;
				history.critPowerTotal += critBoost;
				srPlayerAct.isCritical = true; //weird hack: now shows as crit even though it wasn't!

				history.talentUseTotal ++;

			}
		}

		//================
		ApplyDefense(right,ref damage); //if the enemy has defense, lower damage

		// Resist is applied after defense. A resist above 1 makes damage negative, so the event
		// turns into a Heal and the HPMod(-damage) below raises the NPC's HP.
		damage = ApplyResist(right,srPlayerAct,damage,spellTemplate.spellType);

		srPlayerAct.damage = Mathf.RoundToInt(damage);
		if (srPlayerAct.damage < 0)
		{
			srPlayerAct.eventType = ResultEventTypes.Heal;
		} 

		if (!srPlayerAct.suppressNPCReaction)
		{
			right.HPMod(-damage);
		}

		srPlayerAct.targetHPSnapshot = right.GetHPEstimated();

		if (!srPlayerAct.suppressNPCReaction)
		{
			history.totalPlayerDamageDone += damage;
		}
		res.playerActNPC = srPlayerAct;

		//========================================================
		//Step 2: Effects
		//========================================================

		//if this spell has an effect, apply it
		List<STEffect> effects = new List<STEffect>();

		// Spell effects are given the final damage, after defense and resist, as their base.
		if (spellTemplate.effects != null && spellTemplate.effects.Length > 0)
		{
			effects.AddRange(spellTemplate.effects);
		}

		if (effects.Count > 0)
		{
			foreach (STEffect stEffect in effects)
			{
				playerApplyEffect(left,right,stEffect,damage,res);
			}
		}
		
		
		//========================================================
		//Step 3: Compute Effects
		//========================================================

		foreach (Effect effect in right.effects)
		{
			// NPC damage-over-time ticks land once per player turn, at full value with no defense,
			// and are credited to the player.
			if (effect.template.type == EffectTypes.DoT) {
				float val = effect.damage;
				right.HPMod(-val);
				history.totalPlayerDamageDone += val;
				SolverResult r1 = new SolverResult();
				r1.caster = left;
				r1.casterA = null;
				r1.target = right;
				r1.targetA = right.myAvatar;
				r1.effect = effect;
				r1.eventType = ResultEventTypes.DoT;
				res.effectHarmNPC.Add(r1);
			}
		}

		foreach (Effect effect in left.effects)
		{
			if (effect.template.type == EffectTypes.HoT) {
				float val = effect.damage;
				left.HPMod(val);
				history.totalPlayerHealingDone += val;
				SolverResult r1 = new SolverResult();
				r1.caster = left;
				r1.casterA = null;
				r1.target = left;
				r1.targetA = left.myAvatar;
				r1.effect = effect;
				r1.eventType = ResultEventTypes.HoT;
				res.effectHealPlayer.Add(r1);
			}
		}

		left.HPModSeal ();
		right.HPModSeal ();

		//If the NPC is not dead and has a spell to cast, attack!
		Spell A = null;
		// The assignment inside the condition runs only when the NPC is alive and not stunned. It
		// asks the AI for a spell, and a null spell skips the whole NPC phase, including the
		// freeze and lava countdowns.
		if (right.Dead() == false && !right.HasStatus(Statuses.Stunned) && (A = right.Act()) != null) //AI determines this spell
		{
			SolverResult srNPCAct = new SolverResult();
			srNPCAct.isAction = true;
			srNPCAct.spell = A;
			srNPCAct.eventType = ResultEventTypes.Damage;
			srNPCAct.spellType = A.template.spellType;
			float dmg = 0f;
			Debug.Log ("NPC attacking with " + A.template.name + " and damage model " + A.template.damageModel);
			switch (A.template.damageModel)
			{
			// Simple and unknown models both deal weapon × tuning × a roll from 0.8 up to 1.2. The
			// crit multiplier is used only when it is at least 1.
			case "NPC Simple" :
			default :
				dmg = right.statsCurrent.weapon * A.template.damageTuning; //get a base amount of damage
				dmg *= 0.8f + (Random.value * 0.4f); //+- 20% randomly
				if (Random.value <= SceneGame.CRIT_CHANCE_NPC && SceneGame.CRIT_POWER_NPC >= 1f) //CRIT!
				{
					dmg *= SceneGame.CRIT_POWER_NPC;
					srNPCAct.isCritical = true;
				}
				break;
			case "Freeze Pet Gems" :
				dmg = right.statsCurrent.weapon * A.template.damageTuning; //get a base amount of damage
				dmg *= 0.8f + (Random.value * 0.4f); //+- 20% randomly
				if (Random.value <= SceneGame.CRIT_CHANCE_NPC && SceneGame.CRIT_POWER_NPC >= 1f) //CRIT!
				{
					dmg *= SceneGame.CRIT_POWER_NPC;
					srNPCAct.isCritical = true;
				}
				Debug.Log ("Adding Freeze command");
				srNPCAct.freezeGemTypes.Add(GemTypes.Pet);
				break;
			case "Heal" :
				// The NPC was checked as alive before this switch, so this only matters if its HP
				// changed in between.
				if (right.Dead())
				{
					break;
				}
				dmg = right.statsCurrent.weapon * A.template.damageTuning; //get a base amount of damage
				float healed = dmg;
				right.HPMod(healed);
				dmg *= 0.5f;
				// The NPC's self-heal is added to the same healing total as the player's.
				history.totalPlayerHealingDone += healed;
				SolverResult srNPCHeal = new SolverResult();
				srNPCHeal.caster = right;
				srNPCHeal.casterA = right.myAvatar;
				srNPCHeal.target = right;
				srNPCHeal.targetA = right.myAvatar;
				srNPCHeal.damage = Mathf.RoundToInt(healed);
				srNPCHeal.eventType = ResultEventTypes.Heal;
				srNPCHeal.targetHPSnapshot = right.GetHPEstimated();
				res.npcHealSelf.Add(srNPCHeal);
				break;
			case "HealOnly" :
				if (right.Dead())
				{
					break;
				}
				dmg = right.statsCurrent.weapon * A.template.damageTuning; //get a base amount of damage
				float healedF = dmg;
				right.HPMod(healedF);
				dmg *= 0.75f;
				history.totalPlayerHealingDone += healedF;
				SolverResult srNPCHealF = new SolverResult();
				srNPCHealF.caster = right;
				srNPCHealF.casterA = right.myAvatar;
				srNPCHealF.target = right;
				srNPCHealF.targetA = right.myAvatar;
				srNPCHealF.damage = Mathf.RoundToInt(healedF);
				srNPCHealF.eventType = ResultEventTypes.Heal;
				srNPCHealF.targetHPSnapshot = right.GetHPEstimated();
				res.npcHealSelf.Add(srNPCHealF);
				srNPCAct.suppressNPCReaction = true;
				break;
			}
			

			//Freeze?
			if (battleDetails.isFreeze)
			{
				// Example: freezeIn 2 decrements on the first two NPC actions and freezes on the
				// third, then reloads to freezeCooldown.
				if (freezeCooldown > 0)
				{
					freezeCooldown--;
				}
				else
				{
					srNPCAct.freezeGemTypes.Add(battleDetails.freezeGem);
					freezeCooldown = battleDetails.freezeCooldown;
				}
			}

			//lava?
			if (battleDetails.isLava)
			{
				if (lavaCooldown > 0)
				{
					lavaCooldown--;
				}
				else
				{
					// Lava uses the same countdown pattern as freeze, but changes the board
					// directly instead of adding to the result.
					gameBoard.SetLavaHeight();
					lavaCooldown = battleDetails.lavaCooldown;
				}
			}

			//handle effects to the board
			if (A.template.aiBoardModel != null && A.template.aiBoardModel.Length > 0)
			{
				res.isAIModifyingBoard = true;
				gameBoard.HandleAIBoardChange(A.template.aiBoardModel);
			}

			if (left.CanTriggerTalent("Steel Skin"))
			{
				// Damage reductions apply in this order: Steel Skin, avoidance, then the
				// Unbreakable effect, which is based on the reduced value.
				dmg *= 0.8f;
			}


			//DEFENSES!
			float avoidance = left.statsCurrent.avoidance;
			if (left.CanTriggerTalent("Dodge"))
			{
				avoidance += 0.1f;
			}
			// A successful avoidance roll cuts damage by 30% rather than cancelling it. The Dodge
			// talent raises the chance by 0.1.
			if (Random.value <= avoidance)
			{
				dmg *= 0.7f;
			}

			if (left.CanTriggerTalent("Unbreakable"))
			{
				STEffect e = new STEffect();
				e.effectName = "Unbreakable";
				e.target = STEffectTargets.Caster;
				// The Unbreakable effect on the player gets 25% of the incoming damage (0.1 × 2.5)
				// as its base.
				playerApplyEffect(left,right,e,dmg*0.1f*2.5f,res);
			}

			if (A.template.damageModel != "Heal" && A.template.damageModel != "HealOnly")
			{
				// 20 slimes give 2.0, doubling the damage the player takes. The NPC's offense
				// multiplies after that; the player's defense is not used here.
				slimeMod = Mathf.Max(1f + gameBoard.slimesCurrent * 0.05f, 0f); //5% increase in damage received per slime on the board
				dmg *= slimeMod;
				dmg *= right.statsCurrent.offense; //well yeah growing strong makes you do more damage against him... key to good gameplay
				srNPCAct.damage = Mathf.RoundToInt(dmg);
				left.HPMod(-dmg);
				history.totalNPCDamageDone += dmg;
			}

			res.npcActPlayer = srNPCAct;
			
			//========================================================
			//Step 2NPC: HoT/DoT np
			//========================================================
			
			foreach (Effect effect in left.effects)
			{
				// Player damage-over-time ticks stop once the player is dead, so later ticks are
				// neither applied nor reported.
				if (effect.template.type == EffectTypes.DoT) {
					float val = effect.damage;
					left.HPMod(-val);
					history.totalNPCDamageDone += val;
					SolverResult r1 = new SolverResult();
					r1.caster = left;
					r1.casterA = null;
					r1.target = right;
					r1.targetA = right.myAvatar;
					r1.effect = effect;
					r1.eventType = ResultEventTypes.DoT;
					res.effectHarmPlayer.Add(r1);
				}
				if (left.Dead())
				{
					break;
				}
			}
			
			foreach (Effect effect in right.effects)
			{
				if (effect.template.type == EffectTypes.HoT) {
					float val = effect.damage;
					right.HPMod(val);
					SolverResult r1 = new SolverResult();
					r1.caster = right;
					r1.casterA = null;
					r1.target = right;
					r1.targetA = right.myAvatar;
					r1.effect = effect;
					r1.eventType = ResultEventTypes.HoT;
					res.effectHealNPC.Add(r1);
				}
			}

		}

		left.HPModSeal ();
		right.HPModSeal ();
		
		//========================================================
		//Step 3: Decay effects
		//========================================================

		for (int i = 0; i < left.effects.Count; i ++)
		{
			Effect effect = left.effects[i];
			if (effect.isTemporary)
			{
				// Player effects test the count before decrementing: an effect with 1 turn left
				// drops to 0 and is removed on the next turn.
				if (effect.turnsRemaining-- <= 0)
				{
					left.effects.RemoveAt(i);
					// Steps back after RemoveAt so the element that shifted into this slot is not
					// skipped.
					i--;
					res.playerRemove.Add(effect);
				}
			}
		}
		for (int i = 0; i < right.effects.Count; i ++)
		{
			Effect effect = right.effects[i];
			if (effect.isTemporary)
			{
				// NPC effects decrement first, so an effect with 1 turn left is removed on this
				// turn.
				if (--effect.turnsRemaining <= 0)
				{
					right.effects.RemoveAt(i);
					i--;
					res.npcRemove.Add(effect);
				}
			}
		}

		left.HPModSeal ();
		right.HPModSeal ();
		
		//BUILD: has been added to the avatars, so they are ready for the next get
		if (!left.Dead())
		{
			// Stats are rebuilt only for living entities, so the next turn sees any effects added
			// or removed during this one.
			left.BuildCurrentStats();
		}
		if (!right.Dead())
		{
			right.BuildCurrentStats();
		}
		history.allResultSeries.Add(res);
		return res;
	}

	/// <summary>
	/// Returns true only if every condition list on the STEffect is met. An empty or null list
	/// imposes nothing.
	/// </summary>
	private bool canApplySTEffect(Entity caster, Entity target,STEffect stEffect)
	{
		//check caster conditional stuff
		if (stEffect.casterHas != null && stEffect.casterHas.Length > 0)
		{
			// Each required name subtracts one per matching effect, so the check passes only when
			// the total number of matches equals the list length. For example, {A, B} passes with
			// effects A and B, and also with A, A.
			int count = stEffect.casterHas.Length;
			foreach (string effName in stEffect.casterHas)
			{
				foreach (Effect effOn in caster.effects)
				{
					if (effOn.template.name == effName)
					{
						count--;
					}
				}
			}
			if (count != 0)
			{
				return false;
			}
		}
		if (stEffect.casterHasNo != null && stEffect.casterHasNo.Length > 0)
		{
			foreach (string effName in stEffect.casterHasNo)
			{
				foreach (Effect effOn in caster.effects)
				{
					if (effOn.template.name == effName)
					{
						return false;
					}
				}
			}
		}

		//check target conditional stuff
		if (stEffect.targetHas != null && stEffect.targetHas.Length > 0)
		{
			int count = stEffect.targetHas.Length;
			foreach (string effName in stEffect.targetHas)
			{
				foreach (Effect effOn in target.effects)
				{
					if (effOn.template.name == effName)
					{
						count--;
					}
				}
			}
			if (count != 0)
			{
				return false;
			}
		}
		if (stEffect.targetHasNo != null && stEffect.targetHasNo.Length > 0)
		{
			foreach (string effName in stEffect.targetHasNo)
			{
				foreach (Effect effOn in target.effects)
				{
					if (effOn.template.name == effName)
					{
						return false;
					}
				}
			}
		}
		return true;
	}

	private void ApplyDefense(Entity target, ref float val)
	{
		// Negative defense amplifies damage without limit, so -0.2 gives ×1.2. Positive defense is
		// clamped, so 0.3 gives ×0.7 and 1 or more gives 0.
		val = (target.statsCurrent.defense < 0) ? val * (1f - target.statsCurrent.defense) : val * Mathf.Clamp01(1f - target.statsCurrent.defense);
	}
	
	/// <summary>
	/// Picks the target's resist for the spell's type; any other type gets 0. Resist of 1 or more
	/// flags the result immune, and resist between 0 and 1 flags it absorbed.
	/// </summary>
	private float ApplyResist (Entity target, SolverResult r, float damage, SpellTypes type)
	{
		float resist = 0f;
		switch (type)
		{
		case SpellTypes.Player_Weapon :
		case SpellTypes.NPC_Physical : resist = target.WeaponResist; break;
		case SpellTypes.Player_Magic :
		case SpellTypes.NPC_Magical : resist = target.MagicResist; break;
		case SpellTypes.Player_Pet :
	    	resist = target.PetResist; break;
		case SpellTypes.Player_Potion : resist = target.PotionResist; break;
		}
		if (resist > 0)
		{
			if (resist >= 1f)
			{
				r.isImmune = true;
			}
			else
			{
				r.isAbsorbed = true;
			}
		}
		return damage * (1f - resist);
	}
	
	/// <summary>
	/// Creates an effect from the named template on this turn, aims it at the player for Caster and
	/// at the NPC for TargetAnyHostile, then checks its conditions. If the conditions fail, nothing
	/// is applied or reported.
	/// </summary>
	private void playerApplyEffect(Player player, Entity npc, STEffect stEffect, float damage, SolverResultSeries results)
	{
		EffectTemplate effTemplate = EffectTemplates.Get(stEffect.effectName);
		Effect effect = new Effect(effTemplate,SceneGame.TURN_CURRENT,null);
		Entity caster = player;
		Entity target = null;
		if (stEffect.target == STEffectTargets.Caster)
		{
			target = player;
		}
		else if (stEffect.target == STEffectTargets.TargetAnyHostile)
		{
			target = npc;
		}
		if (canApplySTEffect(caster,target,stEffect))
		{
			if (effTemplate.damageModel != null)
			{
				switch (effTemplate.damageModel)
				{
				// Example: base damage 100 and tuning 1 give 40 per tick for DoT1, 80 for DoT2 and
				// 10 for HoT1. Other models leave the effect's damage unset here.
				case "DoT1" : effect.damage = damage * 0.4f * effTemplate.damageTuning; break;
				case "DoT2" : effect.damage = damage * 0.8f * effTemplate.damageTuning; break;
				case "HoT1" : effect.damage = damage * 0.1f * effTemplate.damageTuning; break;
				}
			}
			// Stats are rebuilt right after ApplyEffect, so stat changes from the effect count in
			// the rest of the turn.
			bool isNewEffect = target.ApplyEffect(effect);
			SolverResult r = new SolverResult();
			r.caster = caster;
			r.casterA = null;
			r.target = target;
			r.targetA = target.myAvatar;
			r.effect = effect;
			r.isNewEffect = isNewEffect;
			target.BuildCurrentStats();
			// Results go to playerApplyNPC for the NPC, and to playerApplyPlayer for the player.
			if (target.type == EntityType.NPC || target == npc)
			{
				results.playerApplyNPC.Add(r);
			}
			else if (target.type == EntityType.Player)
			{
				results.playerApplyPlayer.Add(r);
			}
			
		}
	}

	public static void SetNPCStatBaseline (NPC npc, Battle battle, Story story)
	{
		// HardMode doubles each interpolated stat after flooring.
		int HardMul = HardMode ? 2 : 1;
		npc.statsBaseline = new EntityStatsBaseline();
		
		// The level's place within the story's expected range, clamped to 0..1. For example, min
		// 1, max 16 and level 9 give 8 / 16 = 0.5.
		float rangeProgress = Mathf.Clamp01((battle.requiredLevel - story.levelMinExpected) / (float)(story.levelMaxExpected - story.levelMinExpected + 1));
		
		//solve min and max based on star level
		EntityStatsBaseline min = story.npcStatsBase;
		EntityStatsBaseline max = story.npcStatsMax;
		
		//solve
		npc.statsBaseline.weapon = Mathf.FloorToInt(min.weapon + ((max.weapon - min.weapon) * rangeProgress)) * HardMul;
		npc.statsBaseline.magic = Mathf.FloorToInt(min.magic + ((max.magic - min.magic) * rangeProgress)) * HardMul;
		npc.statsBaseline.potion = Mathf.FloorToInt(min.potion + ((max.potion - min.potion) * rangeProgress)) * HardMul;
		npc.statsBaseline.pet = Mathf.FloorToInt(min.pet + ((max.pet - min.pet) * rangeProgress)) * HardMul;
		npc.statsBaseline.hpMax = Mathf.FloorToInt(min.hpMax + ((max.hpMax - min.hpMax) * rangeProgress)) * HardMul;
		Debug.Log (" >>>>>>>>>>>>>>>>>>>> stats " + min.weapon + " " + max.weapon + " " + rangeProgress + " " + npc.statsBaseline.weapon);
		// Offense, defense and HP modifiers come from the battle, not from the level, and offense
		// is raised by 10%.
		npc.statsBaseline.offense = battle.modOffense * 1.1f; //display
		npc.statsBaseline.defense = battle.modDefense; //display
		npc.statsBaseline.modHP = battle.modHP; //display
	}

	public static void SetPvPStatBaseline (PlayerData pData, int level, Story story)
	{
		float cap = 6000f;
		float multiplier = 1.5f; //survivablity
		float rangeProgress = Mathf.Clamp01((level - story.levelMinExpected) / (float)(story.levelMaxExpected - story.levelMinExpected + 1));
		
		//solve min and max based on star level
		EntityStatsBaseline min = story.npcStatsBase;
		EntityStatsBaseline max = story.npcStatsMax;
		
		//solve
		pData.StatWeapon = Mathf.Min((int)(pData.StatWeapon * 1.3f),Mathf.FloorToInt(min.weapon + ((max.weapon - min.weapon) * rangeProgress) * multiplier));
		pData.StatMagic = Mathf.Min((int)(pData.StatMagic * 1.3f),Mathf.FloorToInt(min.magic + ((max.magic - min.magic) * rangeProgress) * multiplier));
		pData.StatPotion = Mathf.Min((int)(pData.StatPotion * 1.3f),Mathf.FloorToInt(min.potion + ((max.potion - min.potion) * rangeProgress) * multiplier));
		pData.StatPet = Mathf.Min((int)(pData.StatPet * 1.3f),Mathf.FloorToInt(min.pet + ((max.pet - min.pet) * rangeProgress) * multiplier));
		pData.StatHP = Mathf.Min((int)(pData.StatHP * 1.3f),Mathf.FloorToInt(min.hpMax + ((max.hpMax - min.hpMax) * rangeProgress) * multiplier));
		// HP is also held to at most 6000 × 1.5 = 9000.
		pData.StatHP = Mathf.Min(pData.StatHP,Mathf.FloorToInt(cap * multiplier)); //general absolute cap on HP only
		Debug.Log (" >>>>>>>>>>>>>>>>>>>> stats " + min.weapon + " " + max.weapon + " " + rangeProgress + " " + pData.StatWeapon + " " + level);
	}
	
	//quick and dirty for practice
	public static void SolveTempPlayerStats(Player player, int level, float questCompletionRate, float shopCompletionRate)
	{
		// Every story whose minimum level the player has reached contributes. Each quest and each
		// shop item is rolled on its own against its completion rate.
		List<Story> stories = GameData.GetAllStories();
		for (int s = 0; s < stories.Count; s++)
		{
			Story story = stories[s];
			if (level >= story.levelMinExpected)
			{
				foreach (Quest q in story.quests)
				{
					if (Random.value <= questCompletionRate)
					{
						player.statsBaseline.ApplyStatReward(q.rewardStats);
						if (q.rewardItems != null)
						{
							// A completed quest grants its own stats, plus the stats of each of
							// its rewards of type Item.
							List<RewardItem> items = new List<RewardItem>();
							foreach (RewardItem ri in q.rewardItems)
							{
								if (ri.type == RewardItemType.Item)
								{
									items.Add(ri);
								}
							}
							if (items.Count > 0)
							{
								foreach (RewardItem ri in items)
								{
									player.statsBaseline.ApplyStatReward(ri.statReward);
								}
							}
						}
					}
				}
				foreach (RewardItem ri in story.shopItems)
				{
					if (ri.type == RewardItemType.Item && Random.value <= shopCompletionRate)
					{
						player.statsBaseline.ApplyStatReward(ri.statReward);
					}
				}
			}
		}
		// Stats are rebuilt once, after all rewards have been added to the baseline.
		player.BuildAllStats();
	}
	
	public static void SolveTempPlayerStatsSimple(Player player, int storyID)
	{
		// storyID indexes both this story's goal and the previous one, so it must be at least 1
		// and less than the array's length.
		int[] totals = GameData.GetStatGoals();
		float inProgress = 0.5f; //assume half way through a story - we can practice anything not just lowest level story
		float targetDynamic = totals[storyID-1] * (1f - inProgress) + 
			totals[storyID] * inProgress; //split the difference evenly with a range of about 20%
		// Each core stat is drawn on its own from 90% up to 110% of the target. For example, goals
		// of 100 and 200 give a target of 150, so each stat lands from 135 to 165.
		player.statsBaseline.hpCore = Mathf.RoundToInt(0.9f * targetDynamic + (0.2f * targetDynamic) * Random.value);
		player.statsBaseline.weaponCore = Mathf.RoundToInt(0.9f * targetDynamic + (0.2f * targetDynamic) * Random.value);
		player.statsBaseline.magicCore = Mathf.RoundToInt(0.9f * targetDynamic + (0.2f * targetDynamic) * Random.value);
		player.statsBaseline.potionCore = Mathf.RoundToInt(0.9f * targetDynamic + (0.2f * targetDynamic) * Random.value);
		player.statsBaseline.petCore = Mathf.RoundToInt(0.9f * targetDynamic + (0.2f * targetDynamic) * Random.value);
		player.BuildAllStats();
	}

	//for driving reward distribution
	private static void RandomizeElements<T>(ref T[] a)
	{
		// In-place Fisher–Yates shuffle: each slot swaps with a random slot at or after it. A new
		// System.Random is made on every call.
		System.Random rand = new System.Random();
		for (int i = 0; i < a.Length; i++)
		{
			int r = rand.Next(i, a.Length);
			T temp = a[r];
            a[r] = a[i];
            a[i] = temp;
        }
	}

	//create a 'statReward' array for the player to be solved based on the type
	static CoreStats[] statRewards = null;

	/// <summary>
	/// Tallies how many points of each stat getNextStat has handed out since the last Solver was
	/// built.
	/// </summary>
	private class StatTotalCounter
	{
		public int totalWeapon;
		public int totalMagic;
		public int totalPotion;
		public int totalPet;
		public int totalHP;
	}

	private static CoreStats[] generateStatsArray(int total) {
		CoreStats[] stats = new CoreStats[total];

		int index = 0;
		// Each stat fills total / 5 slots. When total is not a multiple of 5, the leftover slots
		// keep the enum's default value.
		int subtotal = total / 5;

		CoreStats[] types = new CoreStats[]{CoreStats.Weapon, CoreStats.Magic, CoreStats.Potion, CoreStats.Pet, CoreStats.HP};

		foreach(CoreStats type in types) {
			for(int i = 0; i < subtotal; i ++) {
				stats[index++] = type;
			}
		}

		RandomizeElements(ref stats);

		return stats;
	}

	//manage the ability to grab an element and shuffle along the way
	private static T getNextElement<T>(ref T[] a, ref int index)
	{
		// The deck is reshuffled when the index reaches the last slot, so with 500 entries draws
		// take indices 0 to 498 before each reshuffle.
		if (index >= a.Length - 1)
		{
			RandomizeElements(ref a);
			index = 0;
		}
		return a[index++];
	}

	//handcrafted version
	private static int statRewardIndex;
	private static StatTotalCounter statRewardCounter;

	/// <summary>
	/// Uses the same draw-and-reshuffle rule as getNextElement, but each draw is worth exactly one
	/// point and is tallied in the counter.
	/// </summary>
	private static StatValue getNextStat(ref CoreStats[] a, ref int index, StatTotalCounter counter)
	{
		if (index >= a.Length - 1)
		{
			RandomizeElements(ref a);
			index = 0;
		}

		StatValue v = new StatValue();

		CoreStats stat = a[index++];
		switch(stat) {
			case CoreStats.Weapon: counter.totalWeapon++; break;
			case CoreStats.Magic: counter.totalMagic++; break;
			case CoreStats.Potion: counter.totalPotion++; break;
			case CoreStats.Pet: counter.totalPet++; break;
			case CoreStats.HP: counter.totalHP++; break;
		}
		v.stat = stat;
		v.v = 1;
		
		return v;
	}
	
	public static StatReward SolveStatRewardQuestOrItem(Player player, Story story, int level)
	{
		//get range of story - from last checkpoint until this one

		int storyID = story.ID;
		int[] totals = GameData.GetStatGoals();
		// Five times the gap between this story's stat goal and the previous one, halved for
		// quests: a gap of 20 gives 100, then 50.
		int range = totals[storyID] - totals[storyID - 1];
		range *= 5; //six values but spread over 5 (1 special)
		float toQ = Mathf.Round(range / 2f); //multiplier of 3*level growth ideal
		float toI = Mathf.Round(range / 2f); //multiplier of 3*level growth ideal
		//total quests to hand out
		int totalQ = 0;
		int totalI = 0;
		// Counts every quest slot, null ones included.
		totalQ = story.quests.Length;
		for (int i = 0; i < story.quests.Length; i ++)
		{
			Quest q = story.quests[i];
			if (q != null)
			{
				if (q.rewardItems != null)
				{
					for (int j = 0; j < q.rewardItems.Length; j++)
					{
						if(q.rewardItems[j].type == RewardItemType.Item)
						{
							totalI ++;
						}
					}
				}
			}
		}
		// Example: toQ 50 and 10 quests give 50 × 0.6 / 5 = 6. Only this value sets the number of
		// one-point draws.
		float gainQ = (toQ * 0.6f / (totalQ/2f));
		float gainI = (toI * 0.4f / (totalI/2f));
		int divT = Mathf.RoundToInt(gainQ);

		StatReward r = new StatReward();
		for (int i = 0; i < divT; i++)
		{
			StatValue v = getNextStat(ref statRewards, ref statRewardIndex, statRewardCounter);
			r.ApplyStatValue(v);
		}

		return r;
	}

	public static StatReward SolveStatRewardLevelUp(int level)
	{
		//get range of story - from last checkpoint until this one
		
		int storyID = Mathf.CeilToInt(level / 16f);
		int[] totals = GameData.GetStatGoals();
		int range = totals[storyID] - totals[storyID - 1];
		range *= 5; //six values but spread over 5 (1 special)
		float toQ = Mathf.Round(range / 2f); //multiplier of 3*level growth ideal
		float toI = Mathf.Round(range / 2f); //multiplier of 3*level growth ideal
		int levelsPerStory = 16;
		// Each story's quest half of the stat budget is split across its 16 levels.
		float gainQ = (toQ / levelsPerStory * 1f);
		// Draw count grows with level. At level 8 in story 1 with gainQ 2: (0.8 + 8/16*0.4)*2 =
		// 2 draws.
		int divT = Mathf.RoundToInt((0.8f + ((float)level / (float)storyID) / 16f * 0.4f) * gainQ); //gentle increase towards back end
		
		StatReward r = new StatReward();
		for (int i = 0; i < divT; i++)
		{
			StatValue v = getNextStat(ref statRewards, ref statRewardIndex, statRewardCounter);
			r.ApplyStatValue(v);
		}
		
		return r;
	}

	/// <summary>
	/// When set, SetNPCStatBaseline doubles the NPC's interpolated stats.
	/// </summary>
	public static bool HardMode = false;
}
