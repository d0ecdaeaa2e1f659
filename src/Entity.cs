using Spine;
using System.Collections.Generic;
using System;
using UnityEngine;
using DBEntities;

/// <summary>
/// Defines all the actual data values for Players and NPCs.
/// Base level Enity class just defines the interface.
/// </summary>
public class Entity 
{
    /// <summary>
    /// Source record for stats and avatar loading; NPC and Player cast it to their own data types,
    /// so it must match the subclass.
    /// </summary>
    protected DBEntities.EntityData entityData;
    public string name;
    public int level;

    /// <summary>
    /// Accumulates signed HP changes for one spell pass; applied by HPModSeal and cleared by
    /// HPModReset or HPModSeal.
    /// </summary>
    protected float hpMod; // Tracks damage during attacks (to estimate fatal damagge)

    public Inventory inventory;
    public Dictionary<string, int> cooldowns; // Cooldowns for abilities (in turns)
    public List<Effect> effects;

    public CustomizableAvatar myAvatar; // User
    public Avatar petAvatar; // Pet
    public EntityType type; // Player and NPC Only

    protected FrameGameBoard gameBoard; // For AI ruleset evaluations
    protected Entity gameEnemyEntity; // For AI ruleset evaluations

    /// <summary>
    /// Read only when it has at least four entries; shorter or null arrays give zero resist on
    /// every slot.
    /// </summary>
    public float[] resists; // Weapon, Magic, Pet, Potion

    public EntityStatsBaseline statsBaseline = new EntityStatsBaseline();
    public EntityStatsCurrent statsCurrent = new EntityStatsCurrent();
    
    /// <summary>
    /// Baseline Stats lay in the background, and are modified with percentage modifiers to get the CurrentStats
    /// in a dynamic way.  Class specialized for handling all the dynamic modifications needed.
    /// </summary>
    public enum Stats {
        Undefined,
        hpMax,
        offense,
        defense,
        weapon,
        magic,
        potion,
        pet
    }
    
    public Entity(DBEntities.EntityData entityData) {
        this.entityData = entityData;
        inventory = new Inventory();
        cooldowns = new Dictionary<string, int>();
        effects = new List<Effect>();        
    }

    /// <summary>
    /// The Action to take for this character in combat.
    /// </summary>
    /// <returns></returns>
    public virtual Spell Act() {
        return null;
    }

    /// <summary>
    /// Update all stats
    /// </summary>
    public virtual void BuildBaselineStats() {
    }
    public virtual void BuildCurrentStats() {
    }
    public virtual void BuildAllStats() {
    }

    /// <summary>
    /// Just a fortification line to make sure we don't try killing
    /// an entity more than once.
    /// </summary>
    /// <returns></returns>
    public bool Dead() {
        return statsCurrent.hp <= 0.0f;
    }

    /// <summary>
    /// Reset things like cooldowns and other stuff after a battle
    /// </summary>
    public void CombatReset() {
        cooldowns = new Dictionary<string, int>();
        effects = new List<Effect>();
    }

    /// <summary>
    /// Resolve modifier operations for the Build... methods
    /// </summary>
    /// <param name="v"></param>
    /// <param name="mod"></param>
    /// <param name="op"></param>
    protected void ModValue(ref float v, float mod, string op) {
        switch (op) {
            case "+":
                v = v + mod;
                break;
            case "-":
                v = v - mod;
                break;
            case "*":
                v = v + v * mod; // Assumes +X, -X or *X values
                break;
        }
    }

    // Reset all HP modifications that were accumulated during a spell processing
    public void HPModReset() { hpMod = 0.0f; }
    
    // Modify the damage to be applied. Because of Taunts and health drain, we need to grab the
    // total amount of hp modification for a spell for fatality checks.
    public void HPMod(float val) { hpMod += val; }

    // The latest pass of HP modification is done and we want to put this into effect
    public void HPModSeal() {
        // Rounding happens once on the summed value, so several small fractional changes in one
        // pass can add up to a whole point.
        if (hpMod != 0.0f)
            statsCurrent.hp = Mathf.Clamp(statsCurrent.hp + Mathf.RoundToInt(hpMod), 0, statsCurrent.hpMax);
        hpMod = 0.0f;
    }

    // Would another round of HP modification cause the character to perish? Used to figure out
    // if we want to allow another round to given apply effects.
    public bool IsHPModFatal() {
        // Damage accumulates as a negative sum, so a total loss at least equal to hp counts as
        // fatal.
        return -hpMod >= statsCurrent.hp;
    }

    // Estimate the HP after next "mod pass"
    public int GetHPEstimated() { return Mathf.Clamp((statsCurrent.hp + Mathf.RoundToInt(hpMod)),0, statsCurrent.hpMax); }

    public float WeaponResist { get { return (resists != null && resists.Length >= 4 ? resists[0] : 0.0f); } }
    public float MagicResist { get { return (resists != null && resists.Length >= 4 ? resists[1] : 0.0f); } }
    public float PetResist { get { return (resists != null && resists.Length >= 4 ? resists[2] : 0.0f); } }
    public float PotionResist { get { return (resists != null && resists.Length >= 4 ? resists[3] : 0.0f); } }


