/*
 * Tests the battle rules in process: solver damage and effects, the NPC's spell choice and the
 * victory tests. The static constructor loads the spell, effect, talent and AI templates from the
 * repository once, before any Fight builds entities. Fight links a player and an NPC to a shared
 * empty board. Chain fakes a valid gem selection for SolveTurn, whose result series holds the
 * player's act and the NPC's reply. Damage varies by up to 20%, so many checks use ranges.
 * SceneGame.TURN_CURRENT is static, so each test sets it before anything reads it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DBEntities;
using UnityEngine;
using Xunit;

/// <summary>The battle rules, in-process: the solver's damage and effects, the NPC's choice of spell, the victory rules.</summary>
public class SolverTests
{
    static SolverTests()
    {
        string dir = Path.Combine(GameRun.Root, "src/Resources/Data/Templates");
        SpellTemplates.InitFromJSON(File.ReadAllText(Path.Combine(dir, "SpellTemplates.json")));
        EffectTemplates.InitFromJSON(File.ReadAllText(Path.Combine(dir, "EffectTemplates.json")));
        TalentTemplates.InitFromJSON(File.ReadAllText(Path.Combine(dir, "TalentTemplates.json")));
        AIRuleset.InitFromJSON(File.ReadAllText(Path.Combine(dir, "RedbullAI.json")));
    }

    /// <summary>A player knowing only these spells (stats 20 + the given points, 400 hp) against an NPC of the given
    /// skeleton type (1000 hp, weapon 50, defense 0), with a solver on an empty board, as SceneGame.build joins them.</summary>
    static (Solver solver, Entity player, NPC npc) Fight(int weapon, int magic, int skeleton, params int[] spells)
    {
        PlayerData pd = new PlayerData { StatWeapon = weapon, StatMagic = magic };
        foreach (int id in spells) pd.AddSpell(id);
        Entity player = new Player(pd);
        NPC npc = new NPC(new NPCData { SkeletonTypeID = skeleton });
        // The baseline is replaced before BuildAllStats, so the NPC's built stats come from these
        // values.
        npc.statsBaseline = new EntityStatsBaseline { hpMax = 1000, weapon = 50 };
        player.BuildAllStats();
        npc.BuildAllStats();
        // Both sides start at full hp, so damage can be read as maximum hp minus current hp.
        player.statsCurrent.hp = player.statsCurrent.hpMax;
        npc.statsCurrent.hp = npc.statsCurrent.hpMax;
        // A fresh Battle is placed in the session before the board is created.
        Session.GetInstance().currentBattle = new Battle();
        FrameGameBoard board = new FrameGameBoard();
        player.setBattleReferences(board, npc);
        npc.setBattleReferences(board, player);
        return (new Solver(null, board), player, npc);
    }

    static CommandGemSelection Chain(GemTypes type, int size, bool perfect = false) =>
        new CommandGemSelection(null) { type = Commands.GemSelectionValid, selectionType = type, selectionSize = size, isPerfect = perfect };

    [Fact]
    public void DamageIsTheChainsStatWithinTwentyPercentRaisedBySizeAndPerfectAndCutByDefenseAndResist()
    {
        var (solver, player, npc) = Fight(80, 180, 1, 1); // weapon 100, magic 200; Player Melee 1 (tuning 1)
        int plain = solver.SolveTurn(player, npc, Chain(GemTypes.Weapon, 3)).playerActNPC.damage;
        Assert.InRange(plain, 80, 120); // the weapon stat, not the strongest one
        // Weapon 100 × 1.63 is 163, and ±20% gives 130.4 to 195.6, hence 130 to 196.
        int big = solver.SolveTurn(player, npc, Chain(GemTypes.Weapon, 6, true)).playerActNPC.damage;
        Assert.InRange(big, 130, 196); // x (1 + 2 x 0.15 + 0.33)
        // Defense 0.5 halves the 80–120 range to 40–60, once current stats are rebuilt from the
        // changed baseline.
        npc.statsBaseline.defense = 0.5f;
        npc.BuildCurrentStats();
        Assert.InRange(solver.SolveTurn(player, npc, Chain(GemTypes.Weapon, 3)).playerActNPC.damage, 40, 60);
        // A full resist in the first slot makes weapon hits report immune and deal nothing.
        npc.resists = new float[] { 1f, 0, 0, 0 };
        SolverResult immune = solver.SolveTurn(player, npc, Chain(GemTypes.Weapon, 3)).playerActNPC;
        Assert.True(immune.isImmune);
        Assert.Equal(0, immune.damage);
    }

    [Fact]
    public void EachTurnTheNpcStrikesBackAndHitPointsAddUp()
    {
        var (solver, player, npc) = Fight(0, 0, 1, 1); // skeleton 1: rule set 0 (melee, fireball; its heal only after turn 2)
        SceneGame.TURN_CURRENT = 1;
        SolverResultSeries r = solver.SolveTurn(player, npc, Chain(GemTypes.Weapon, 3));
        // The NPC's hp dropped by exactly the reported damage, and the player's hp by the NPC's
        // reply.
        Assert.Equal(1000 - r.playerActNPC.damage, npc.statsCurrent.hp);
        Assert.NotNull(r.npcActPlayer);
        Assert.Equal(400 - r.npcActPlayer.damage, player.statsCurrent.hp);
        Assert.InRange(r.npcActPlayer.damage, 1, 50 * 1.2f * 1.2f * 1.5f); // weapon 50 x tuning x 20% x crit

        // A freeze landing after the turn's scan that leaves no move (only the bottom row of magic matched) deals new gems.
        GemTypes W = GemTypes.Weapon, M = GemTypes.Magic, P = GemTypes.Pet, O = GemTypes.Potion;
        // Rows cycle weapon, pet and potion from a shifted start.
        GemTypes[] Row(int shift) => Enumerable.Range(shift, 7).Select(i => new[] { W, P, O }[i % 3]).ToArray();
        GameRun.NewSingletons();
        // Only common gems at equal weight and a fixed map are set, so the refill after freezing
        // is drawn from these four types.
        Session.GetInstance().currentBattle = new Battle { gemSpecials = new List<NodeGemRule>(), gemCommons = new[] { W, M, P, O }.Select(t => new NodeGemCommon { id = t, weight = 1 }).ToList(),
            gemMap = new[] { Row(0), Row(1), Row(2), Row(0), Row(1), Enumerable.Repeat(M, 7).ToArray() } };
        Assets.GetInstance().ConstructorBlob();
        FrameGameBoard board = new FrameGameBoard();
        // Seven columns by six rows, matching the six rows of seven in gemMap.
        board.SetParameters(7, 6);
        board.Init("Gameboard", null, new GameObject("Gameboard_wrapper"));
        board.FreezeCellsByType(M);
        // Web waiting is turned off only while stepping frames, then turned back on for later
        // runs.
        Engine.WaitForWeb = false;
        for (int i = 0; i < 30; i++) { Engine.Frame(); board.Update(); }
        Engine.WaitForWeb = true;
        // The private cells array is read through reflection to inspect the board after the
        // freeze.
        Cell[,] cells = (Cell[,])typeof(FrameGameBoard).GetField("cells", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(board);
        // At least one unfrozen cell belongs to a valid cluster, so a playable move exists after
        // the deal.
        Assert.Contains(cells.Cast<Cell>(), c => !c.isFrozen && c.cluster != null && c.cluster.IsValid());
    }

    [Fact]
    public void ABleedTicksForAShareOfTheHitStacksAndRestartsWhenCastAgain()
    {
        var (solver, player, npc) = Fight(80, 0, 1, 4); // Heavy Slash: Bleeding, 40% of the hit a turn for 2 turns, stacking
        SceneGame.TURN_CURRENT = 1;
        int hit = solver.SolveTurn(player, npc, Chain(GemTypes.Weapon, 3)).playerActNPC.damage;
        Effect bleed = npc.effects.Single(e => e.template.name == "Bleeding");
        // The tick is 40% of the hit, allowing ±0.2 for rounding.
        Assert.InRange(bleed.damage, hit * 0.4f - 0.2f, hit * 0.4f + 0.2f);
        Assert.InRange(npc.statsCurrent.hp, 1000 - hit - bleed.damage - 1, 1000 - hit - bleed.damage + 1); // the hit and the first tick
        Assert.Equal(1, bleed.turnsRemaining);
        // A second cast adds a stack and resets the remaining turns, which read 1 again after this
        // turn's tick.
        solver.SolveTurn(player, npc, Chain(GemTypes.Weapon, 3));
        bleed = npc.effects.Single(e => e.template.name == "Bleeding");
        Assert.Equal(2, bleed.stacks);
        Assert.Equal(1, bleed.turnsRemaining);
        npc.effects.Clear();
        npc.ApplyEffect(new Effect(EffectTemplates.Get("Corroded"), 1));
        npc.ApplyEffect(new Effect(EffectTemplates.Get("Corroded"), 2));
        npc.BuildCurrentStats();
        Assert.Equal(-0.2f, npc.statsCurrent.defense, 3); // two stacks of -0.1
    }

    [Fact]
    public void TheNpcPicksOnlyRulesWhoseTestsPassAndSkipsSpellsUnderCooldown()
    {
        var (_, player, npc) = Fight(0, 0, 1, 1); // rule set 0: melee 3, fireball 1, heal 1 after turn 2 (cooldown 2)
        SceneGame.TURN_CURRENT = 2;
        // Over 100 picks at turn 2, the heal never appears.
        Assert.DoesNotContain("NPC Heal", Enumerable.Range(0, 100).Select(i => npc.Act().template.name));
        SceneGame.TURN_CURRENT = 3;
        List<string> casts = Enumerable.Range(0, 300).Select(i => npc.Act().template.name).ToList();
        List<int> heals = Enumerable.Range(0, casts.Count).Where(i => casts[i] == "NPC Heal").ToList();
        Assert.NotEmpty(heals);
        // Gaps of at least 3 between heals mean the two-turn cooldown skips the heal on the next
        // two picks.
        Assert.All(heals.Zip(heals.Skip(1), (a, b) => b - a), gap => Assert.True(gap >= 3));

        var (_, player5, npc5) = Fight(0, 0, 5, 1); // rule set 4: regenerate only while the player is above 50%
        // 40% hp is below the 50% the regenerate rule needs.
        player5.statsCurrent.hp = player5.statsCurrent.hpMax * 4 / 10;
        Assert.DoesNotContain("NPC Regenerate", Enumerable.Range(0, 100).Select(i => npc5.Act().template.name));
    }

    [Fact]
    public void VictoryRulesPassOnlyWhenEveryTestHolds()
    {
        var (_, player, npc) = Fight(0, 0, 1, 1);
        AIRule Rule(params (string field, string test, string value, string type)[] tests) =>
            new AIRule { tests = tests.Select(t => new AITest { field = t.field, test = t.test, value = t.value, valueType = t.type }).ToArray() };
        AIRule enemyDown = Rule(("enemy hp", "=", "0", "int"));
        Assert.False(DefinedTests.handleTest(enemyDown, player, npc));
        npc.statsCurrent.hp = 0;
        Assert.True(DefinedTests.handleTest(enemyDown, player, npc));
        npc.statsCurrent.hp = 299; // 29.9% counts as 29
        SceneGame.TURN_CURRENT = 6;
        // 29% is under 30 and turn 6 is over 5, so both tests pass.
        Assert.True(DefinedTests.handleTest(Rule(("enemy hp", "<", "30", "percent"), ("turn count", ">", "5", "int")), player, npc));
        // Turn 6 is not over 6, so one failing test fails the whole rule.
        Assert.False(DefinedTests.handleTest(Rule(("enemy hp", "<", "30", "percent"), ("turn count", ">", "6", "int")), player, npc));
        Assert.False(DefinedTests.handleTest(Rule(("stars", "=", "3", "int")), player, npc));
        // A rule with no tests passes.
        Assert.True(DefinedTests.handleTest(new AIRule(), player, npc));
    }
}
