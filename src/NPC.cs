using Spine;
using System.Collections.Generic;
using System;
using UnityEngine;
using DBEntities;

using System.Linq;

public class NPC : Entity {

    public NPC(NPCData entityData) : base(entityData) {
        type = EntityType.NPC;
    }

    public override Spell Act() {
        
        // Each AI basically follows a script. We grab the one we use and evalute some basic
        // instructions in order to determine what spell to fire off.
        List<AIRule> aiRules = AIRuleset.GetRuleSet(SkeletonType.AIRuleSet);

        // Remove all the rules for spells currently under cooldown (don't re-cast them).
        // We then decrement all the actual cooldown timers.
        cooldowns = cooldowns.Where(kvp => kvp.Value > 0).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        // Iterates over a copy because cooldowns is changed inside the loop. Entries reaching zero
        // stay this turn and are pruned on the next call.
        Dictionary<string, int> cooldown = cooldowns.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        foreach (KeyValuePair<string, int> kvp in cooldown) {
            aiRules = aiRules.Where(p => SpellTemplates.Get(p.spell).name != kvp.Key).ToList();
            cooldowns[kvp.Key]--;
        }

        // Work through the current rules to see which of them pass
        for (int i = aiRules.Count-1; i >= 0; i--) {
            AIRule rule = aiRules[i];
            if (!handleTests(rule)) {
                aiRules.RemoveAt(i);
            }
        }

        // Figure out total weighted chance of spell selection based
        // on tests that passed (destroyed spell rules efefctively)
        float totalWeights = 0.0f;
        for (int i=0; i<aiRules.Count; i++) {
            totalWeights += aiRules[i].chance;
        }

        // Coin flip :)
        float coin = UnityEngine.Random.value * totalWeights;
        float total = 0.0f;
        AIRule useThisRule = null;
        for (int i = 0; i < aiRules.Count; i++) {

            // Incrimentally add up the chance values from rules. 
            // Break when we've passed the 'coin value':  total >= coin;
            // The rule that was stepped across when passing 'coin value' should fire.
            total += aiRules[i].chance; 
            // Example with chances 1, 3 and coin 2.5: totals are 1 then 4, so the second rule is
            // picked.
            if (total >= coin) {
                useThisRule = aiRules[i];
                break;
            }
        }

        // No rule is available this turn, so no spell is cast.
        if (useThisRule == null) {
            return null;
        }

        // Determine what spell we should be casting from this rule point.
        SpellTemplate spellT = SpellTemplates.Get(useThisRule.spell);

        // Handle cooldowns before casting spell
        if (spellT.cooldown != 0) {
            // Stored only after selection, so the spell is filtered out from the next Act onward.
            this.cooldowns[spellT.name] = spellT.cooldown;
        }
        
        Debug.Log("Casting: " + spellT.name);
        return new Spell(this, spellT, 1, SceneGame.TURN_CURRENT);
    }

    // Go through the tests to see if we pass or fail
    private bool handleTests(AIRule rule) {
        if (rule.tests != null) {
            int val;
            foreach (AITest test in rule.tests) {

                switch (test.field) {

                    case "cages left":
                        if (test.valueType == "int") {
                            int leftSide = gameBoard.cagesCurrent;
                            val = int.Parse(test.value);
                            if (!DefinedTests.intTest(test.test, val, leftSide))
                                return false;
                        } else {
                            // Invalid condition : False;
                            return false;
                        }
                        break;

                    case "enemy hp":
                        if (test.valueType == "percent") {
                            // Note: Integer division returns floored results, so if a character is at 40-49.9 percent hp both return 4 [40]
                            int leftSide = gameEnemyEntity.statsCurrent.hp * 10 / gameEnemyEntity.statsCurrent.hpMax * 10;
                            val = int.Parse(test.value);
                            if (!DefinedTests.intTest(test.test, val, leftSide))
                                return false;
                        } else if (test.valueType == "int") {
                            val = int.Parse(test.value);
                            if (!DefinedTests.intTest(test.test, val, gameEnemyEntity.statsCurrent.hp))
                                return false;
                        } else {
                            // Invalid condition : False;
                            return false;
                        }
                        break;


                    case "turn count":
                        if (test.valueType == "int") {
                            val = int.Parse(test.value);
                            if (!DefinedTests.intTest(test.test, val, SceneGame.TURN_CURRENT))
                                return false;
                        } else {
                            // Invalid condition : False;
                            return false;
                        }
                        break;

                    default:
                        return false;
                }

            }
        }
        // No tests, just accept this rule
        return true;
    }

    // AI has custom logic for evaluations. This function does not need to set any
    // stats on the NPC (specifically .hpMax) because they are not modifiable. 
    // Should set baseline stats based on level and the pre-set offense/defense values
    // from the database.
    public override void BuildBaselineStats() {
    }

    public override void BuildCurrentStats() {

        // Unlike Player, the baseline HP is scaled by modHP before any effects.
        float hpMax = statsBaseline.hpMax * statsBaseline.modHP;
        float offense = statsBaseline.offense;
        float defense = statsBaseline.defense;
        float weapon = statsBaseline.weapon;
        float magic = statsBaseline.magic;
        float potion = statsBaseline.potion;
        float pet = statsBaseline.pet;

        foreach (Effect eff in effects) {
            // Stacking effects scale linearly: 3 stacks of 0.1 give 0.3.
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
                switch (eff.template.op) {
                    // Nothing for now... Damage transformation occur through Spell
                    case "Custom Stuff":
                        break;
                }
            }
        }

        // We're not storing float values in stats, but integers, so we round to nearest.
        statsCurrent.defense = defense;
        statsCurrent.offense = offense;
        statsCurrent.hpMax = Mathf.RoundToInt(hpMax);
        statsCurrent.weapon = Mathf.RoundToInt(weapon);
        statsCurrent.magic = Mathf.RoundToInt(magic);
        statsCurrent.potion = Mathf.RoundToInt(potion);
        statsCurrent.pet = Mathf.RoundToInt(pet);

        // NPCs keep absolute HP and only cap it when the maximum drops, unlike Player which keeps
        // the percentage.
        statsCurrent.hp = Mathf.Min(statsCurrent.hpMax, statsCurrent.hp);
    }

    public override void BuildAllStats() {
        BuildBaselineStats();
        BuildCurrentStats();
    }
    
    public override NPCElements GetElementalType() {
        return ((NPCData)entityData).Element;
    }

}