    /// <summary>
    /// Destroy is called on an existing avatar, but the reference is not cleared, so a new avatar
    /// is only created when myAvatar is null.
    /// </summary>
    public void LoadAvatar() {
        
        if (myAvatar != null) {
            myAvatar.Destroy();
        }
        
        if (myAvatar == null) {
            GameObject avatar = new GameObject("Avatar");
            myAvatar = avatar.AddComponent<CustomizableAvatar>();
            myAvatar.entity = this;
            myAvatar.Init();
            // Subscribe before Load so a completion raised during Load still reaches
            // OnAvatarLoadComplete.
            myAvatar.OnLoadComplete += OnLoadComplete;
            myAvatar.Load(entityData);
        }
    }

    private void OnLoadComplete(Avatar avt) {
        if (OnAvatarLoadComplete != null) {
            OnAvatarLoadComplete(this);
        }
    }

    public delegate void onEvent(Entity entity);
    public event onEvent OnAvatarLoadComplete;

    public void LoadPetAvatar() {

        // Falls back to item 23 when the entity has no pet set (Pet of zero or below).
        int pid = 23;
        if (entityData.Pet > 0) {
            pid = entityData.Pet;
        }

        // The pet avatar object is created once and reused; later calls only load a new texture
        // into it.
        if (petAvatar == null) {
            GameObject avatar = new GameObject("PetAvatar");
            petAvatar = avatar.AddComponent<Avatar>();
            petAvatar.entity = this;
            petAvatar.isPet = true; // Make sure to fix skins for the pet
            petAvatar.Init();           
        }

        DBEntities.Item pet = DataManager.GetInstance().GetItem(pid);
        Debug.Log("Pet ? " + (pet != null));
        Debug.Log("pet.FileTexture ? " + (AssetPath.GetItemTexture(pet, entityData.Gender) != null));
        Debug.Log("pet.FileAtlas ? " + (AssetPath.GetItemAtlas(pet) != null));
        Debug.Log("pet.FileSkeleton ? " + (AssetPath.GetItemSkeleton(pet) != null));
        petAvatar.Load(AssetPath.GetItemTexture(pet, entityData.Gender), 3);
    }

    public void SwitchToFore(){
        myAvatar.SwitchToFore();
    }

    public void SwitchToBack(){
        myAvatar.SwitchToBack();
    }

    public DBEntities.EntityData EntityData { get { return entityData; } }
    /// <summary>
    /// Null when SkeletonTypeID has no entry in SkeletonTypes.map.
    /// </summary>
    public SkeletonType SkeletonType { get { return SkeletonTypes.Get(entityData.SkeletonTypeID); } }

    /// <summary>
    /// Throw my own copy of these values in here for AI ruleset evaluation
    /// We stash away a reference to the GameObject and 
    /// CurrentStats.hp value of the passed in refs so we can refer to them.
    /// </summary>
    /// <param name="gameBoard"></param>
    /// <param name="gameEnemyEntity"></param>
    public void setBattleReferences(FrameGameBoard gameBoard, Entity gameEnemyEntity) {
        this.gameBoard = gameBoard;
        this.gameEnemyEntity = gameEnemyEntity;
    }

    public void clearBattleReferences() {
        gameBoard = null;
        gameEnemyEntity = null;
    }
    
    public DBEntities.EntityData getEntityData() {
        return entityData;
    }

    
    /// <summary>
    /// Add stack+ here. The number of times you want a repeated spell to be processed. Only one time (turn based) events
    /// are included (casting a weapon or potion, but not healing, damage over time effects as that spell would already have
    /// been processed at that turn.)
    /// </summary>
    /// <param name="effect"></param>
    /// <returns></returns>
    public bool ApplyEffect(Effect effect) {
        
        bool addNewEffect = true;
        if (!effect.template.isParallel) { // Checks if this effect cannot be applied on "top" of another effect
            foreach (Effect cur in effects) {
                if (cur.template.name == effect.template.name) {
                    cur.duration = cur.turnsRemaining = effect.duration;
                    addNewEffect = false; // Signals that we would extend a pre-existing effect instead.
                    
                    // Weapon/Magic/Pot/Pet that implement duration but not stack adjustment such as AP Control
                    if (effect.template.isStack) {
                        cur.stacks = Mathf.Min(cur.stacks + 1, effect.template.stackMax);
                    }
                    cur.damage = effect.damage;
                }
            }
        }
        
        // A new stacking effect always starts at stackInitial, whatever stacks it was created
        // with.
        if (addNewEffect) {
            if (effect.template.isStack) {
                effect.stacks = effect.template.stackInitial;
            }
            effects.Add(effect);
        }
        
        return addNewEffect;        
    }

    public bool HasEffect(string name) {
        foreach(Effect eff in effects) {
            if (eff.template.name == name) {
                return true;
            }
        }
        return false;
    }

    public bool HasStatus(Statuses status ) {
        foreach (Effect eff in effects) {
            if (eff.template.status == status) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Base entities get a random element on every call, so two calls can disagree.
    /// </summary>
    public virtual NPCElements GetElementalType() {
        List<NPCElements> el = new List<NPCElements>() { NPCElements.Fire, NPCElements.TitanOfHeat, NPCElements.Water, NPCElements.Rock, NPCElements.Metal,
                                                         NPCElements.TitanOfEnergy, NPCElements.TitanOfMagic, NPCElements.Wood, NPCElements.Earth, NPCElements.Air,
                                                         NPCElements.TitanOfTheElements };
        return el[UnityEngine.Random.Range(0, el.Count)];
    }

}
