/*
 * Builds the player's combat side from saved player data. The constructor sorts every player spell
 * the data grants into one list per gem type. GetSpellCast picks a spell for a matched gem type,
 * preferring healing or unfreezing potions when health is low or the gems are frozen. Stats are
 * computed in two passes: BuildBaselineStats turns saved stat points into baseline values, and
 * BuildCurrentStats layers active effects on top, so the baseline must be built first. Talents are
 * cached by name and checked against the equipped set and a probability roll.
 */
using DBEntities;
using System.Collections.Generic;
using UnityEngine;

public class Player : Entity {

    /// <summary>
    /// Single shared Player reference, reachable without an instance.
    /// </summary>
    public static Player me;

    
    /// <summary>
    /// Talent objects keyed by name, filled lazily by GetTalent or in bulk by AddTalents.
    /// </summary>
    private Dictionary<string, Talent> talents = new Dictionary<string, Talent>();
    /// <summary>
    /// Holds one list per gem type. The constructor creates exactly four keys, so a lookup by any
    /// other GemTypes value throws KeyNotFoundException.
    /// </summary>
    private Dictionary<GemTypes, List<SpellTemplate>> knownSpells = new Dictionary<GemTypes, List<SpellTemplate>>();

    public Player(PlayerData entityData) : base(entityData) {
        type = EntityType.Player;
        
        knownSpells.Add(GemTypes.Magic, new List<SpellTemplate>());
        knownSpells.Add(GemTypes.Pet, new List<SpellTemplate>());
        knownSpells.Add(GemTypes.Potion, new List<SpellTemplate>());
        knownSpells.Add(GemTypes.Weapon, new List<SpellTemplate>());

        List<SpellTemplate> allPlayerSpells = SpellTemplates.GetAllPlayerSpells();

        // The upgrade check runs before the spell loop, so for players without that upgrade the
        // removed spell never reaches knownSpells.
        if (!entityData.HasUpgrade(16)) // Phoenix feather
            entityData.RemoveSpell(97); // Super Item


        foreach (SpellTemplate sT in allPlayerSpells) {
            if (entityData.HasSpell(sT.id)) {
                AddSpellTemplate(sT);
            }
        }
        
    }

    /// <summary>
    /// Keeps each list free of duplicates. A spell lands in the list for its own gemType, which
    /// must be one of the four keys.
    /// </summary>
    private void AddSpellTemplate(SpellTemplate spellT) {
        if (!knownSpells[spellT.gemType].Contains(spellT)) {
            knownSpells[spellT.gemType].Add(spellT);
        }
    }

    /// <summary>
    /// Returns a spell for the matched gem type. With no known spells of that type it falls back to
    /// the Player Melee 1 template; otherwise potions get the priority checks below and every other
    /// type gets a random pick.
    /// </summary>
    public Spell GetSpellCast(CommandGemSelection c) {

        if (knownSpells[c.selectionType].Count > 0) {
            List<SpellTemplate> knownSpellsList = knownSpells[c.selectionType];

            // Health as a fraction of the maximum, e.g. 30 of 400 hp gives 0.075.
            float myCurHP = ((float)statsCurrent.hp / (float)statsCurrent.hpMax);

            bool minorPotion = false;
            bool majorPotion = false;

            // These flags are computed for any gem type but are read only in the potion branch.
            foreach (SpellTemplate st in knownSpellsList) {
                if (st.name == "Minor Healing Potion")
                    minorPotion = true;
                if (st.name == "Major Healing Potion")
                    majorPotion = true;
            }

            if (c.selectionType == GemTypes.Potion) {

                // The branches form an else-if chain. At 0.1 or below, healing wins. Above that, a
                // frozen board is checked before the 0.4 band, so at 0.3 with a frozen board and
                // no Unfreeze Gems known, healing is skipped and the random pick runs.
                if (myCurHP <= 0.1f) {
                    // Attempt Major Potion if known, else Minor otherwise
                    if (majorPotion)
                        return new Spell(this, SpellTemplates.Get("Major Healing Potion"), SceneGame.TURN_CURRENT, -1); // Player can only cast potions they're familiar with.
                    // If minor not available, defaults to continuing to random case below
                    if (minorPotion)
                        return new Spell(this, SpellTemplates.Get("Minor Healing Potion"), SceneGame.TURN_CURRENT, -1);
                } else if (gameBoard.IsTypeFrozen(GemTypes.Undefined)) { // If gems are frozen, we should look for the deep freeze defrost!
                    foreach (SpellTemplate st in knownSpellsList) {
                        if (st.name == "Unfreeze Gems")
                            return new Spell(this, st, SceneGame.TURN_CURRENT, -1);
                    }
                }
                else if (myCurHP <= 0.4f) {
                    // At 0.25 or below the major potion is always tried, and between 0.25 and 0.4
                    // it gets a 40 percent roll. If it is unknown or the roll fails, the minor
                    // potion is used when known.
                    if (myCurHP <= 0.25f || UnityEngine.Random.value <= 0.4f) { // If super low hp or random chance in BestLife case met
                        if (majorPotion)
                            return new Spell(this, SpellTemplates.Get("Major Healing Potion"), SceneGame.TURN_CURRENT, -1); // Player can only cast potions they're familiar with.
                    }
                    if (minorPotion) {
                        return new Spell(this, SpellTemplates.Get("Minor Healing Potion"), SceneGame.TURN_CURRENT, -1);
                    }
                }
            }

            // Rounding value*(count-1) gives the end indices half the share of the middle ones.
            // With 3 spells, values under 0.25 pick 0, values from 0.25 to 0.75 pick 1, and the
            // rest pick 2. With one spell the index is always 0.
            int idx = Mathf.RoundToInt(UnityEngine.Random.value * (knownSpellsList.Count - 1));
            return new Spell(this, knownSpells[c.selectionType][idx], SceneGame.TURN_CURRENT, -1);
        }
        return new Spell(this, SpellTemplates.Get("Player Melee 1"), SceneGame.TURN_CURRENT, -1);
    }

