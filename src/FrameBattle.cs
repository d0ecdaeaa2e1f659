/*
 * Plays out the battle side of a turn as a timed animation schedule. QueueResults adds a
 * SolverResultSeries, and HandleNextResults turns one series into sequencer events at second
 * offsets from the call. The player's cast and the NPC's reaction come first, with heals, effect
 * labels, damage ticks and echoes, then the NPC's cast and the player's reaction, plus marker
 * events. Update takes the events that are due each frame and hands them to handlers that drive
 * avatars, HP bars, popups, sounds and spell FX, or that send commands to the parent.
 * currentAnimationCompletionTime links consecutive series so that each one starts after the
 * previous one ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FrameBattle : Frame
{
	public Entity left;
	public Entity right;
	public ResourceBar barLeft;
	public ResourceBar barRight;
	public GameObject barRightLabel;
	
	private Session session;
	/// <summary>
	/// Series waiting to be scheduled. HandleNextResults dequeues one per call, and the count still
	/// queued sets the playback speed.
	/// </summary>
	private Queue<SolverResultSeries> resultQueue = new Queue<SolverResultSeries>();
	/// <summary>
	/// Spell FX prefabs loaded from Resources, keyed by the template's masterSpellFX path, so each
	/// path is loaded only once.
	/// </summary>
	private Dictionary<string, GameObject> spellFXMap = new Dictionary<string, GameObject>();
	private Sequencer sequencer;
	/// <summary>
	/// True from the moment a series is scheduled until HandleNextResults finds the queue empty.
	/// While it is true, the next series plays at least twice as fast.
	/// </summary>
	public bool isAnimating;
	public float currentAnimationStartTime;
	/// <summary>
	/// Absolute realtimeSinceStartup at which the last scheduled series ends. Later series and the
	/// victory dance wait for it.
	/// </summary>
	public float currentAnimationCompletionTime;
	private AudioMan audioman;
	private DataManager db;
	
	/// <summary>
	/// Registers the combat sound clips with the shared AudioMan under the keys that
	/// handleSequencedCombat later builds, such as melee3 or fart3. The last argument is 0.5 for
	/// melee, 1 for fart and 0.2 for whoosh.
	/// </summary>
	public FrameBattle()
		: base()
	{
		session = Session.GetInstance();
		db = DataManager.GetInstance();
		
		sequencer = new Sequencer();
		audioman = AudioMan.GetInstance();
		
		audioman.addTrack(new AudioTrack("melee1", Resources.Load("Global/Audio/Clips/melee1") as AudioClip, TrackType.SFX, 0.5f));
		audioman.addTrack(new AudioTrack("melee2", Resources.Load("Global/Audio/Clips/melee2") as AudioClip, TrackType.SFX, 0.5f));
		audioman.addTrack(new AudioTrack("melee3", Resources.Load("Global/Audio/Clips/melee3") as AudioClip, TrackType.SFX, 0.5f));
		audioman.addTrack(new AudioTrack("melee4", Resources.Load("Global/Audio/Clips/melee4") as AudioClip, TrackType.SFX, 0.5f));
		audioman.addTrack(new AudioTrack("melee5", Resources.Load("Global/Audio/Clips/melee5") as AudioClip, TrackType.SFX, 0.5f));
		audioman.addTrack(new AudioTrack("melee6", Resources.Load("Global/Audio/Clips/melee6") as AudioClip, TrackType.SFX, 0.5f));
		
		audioman.addTrack(new AudioTrack("fart1", Resources.Load("Global/Audio/Clips/fart1") as AudioClip, TrackType.SFX, 1f));
		audioman.addTrack(new AudioTrack("fart2", Resources.Load("Global/Audio/Clips/fart2") as AudioClip, TrackType.SFX, 1f));
		audioman.addTrack(new AudioTrack("fart3", Resources.Load("Global/Audio/Clips/fart3") as AudioClip, TrackType.SFX, 1f));
		audioman.addTrack(new AudioTrack("fart4", Resources.Load("Global/Audio/Clips/fart4") as AudioClip, TrackType.SFX, 1f));
		audioman.addTrack(new AudioTrack("fart5", Resources.Load("Global/Audio/Clips/fart5") as AudioClip, TrackType.SFX, 1f));
		audioman.addTrack(new AudioTrack("fart6", Resources.Load("Global/Audio/Clips/fart6") as AudioClip, TrackType.SFX, 1f));
		
		audioman.addTrack(new AudioTrack("whoosh1", Resources.Load("Global/Audio/Clips/whoosh1") as AudioClip, TrackType.SFX, 0.2f));
	}
	
	/// <summary>
	/// Builds the two HP bars from the same prefab, giving each its BoardSide before its Init is
	/// called, and then builds the monster name label. The label text is cleared here because
	/// SetEntities appends to whatever text is already there.
	/// </summary>
	new public void Init(string name, ICommandHandler parent, GameObject wrapper)
	{
		base.Init(name, parent, wrapper);
		
		GameObject barLeftGO = Object.Instantiate(sm.gamePrefabResourceBar) as GameObject; 	
		barLeftGO.name = "bar_left";
		barLeft = barLeftGO.GetComponent<ResourceBar>();
		barLeft.side = BoardSide.Left;
		AddChild(barLeftGO);
		barLeft.Init();

		GameObject barRightGO = Object.Instantiate(sm.gamePrefabResourceBar) as GameObject; 	
		barRightGO.name = "bar_right";
		barRight = barRightGO.GetComponent<ResourceBar>();
		barRight.side = BoardSide.Right;
		AddChild(barRightGO);
		barRight.Init();
		
		barRightLabel = GameObject.Instantiate(sm.gamePrefabMonsterLabel) as GameObject; 
		barRightLabel.GetComponent<Canvas>().worldCamera = Camera.main;
		UnityEngine.UI.Text labelText = barRightLabel.transform.Find("Label").GetComponent<UnityEngine.UI.Text>();
		labelText.text = string.Empty;
		AddChild(barRightLabel);
	}
	/// <summary>
	/// Drops the entity and session references and destroys the sequencer. With sequencer null,
	/// Update returns at once, so no queued event fires after this.
	/// </summary>
	override public void Destroy()
	{
		left = null;
		right = null;
		session = null;
		if(sequencer!=null) sequencer.Destroy();
		sequencer = null;
	}
	
	/// <summary>
	/// Runs each frame. It takes the events the sequencer reports as due and dispatches them by
	/// type in list order. Combat, tick, apply and animation events go to the handlers below, and
	/// the three marker types become commands to the parent.
	/// </summary>
	public void Update()
	{
		if(sequencer==null) return;
		
		LinkedList<SequencedEvent> events = sequencer.GetCurrentEvents();
		
		while(events.Count>0)
		{
			SequencedEvent se = events.First.Value; 
			// Removing each event as it is handled empties the list, which is what ends the loop.
			events.RemoveFirst();
			
			switch(se.type)
			{
				case SEventTypes.CombatEvent:
				{
					handleSequencedCombat((SequencedEventCombat)se);
				} break;
				case SEventTypes.Tick:
				{
					handleSequencedTick((SequencedEventCombatTick)se);
				}break;
				case SEventTypes.EffectApply:
				{
					handleSequencedEventApply((SequencedEventEffectApply)se);
				} break;
				case SEventTypes.BattleAnimationComplete:
				{
					Command c = new Command(this); 
					c.type = Commands.AnimationsComplete;
					parent.Handle(c);
					// Chains playback: once a series finishes, the next queued one is scheduled,
					// or isAnimating is cleared if none remain.
					HandleNextResults();
				} break;
				case SEventTypes.PlayerAnimationComplete:
				{
					Command c = new Command(this); 
					c.type = Commands.PlayerAnimationComplete;
					parent.Handle(c);
				} break;
				case SEventTypes.InteractionLockoutExpired:
				{
					Command c = new Command(this);
					c.type = Commands.AdvanceGame;
					parent.Handle(c);
				} break;
				case SEventTypes.BattleAnimationTimescaleReset:
				{
				} break;
				case SEventTypes.AnimationOnly:
				{
					handleAnimationEvent((SequencedEventAnimation)se);
				} break;
			}
		}
	}

	/// <summary>
	/// Stores the two fighters and moves their avatars and any pets under this frame's wrapper. It
	/// appends the right entity's name and level to the label, e.g. Goblin (Lvl 3). Calling it
	/// again appends a second name, since the text is only cleared in Init.
	/// </summary>
	public void SetEntities(Entity left, Entity right)
	{
		this.left = left;
		this.right = right;
		left.myAvatar.transform.SetParent(wrapper.transform);
		right.myAvatar.transform.SetParent(wrapper.transform);
		
		UnityEngine.UI.Text labelText = barRightLabel.transform.Find("Label").GetComponent<UnityEngine.UI.Text>();
		string curText = labelText.text;
		labelText.text = curText + right.name + " (Lvl " + right.level + ")";
		
		if(right.getEntityData() as DBEntities.PlayerData != null && ((DBEntities.PlayerData)right.getEntityData()).HasUpgrade(16))
		{
			barRightLabel.transform.Find("Label").GetComponent<UnityEngine.UI.Text>().color = new Color(1f, .6823529f, 0);
		}

		if(left.petAvatar != null) left.petAvatar.transform.SetParent(wrapper.transform);
		if(right.petAvatar != null) right.petAvatar.transform.SetParent(wrapper.transform);
	}

	/// <summary>
	/// Enqueues the series and schedules it at once. A series arriving while another plays is
	/// therefore placed after it on the timeline rather than waiting for its
	/// BattleAnimationComplete.
	/// </summary>
	public void QueueResults(SolverResultSeries results)
	{
		resultQueue.Enqueue(results);
		
		HandleNextResults();
	}

	/// <summary>
	/// Turns the oldest queued series into timed sequencer events, where every time value is
	/// seconds after this call. The player half runs first, then a gap of
	/// SceneGame.DELTA_BETWEEN_ATTACKS, then the NPC half. Each half lasts as long as the longer of
	/// the cast and the target's reaction. With an empty queue it only clears isAnimating.
	/// </summary>
	public void HandleNextResults()
	{
		if(resultQueue.Count>0)
		{
			// TIMESCALE
			int turnsComingAfterThis = Mathf.RoundToInt(resultQueue.Count/2f) + 1;
			// More waiting series means faster playback. With 2 queued, RoundToInt(1)+1 = 2 gives
			// timeScale 4; with 4 queued, 3 gives 9. Durations below are multiplied by
			// scaleModifier, the inverse, so at 4 a 1.2s animation takes 0.3s.
			float timeScale = Mathf.Max((float)(turnsComingAfterThis*turnsComingAfterThis), 1f);
			// A series scheduled while another is still playing runs at least at double speed.
			if(isAnimating && timeScale < 2) timeScale = 2;
			
			float scaleModifier = 1f/timeScale;
			isAnimating = true;
			float time = 0;
			float playerTurnTime = 0; float playerReactionTime = 0; float playerReactionStart = 0; float npcReactionStart = 0;
			float npcTurnTime = 0; float npcReactionTime = 0;

			SolverResultSeries r = resultQueue.Dequeue();
			SolverResult results = null;
			
			results = r.boardDamagePlayer;
			
			// SET START TIME TO END TIME OR : ZERO   
			float waitTime = Mathf.Max(currentAnimationCompletionTime-Time.realtimeSinceStartup, 0);
			
			// ADD PADDING
			waitTime += .3f;
			
			// DO IT UP
			currentAnimationStartTime = Time.realtimeSinceStartup + waitTime;
			// waitTime is the rest of the previous series plus 0.3s of padding. With 1.2s left,
			// the player half starts 1.5s from now; if nothing is playing, it starts after 0.3s.
			time += waitTime;
			
			
			// CHARACTER ANIMATION
			results = r.playerActNPC;
			// The cast event sits 0.2s after the start. It is created even when the player did
			// nothing, because the echo loop below reads its anim, which stays null unless the
			// cast was scheduled.
			SequencedEventCombat se = new SequencedEventCombat(time + 0.2f);
			if(results != null)
			{
				// Player Turn
				playerTurnTime = 0;
				playerReactionTime = 0;
				
				var idleNames = results.spell.template.anims;
				// Picks one of the spell's animation names at random. RoundToInt of Random.value
				// times (length-1) yields an index from 0 to length-1.
				var idleChoice = idleNames[Mathf.RoundToInt(Random.value*(idleNames.Length-1))];
				
				EntityAnimation ea = EntityAnimations.Get(idleChoice);
				if(ea!=null)
				{
					//find our animation
					Spine.Animation anim = null;
					
					// Pet-owned animations are looked up on the pet avatar, others on the main
					// avatar. If the avatar lacks the animation, nothing is scheduled and time
					// does not advance.
					if(ea.owner == AnimationOwners.Pet)
					{
						anim = left.petAvatar.FindAnimation(ea.label);
					}
					else
					{
						anim = left.myAvatar.FindAnimation(ea.label);
					}
					
					if(anim!=null)
					{
						playerTurnTime += anim.Duration * scaleModifier;
						
						se.entity = left;
						se.anim = ea;
						se.animTimeScale = timeScale;
						se.result = results;
						sequencer.Add(se);
						
						// The NPC reacts after the cast's scaled targetReactionTime plus a fixed
						// delay for some damage models. Heals, effect labels and damage ticks
						// below are timed from this point. It stays 0 when no player cast was
						// scheduled.
						npcReactionStart = time + ea.targetReactionTime * scaleModifier;
						npcReactionStart += SpellTimeDelay(results.spell.template.damageModel, npcReactionStart);
						
						// A dead target always gets its death animation, even when the spell has
						// no reaction or suppresses it.
						if( (results.spell.template.reactionNames.Length > 0 && !results.suppressNPCReaction) || right.Dead())
						{
							EntityAnimation reaction = null;
							Spine.Animation reactionAnim = null;
							
							if(right.Dead())
							{
								reaction = EntityAnimations.Get("All Death");
								reactionAnim = right.myAvatar.FindAnimation("death-01");
							}
							else
							{
								reaction = EntityAnimations.Get(results.spell.template.reactionNames[0]);
								reactionAnim = right.myAvatar.FindAnimation(reaction.label);
							}
							
							if(reactionAnim!=null)
							{
								// The reaction ends at targetReactionTime plus its own duration
								// after the cast start. For example, 0.4s + 0.8s at scale 1 makes
								// the player turn 1.2s whenever the cast itself is shorter.
								playerReactionTime += ea.targetReactionTime * scaleModifier;
								playerReactionTime += reactionAnim.Duration * scaleModifier;
								
								SequencedEventCombat sr = new SequencedEventCombat(npcReactionStart);
								sr.entity = right;
								sr.anim = reaction;
								sr.animTimeScale = timeScale;
								sr.result = results;
								sr.isReaction = true;
								sequencer.Add(sr);
							}
						}
						
						time += Mathf.Max(playerTurnTime, playerReactionTime);
					}
				}
				
				if(results.spell.template.damageModel == "HealOnly")
				{
					Debug.Log("HealOnly spell >> anim: " + idleChoice + ", found in spine: " + (ea!=null) + " " + time);
				}
			}
			
			// Player heal
			for(int i=0;i<r.playerHealSelf.Count;i++)
			{
				results = r.playerHealSelf[i];
				SequencedEventCombatTick tick = new SequencedEventCombatTick(npcReactionStart);
				tick.result = results;
				tick.amount = results.damage;
				// All self-heal ticks fire together. Only the last one carries barLeft, so the bar
				// moves once, to the final value.
				if(i==r.playerHealSelf.Count-1)
				{
					tick.bar = barLeft;
				}
				sequencer.Add(tick);
			}

			List<SolverResult> effectResults = r.playerApplyNPC;
			for(int i=0;i<effectResults.Count;i++)
			{
				results = effectResults[i];
				// Invisible effects are still logged but get no label. Labels are staggered 0.8s
				// apart, at 0.1, 0.9 and 1.7 seconds after the reaction start.
				if(results.effect.template.isVisible)
				{
					SequencedEventEffectApply sEvent = new SequencedEventEffectApply(npcReactionStart+.1f+(.8f*i));
					sEvent.effect = results.effect;
					sEvent.entity = right;
					sequencer.Add(sEvent);
				}
				Debug.Log(results.caster.name + " applied '" + results.effect.template.name + "' to " + results.target.name);
			}
			
			effectResults = r.playerApplyPlayer;
			for(int i=0;i<effectResults.Count;i++)
			{
				results = effectResults[i];
				if(results.effect.template.isVisible)
				{
					SequencedEventEffectApply sEvent = new SequencedEventEffectApply(npcReactionStart+.1f+(.8f*i));
					sEvent.effect = results.effect;
					sEvent.entity = left;
					sequencer.Add(sEvent);
				}

				Debug.Log(results.caster.name + " applied '" + results.effect.template.name + "' to " + results.target.name);
			}

			// Effects damage npc
			effectResults = r.effectHarmNPC;
			for(int i=0;i<effectResults.Count;i++)
			{
				results = (SolverResult)effectResults[i];
				// Effect damage ticks follow 0.4s after the reaction start, 0.1s apart, with the
				// effect's damage rounded to an int.
				SequencedEventCombatTick tick = new SequencedEventCombatTick(npcReactionStart+.4f+(.1f*i));
				tick.result = results;
				
				tick.amount = Mathf.RoundToInt(results.effect.damage);

				sequencer.Add(tick);
			}
			// Effects heal player
			effectResults = r.effectHealPlayer;
			for(int i=0;i<effectResults.Count;i++)
			{
				results = (SolverResult)effectResults[i];
				SequencedEventCombatTick tick = new SequencedEventCombatTick(npcReactionStart+.4f+(.1f*i));
				tick.result = results;
				
				tick.amount = Mathf.RoundToInt(results.effect.damage);
				
				sequencer.Add(tick);
			}
			
			
				// Echoes replay the cast at time scale 10 from 90% of the cast length after the
				// cast starts, 0.15s apart. A 1.0s cast gives echoes 0.9, 1.05 and 1.2 after its start.
				float echoTimer = waitTime + 0.2f + playerTurnTime*.9f;
				int hitCount = 1;
				foreach(SolverResult echo in r.playerActNPCEchoes)
				{
					if(se.anim != null)
					{
						SequencedEventCombat se2 = new SequencedEventCombat(echoTimer);
						se2.entity = left;
						se2.anim = se.anim;
						se2.animTimeScale = 10;
						se2.result = echo;
						sequencer.Add(se2);
					}


					// Echo damage ticks start from time, which is now past the player turn, spaced
					// by a tenth of the cast's targetReactionTime; with 0.5 they land 0.05, 0.10
					// and 0.15s later. Without a cast animation, all echo ticks fall at the same
					// moment.
					SequencedEventCombatTick tick = new SequencedEventCombatTick(time+hitCount*(se.anim != null ? se.anim.targetReactionTime : 0f)*.1f);
					tick.result = echo;
					
					tick.amount = Mathf.RoundToInt((float)echo.damage);
					
					sequencer.Add(tick);
					
					hitCount++;
					echoTimer += .15f;
				}
			// Marks the end of the player turn, which Update reports to the parent as
			// PlayerAnimationComplete.
			SequencedEvent playerAnimationComplete = new SequencedEvent(SEventTypes.PlayerAnimationComplete, time);
			sequencer.Add(playerAnimationComplete);
			//////////////// END OF PLAYER
			
			// NOW WAIT UNTIL THE ANIMATIONS COMPLETE
			float playerTime = time;
			// playerTime keeps the end of the player turn for the interaction lockout below,
			// before the gap is added.
			time += SceneGame.DELTA_BETWEEN_ATTACKS;
			
			// CHARACTER ADVANCED ANIMATION
			results = r.npcActPlayer;
			if(results != null)
			{
				npcTurnTime = 0;
				npcReactionTime = 0;
				
				var idleNames = results.spell.template.anims;
				var idleChoice = idleNames[Mathf.RoundToInt(Random.value*(idleNames.Length-1))];
				
				EntityAnimation ea = EntityAnimations.Get(idleChoice);
				if(ea!=null)
				{
					//find our animation
					Spine.Animation anim = null;
					if(ea.owner == AnimationOwners.Pet)
					{
						anim = right.petAvatar.FindAnimation(ea.label);
					}
					else
					{
						anim = right.myAvatar.FindAnimation(ea.label);
					}
					
					if(anim!=null)
					{
						npcTurnTime = anim.Duration * scaleModifier;
						
						se = new SequencedEventCombat(time);
						se.entity = right;
						se.anim = ea;
						se.animTimeScale = timeScale;
						se.result = results;
						sequencer.Add(se);
						
						playerReactionStart = time + ea.targetReactionTime * scaleModifier;
						// Mirrors the player half. The player's reaction starts after the NPC
						// cast's scaled targetReactionTime plus the damage-model delay, and the
						// NPC's heal ticks use this time.
						playerReactionStart += SpellTimeDelay(results.spell.template.damageModel, playerReactionStart);
						
						if( (results.spell.template.reactionNames.Length > 0 && !results.suppressNPCReaction) || left.Dead())
						{
							EntityAnimation reaction = null;
							Spine.Animation reactionAnim = null;
							
							if(left.Dead())
							{
								var deathOptions = new string[]{"Player Death 1", "Player Death 2", "Player Death 3"};
								// A dead player plays one of three death animations chosen at
								// random, with the clip looked up in the avatar's skeleton data.
								reaction = EntityAnimations.Get(deathOptions[Mathf.RoundToInt(Random.value*2)]);
								reactionAnim = left.myAvatar.skeleton.state.Data.SkeletonData.FindAnimation(reaction.label);
							}
							else
							{
								reaction = EntityAnimations.Get(results.spell.template.reactionNames[0]);
								reactionAnim = left.myAvatar.skeleton.state.Data.SkeletonData.FindAnimation(reaction.label);
							}
							
							if(reactionAnim!=null)
							{
								npcReactionTime = ea.targetReactionTime * scaleModifier;
								npcReactionTime += reactionAnim.Duration * scaleModifier;
							
								SequencedEventCombat sr = new SequencedEventCombat(playerReactionStart);
								sr.entity = left;
								sr.anim = reaction;
								sr.animTimeScale = timeScale;
								sr.result = results;
								sr.isReaction = true;
								sequencer.Add(sr);
							}
						}
						
						// The NPC turn lengthens the timeline by the longer of its cast and reaction.
						time += Mathf.Max(npcTurnTime, npcReactionTime);
					}
				}
				// NPC self-heals are skipped once the NPC is dead. As with the player, only the
				// last tick moves barRight.
				if(!right.Dead())
				{
					// NPC heal
					for(int i=0;i<r.npcHealSelf.Count;i++)
					{
						results = r.npcHealSelf[i];
						SequencedEventCombatTick tick = new SequencedEventCombatTick(playerReactionStart);
						tick.result = results;
						tick.amount = results.damage;
						if(i==r.npcHealSelf.Count-1)
						{
							tick.bar = barRight;
						}
						sequencer.Add(tick);
					}
				}
			}

			// BattleAnimationComplete at the very end triggers the next series through Update. The
			// end is also stored as an absolute clock value for the next call.
			SequencedEvent battleAnimationComplete = new SequencedEvent(SEventTypes.BattleAnimationComplete, time);
			sequencer.Add(battleAnimationComplete);
			currentAnimationCompletionTime = Time.realtimeSinceStartup + time;
			

			// this is for all within the Next Battle
			// time of the player animation to the time that the enemy is done animating in all blow ups
			if(r.isAIModifyingBoard)
			{
				// When the AI modifies the board, the lockout event that makes Update send
				// AdvanceGame moves from the end of the player turn to the end of the whole
				// series.
				playerTime = time;
			}
			
			// WAIT FOR THE VERY LAST ANIMATION TO END
			SequencedEvent interactionLockout = new SequencedEvent(SEventTypes.InteractionLockoutExpired, playerTime);
			sequencer.Add(interactionLockout);

			Debug.Log("Spawn Trail");
			GameObject attackTrail = Object.Instantiate(sm.gamePrefabAttackTrailRed) as GameObject;
			AddChild(attackTrail);
			TrailAnimator trail = attackTrail.GetComponent<TrailAnimator>();
			// The attack trail runs from where the selection was released to the left avatar, over
			// the same waitTime that precedes the player's cast.
			trail.Init(r.c.selectionReleaseWorld, left.myAvatar.transform.position, waitTime);
	    } else {
		    isAnimating = false;
		}
	}
	
	/// <summary>
	/// Plays one scheduled cast or reaction. The event's time scale goes onto the main avatar's
	/// skeleton. Caster and target are resolved from which side e.entity is on, and the spell
	/// template chooses the pet or main avatar for each.
	/// </summary>
	void handleSequencedCombat(SequencedEventCombat e)
	{
		e.entity.myAvatar.skeleton.timeScale = e.animTimeScale;
		
		bool isEntityLeft = e.entity == left;
		bool isPetAnimation = e.anim.owner == AnimationOwners.Pet;
		Entity casterEntity = isEntityLeft?left:right;
		Entity targetEntity = isEntityLeft?right:left;
		
		Avatar casterAvatar;
		Avatar targetAvatar;
		
		if(e.result.spell.template.isPetCaster)
			casterAvatar = casterEntity.petAvatar;
		else
			casterAvatar = casterEntity.myAvatar;

		if(e.result.spell.template.isPetTarget)
			targetAvatar = targetEntity.petAvatar;
		else
			targetAvatar = targetEntity.myAvatar;

		// A dead entity plays its animation on the main avatar without the fore/back swap.
		if(e.entity.Dead())
		{
			e.entity.myAvatar.PlayAnimation(e.anim);
		}
		else
		{
			// SWAP
			if(!e.isReaction && e.result.spellType!=SpellTypes.Player_Pet)
			{
				// A cast that is not Player_Pet brings the caster to the front and sends the other
				// side back; reactions never swap.
				if(e.entity == left) right.SwitchToBack();
				else left.SwitchToBack();
				
				e.entity.SwitchToFore();
			}
			// PLAY THE ANIMATION
			if(e.anim.owner == AnimationOwners.Pet)
			{
				e.entity.petAvatar.PlayAnimation(e.anim);
			}
			else
			{
				e.entity.myAvatar.PlayAnimation(e.anim);
			}
		}

		// Gem unfreezes are sent on both casts and reactions, while freezes are sent only on
		// reactions.
		foreach(GemTypes gt in e.result.unfreezeGemTypes)
		{
			parent.Handle(new CommandGemUnfreeze(gt, this));
		}
		if(e.isReaction)
		{
			//CALL ANY DAMAGE BASED FUNCTIONALITY: FREEZE
			foreach(GemTypes gt in e.result.freezeGemTypes)
			{
				Debug.Log("FrameBattle > Freeze");
				parent.Handle(new CommandGemFreeze(gt, this));
			}

			GameObject damagePopupGO = Object.Instantiate(Resources.Load("SceneGame/Prefabs/DamageGO")) as GameObject;
			DamagePopup dp = damagePopupGO.GetComponent<DamagePopup>();
			
			if(e.entity == left)
			{		
				float hpPercent = e.entity.statsCurrent.hp / (float)e.entity.statsCurrent.hpMax;
				// A targetHPSnapshot of -1 means no snapshot, so the live hp is used. A snapshot
				// of 30 with hpMax 100 moves the bar to 0.3, which is under 0.33 and makes it
				// pulse.
				if(e.result.targetHPSnapshot>-1) hpPercent = e.result.targetHPSnapshot / (float)e.entity.statsCurrent.hpMax;
				barLeft.MoveTo(hpPercent);
				barLeft.SetPulse(hpPercent < .33f);
		
				dp.Show(e.result, e.result.damage, BoardSide.Left);
				AddChild(damagePopupGO);
				Vector3 vec = left.myAvatar.transform.position;
				vec.z = -1.5f;
				// Popups jitter by up to 0.1 on the left and 0.25 on the right, at z -1.5.
				vec.x += Random.value * .2f - .1f;
				vec.y += Random.value * .2f - .1f;
				damagePopupGO.transform.localPosition = vec;
			}
			else
			{
				float hpPercent = e.entity.statsCurrent.hp / (float)e.entity.statsCurrent.hpMax;
				if(e.result.targetHPSnapshot>-1) hpPercent = e.result.targetHPSnapshot / (float)e.entity.statsCurrent.hpMax;
				barRight.MoveTo(hpPercent);
				barRight.SetPulse(hpPercent < .33f);
				
				dp.Show(e.result, e.result.damage, BoardSide.Right);
				AddChild(damagePopupGO);
				Vector3 vec = right.myAvatar.transform.position;
				vec.z = -1.5f;
				vec.x += Random.value * .5f - .25f;
				vec.y += Random.value * .5f - .25f;
				
				
				damagePopupGO.transform.localPosition = vec;
			}

			TalentTemplate talent = TalentTemplates.Get("Funny");

			// Equipping the Funny talent swaps the melee hit sounds for the fart set; the key
			// suffix comes from Random.Range(1, 6).
			if(db.PlayerData.IsTalentEquipped(talent.id))
			{
				audioman.play("fart"+Random.Range(1, 6), 0);
			}
			else
			{
				audioman.play("melee"+Random.Range(1, 6), 0);
			}
			
		}
		
		// Spell FX spawn only for casts, not reactions, and only when the template names a prefab
		// and is not impact-only.
		if(!e.isReaction && e.result.spell.template.masterSpellFX.Length>0 && !e.result.spell.template.isFXImpactOnly)
		{
			// MAKE SURE WE HAVE LOADED THIS PREFAB
			string path = e.result.spell.template.masterSpellFX;
			if(!spellFXMap.ContainsKey(path))
			{
				spellFXMap.Add(e.result.spell.template.masterSpellFX, Resources.Load(path) as GameObject);
			}
			
			Battle battle = session.getCurrentBattle();
			DBEntities.NPCElements elementalType = right.GetElementalType();
			
			// SPAWN AND INIT!
			GameObject go = GameObject.Instantiate(spellFXMap[path]) as GameObject;
			SpellFXBase fxBase = go.GetComponent<SpellFXBase>();
			fxBase.Init(casterEntity, casterAvatar, targetEntity, targetAvatar, isEntityLeft, e.anim, e.animTimeScale, e.type);

			if(go.GetComponent<SpellFXSpawn>())
			{
				SpellFXSpawn spawned = go.GetComponent<SpellFXSpawn>();
				spawned.castAnimation = e.anim.label;
				spawned.elementalType = elementalType;
				
				if(spawned.fxtype == SpellType.SHOT)
				{
					targetAvatar.skeleton.timeScale = 0f;
				}
				
				Debug.Log("ELemental Spawn TYPe? ======================>>>>>>> " + elementalType);
			}
			
			AddChild(go);
		}

	}

	/// <summary>
	/// Shows a damage or heal popup over the result's targetA, on the side that matches whether its
	/// target is left. A bar is passed only on the last heal tick.
	/// </summary>
	void handleSequencedTick(SequencedEventCombatTick e)
	{
		spawnPopup(e.result, e.amount, (e.result.target == left)?BoardSide.Left:BoardSide.Right, e.result.targetA, e.bar);
	}

	/// <summary>
	/// Floats the effect's name up 0.35 over 2s, starting 1.4 above the entity. The mover then
	/// kills it, while the label fades to zero alpha over the same 2s.
	/// </summary>
	void handleSequencedEventApply(SequencedEventEffectApply e)
	{
		GameObject goEffect = Object.Instantiate(sm.gamePrefabEffectLabel) as GameObject;
		GameObject goLabelGO = goEffect.transform.Find("Label").gameObject;
		AddChild(goEffect);
		
		UILabel label = goLabelGO.GetComponent<UILabel>();
		label.text = e.effect.template.name;
		
		// IS THIS GOOD OR BAD?
		switch(e.effect.template.type)
		{
			// BUFFS
			case EffectTypes.Buff: 	
			case EffectTypes.HoT: 	
			case EffectTypes.Shield:
			default:
			{
				label.color = new Color(.3f,1,.4f,1);
			} break;
			// Only Debuff and DoT are shown red; every other type falls to default and is shown
			// green.
			case EffectTypes.Debuff: 	
			case EffectTypes.DoT: 	
			{
				label.color = new Color(1f,.2f,.1f,1);
			} break;
		}
		
		SimpleMover mover = goEffect.GetComponent<SimpleMover>();
		Vector3 v1 = new Vector3(e.entity.myAvatar.transform.position.x, e.entity.myAvatar.transform.position.y + 1.4f, -2f);
		v1.x += Random.value * .2f - .1f;
		
		// ANIMATE THE MESSAGE
		Vector3 v2 = v1;
		v2.y += .35f;
		goEffect.transform.localPosition = v1;
		
		mover.Init(v1, v2, 2f, 0, AnimationRules.Kill);
			
				
		// FADE OUT THE LABEL
		TweenAlpha.Begin(label.gameObject, 2, 0);
	}

	/// <summary>
	/// Schedules a looping victory animation for the entity when the current series finishes, or at
	/// once if nothing is playing. It sets looping on the EntityAnimation object returned by
	/// EntityAnimations.Get.
	/// </summary>
	public void QueueVictoryDance(Entity entity)
	{
		float time = Mathf.Max(currentAnimationCompletionTime-Time.realtimeSinceStartup, 0);
		EntityAnimation ea = EntityAnimations.Get("All Victory 2");
		SequencedEventAnimation se = new SequencedEventAnimation(time);
		se.entity = entity;
		se.anim = ea;
		se.animTimeScale = 1;
		se.anim.looping = true;
		sequencer.Add(se);
	}

	void handleAnimationEvent(SequencedEventAnimation e)
	{
		e.entity.myAvatar.skeleton.timeScale = e.animTimeScale;
		e.entity.myAvatar.PlayAnimation(e.anim);
	}

	/// <summary>
	/// Spawns a popup about 0.75 above the avatar, jittered up to 0.5 each way, at z -1.51. When a
	/// bar is given, it moves the bar to the snapshot or live hp fraction and pulses it below a
	/// third.
	/// </summary>
	void spawnPopup(SolverResult r, int amount, BoardSide boardSide, Avatar targetA, ResourceBar bar = null)
	{
		GameObject damagePopupGO = Object.Instantiate(Resources.Load("SceneGame/Prefabs/DamageGO")) as GameObject;
		DamagePopup dp = damagePopupGO.GetComponent<DamagePopup>();
		
		dp.Show(r, amount, boardSide);
		AddChild(damagePopupGO);
		
		Vector3 vec = targetA.transform.position;
		vec.y += .75f;
		vec.z = -1.51f;
		vec.x += Random.value *1 - .5f;
		vec.y += Random.value *1 - .5f;
		
		damagePopupGO.transform.localPosition = vec;
		
		if(bar!=null)
		{
			int hpSnapshot = r.targetHPSnapshot>-1?r.targetHPSnapshot:r.target.statsCurrent.hp;
			float percent = hpSnapshot/(float)r.target.statsCurrent.hpMax;
			bar.MoveTo(percent);
			bar.SetPulse(percent < .33f);
		}

	}
	
	/// <summary>
	/// Extra seconds before the target reacts: 0.45 for Fireball, 0.5 for Magic Missile and 0 for
	/// any other damage model.
	/// </summary>
	float SpellTimeDelay(string damageModel, float time)
	{
		if(damageModel == "Fireball")				return 0.45f;
		else if(damageModel == "Magic Missile")		return 0.5f;
		else										return 0f;
	}
}
