using System.IO;
using System.Linq;
using DBEntities;
using Xunit;

/// <summary>The shipped data files, read through the game's own loaders: every id that names another meets it.</summary>
public class DataTests
{
    [Fact]
    public void TheShippedDataLoadsAndItsCrossReferencesMeet()
    {
        string dir = Path.Combine(GameRun.Root, "src/Resources/Data/Templates");
        SpellTemplates.InitFromJSON(File.ReadAllText(Path.Combine(dir, "SpellTemplates.json")));
        EffectTemplates.InitFromJSON(File.ReadAllText(Path.Combine(dir, "EffectTemplates.json")));
        TalentTemplates.InitFromJSON(File.ReadAllText(Path.Combine(dir, "TalentTemplates.json")));
        AIRuleset.InitFromJSON(File.ReadAllText(Path.Combine(dir, "RedbullAI.json")));
        GameData.Init("", false);
        var appDB = new Sqo.Siaqodb(Path.Combine(GameRun.Root, "src/StreamingAssets/AppDB"));
        var items = appDB.Cast<Item>().Select(i => i.ID).ToHashSet();
        var npcs = appDB.Cast<NPCData>().Select(n => n.ID).ToHashSet();

        Assert.True(GameData.GetAllStories().Count >= 2);
        foreach (Story story in GameData.GetAllShopStories())
            foreach (RewardItem r in story.shopItems.Where(r => r.type == RewardItemType.Item))
                Assert.Contains(r.itemID, items);
        foreach (Quest quest in GameData.GetAllQuests())
            foreach (Battle battle in quest.battles ?? new Battle[0])
                foreach (NPCInfo npc in battle.npcInfo)
                    Assert.Contains(npc.ID, npcs);
        foreach (SpellTemplate spell in SpellTemplates.GetAllSpells())
            foreach (STEffect effect in spell.effects ?? new STEffect[0])
                Assert.NotNull(EffectTemplates.Get(effect.effectName));
        foreach (AIRule rule in AIRuleset.AIRuleSets.SelectMany(set => set).Where(r => r.action == "cast"))
            Assert.NotNull(SpellTemplates.Get(rule.spell));
        foreach (int spell in new[] { 1, 2, 3, 31, 36, 46 })
            Assert.NotNull(SpellTemplates.Get(spell));
        foreach (int item in new[] { 322, 323, 324, 57, 7, 24, 23, 181, 174 })
            Assert.Contains(item, items);
        foreach (string talent in new[] { "Funny", "Hard Mode", "Chain Reaction", "Chemical Warfare", "Wizardry", "Arsenal", "Untamable" })
            Assert.NotNull(TalentTemplates.Get(talent));
    }
}