    /// <summary>
    /// Picks uniformly among all known spells of every type, since the int form of Random.Range
    /// excludes its upper bound. At least one known spell is needed, because an empty list has no
    /// index 0.
    /// </summary>
    public override Spell Act() {
        // Temporary method for demo
        List<SpellTemplate> allKnownSpells = new List<SpellTemplate>();
        foreach (List<SpellTemplate> spl in knownSpells.Values) {
            allKnownSpells.AddRange(spl);
        }
        return new Spell(this, allKnownSpells[UnityEngine.Random.Range(0, allKnownSpells.Count)], SceneGame.TURN_CURRENT, -1);
    }

    /// <summary>
    /// Creates a Talent from its template on first request and caches it, so later calls return the
    /// same object.
    /// </summary>
    public Talent GetTalent(string name) {
        if (!talents.ContainsKey(name)) {
            TalentTemplate tt = TalentTemplates.Get(name);
            Talent td = new Talent(tt);
            talents[name] = td;
        }
        return talents[name];
    }

    /// <summary>
    /// Returns false for undefined or unequipped talents. A negative template probability means the
    /// talent always fires. Otherwise Random.value, which lies in 0 to 1 inclusive, must not exceed
    /// the probability, so a probability of 1 always fires.
    /// </summary>
    public bool CanTriggerTalent(string name) {
        TalentTemplate tt = TalentTemplates.Get(name);
        if (tt == null) {
            Debug.Log("ERROR: Talent not defined!");
            return false;
        }
        
        if (((PlayerData)entityData).IsTalentEquipped(tt.id)) {            
            bool always = tt.probability < 0.0f;
            bool couldTrigger = UnityEngine.Random.value <= tt.probability;
            return always || couldTrigger;
        }
        return false;
    }

    /// <summary>
    /// True only when a talent template named Hard Mode exists and the player has it equipped.
    /// </summary>
    public bool HardMode() {
        TalentTemplate tt = TalentTemplates.Get("Hard Mode");
        if (tt == null)
            return false;

        return ((PlayerData)entityData).IsTalentEquipped(tt.id);
    }

    /// <summary>
    /// Adds the saved stat points into the Core fields, then sets each baseline to a fixed base
    /// plus its core. Hp gets 10 per core point, e.g. an hpCore of 5 gives 400 + 50 = 450.
    /// </summary>
    public override void BuildBaselineStats() {

        PlayerData pD = this.entityData as PlayerData;

        statsBaseline.weaponCore += pD.StatWeapon;
        statsBaseline.magicCore += pD.StatMagic;
        statsBaseline.petCore += pD.StatPet;
        statsBaseline.potionCore += pD.StatPotion;
        statsBaseline.hpCore += pD.StatHP;

        int weapon = 20;
        int magic = 20;
        int pet = 20;
        int potion = 20;

        int hpMax = 400;
        statsBaseline.weapon = weapon + statsBaseline.weaponCore;
        statsBaseline.magic = magic + statsBaseline.magicCore;
        statsBaseline.pet = pet + statsBaseline.petCore;
        statsBaseline.potion = potion + statsBaseline.potionCore;
        statsBaseline.hpMax = hpMax + Mathf.RoundToInt(statsBaseline.hpCore * 10.0f);
    }

    public override void BuildCurrentStats() {

        // Starts from the baseline values and applies effects in list order, so order matters when
        // ops are mixed: a base of 100 with +10 then *0.5 gives 165, but *0.5 then +10 gives 160.
        float hpMax = statsBaseline.hpMax;
        float offense = statsBaseline.offense;
        float defense = statsBaseline.defense;

        float weapon = statsBaseline.weapon;
        float magic = statsBaseline.magic;
        float potion = statsBaseline.potion;
        float pet = statsBaseline.pet;

        // Needed to preserve the hp % forgreater than or less than the current max
        float hpPercent = (float)statsCurrent.hp / (float)statsCurrent.hpMax;

        foreach (Effect eff in effects) {
            // Stacking effects scale by their stack count, e.g. 3 stacks at 0.1 give 0.3, which
            // under * turns a weapon of 30 into 39.
            float val = eff.template.isStack ? eff.stacks * eff.float1 : eff.float1;

            // Statuses (Numbny, Lean, Fast, Slow...)
            if (eff.template.op == "+" || eff.template.op == "-" || eff.template.op == "*")
            {
                // Calc Bonuses
                switch (eff.template.stat) {
                    case Stats.hpMax:
                        ModValue(ref hpMax, val, eff.template.op);
                        break;

                    case Stats.offense:
                        ModValue(ref offense, val, eff.template.op);
                        break;

                    case Stats.defense:
                        ModValue(ref defense, val, eff.template.op);
                        break;

                    case Stats.weapon:
                        ModValue(ref weapon, val, eff.template.op);
                        break;
                    case Stats.magic:
                        ModValue(ref magic, val, eff.template.op);
                        break;
                    case Stats.pet:
                        ModValue(ref pet, val, eff.template.op);
                        break;
                    case Stats.potion:
                        ModValue(ref potion, val, eff.template.op);
                        break;

                }
            }
            // Special Bonus (Linked to Talant, Perception...)
            else
            {
                // Ops other than +, - and * change no stat here.
                switch (eff.template.op) {
                    // Nothing for now... Damage transformation occur through Spell
                    case "Custom Stuff":
                        break;
                }
            }
        }


        // Offense and defense stay floats, while the other stats are rounded to integers.
        statsCurrent.defense = defense;
        statsCurrent.offense = offense;
        statsCurrent.hpMax = Mathf.RoundToInt(hpMax);
        statsCurrent.weapon = Mathf.RoundToInt(weapon);
        statsCurrent.magic = Mathf.RoundToInt(magic);
        statsCurrent.potion = Mathf.RoundToInt(potion);
        statsCurrent.pet = Mathf.RoundToInt(pet);

        // Current hp is rescaled to the new maximum, so a ratio of 0.5 with a new hpMax of 500
        // gives 250 hp.
        statsCurrent.hp = Mathf.RoundToInt(statsCurrent.hpMax * hpPercent);
    }

    /// <summary>
    /// The baseline must be built before the current stats, since the second pass reads it.
    /// </summary>
    public override void BuildAllStats() {
        BuildBaselineStats();
        BuildCurrentStats();
        Debug.Log("Player stats   we:" + statsCurrent.weapon + " ma:" + statsCurrent.magic + " pe:" + statsCurrent.pet + " po:" + statsCurrent.potion + " hp:" + statsCurrent.hpMax);
    }

    /// <summary>
    /// Talents are keyed by the template's name. A key already present, whether from this list or
    /// from an earlier GetTalent, makes Dictionary.Add throw ArgumentException.
    /// </summary>
    public void AddTalents(List<string> talentNames) {
        foreach (string s in talentNames) {
            TalentTemplate tt = TalentTemplates.Get(s);
            Talent nt = new Talent(tt);
            talents.Add(tt.name, nt);
        }
    }
}
