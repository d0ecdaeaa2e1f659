/*
 * Tests PlayerData's bit-packed unlocks and quest bytes directly. It also checks the merge of a
 * record without an id into the user's own record when DataManagerMobile loads a local store. The
 * merge test writes a Siaqodb store and points GAME_DATA at it. It then builds the manager and
 * reads back both the result and the store.
 */
using System;
using System.IO;
using System.Linq;
using DBEntities;
using Sqo;
using UnityEngine;
using Xunit;

public class PlayerDataTests
{
    [Fact]
    public void IdNIsBitNMinus1MostSignificantFirstAsTheLeaderboardReadsItAndArraysGrowForLargerIds()
    {
        PlayerData p = new PlayerData();
        p.AddItem(1); p.AddItem(10); p.AddSpell(8); p.AddUpgrade(9);
        // Id N is bit N−1 counted from the most significant bit: item 1 is 0x80 in byte 0, item 10
        // is 0x40 in byte 1, and spell 8 is 0x01 in byte 0.
        Assert.Equal(new byte[] { 0x80, 0x40 }, p.Items.Take(2));
        Assert.Equal(0x01, p.Spells[0]);
        LeaderboardRank rank = new LeaderboardRank { Upgrades = p.Upgrades };
        Assert.True(rank.HasUpgrade(9) && !rank.HasUpgrade(8) && !rank.HasUpgrade(10));

        // Item 2000 is bit 1999 in byte 249, so the array grows; 5000 lies past its end and reads
        // as absent.
        p.AddItem(2000);
        p.RemoveItem(new Item { ID = 1 });
        Assert.True(p.HasItem(2000) && p.HasItem(10) && !p.HasItem(1) && !p.HasItem(5000));
        Assert.Equal(2, p.ItemCount);

        p.setQuestProgress(700, 3);
        // Setting quest 700 grows the quest bytes and leaves its neighbours at 0.
        Assert.Equal((3, 0, 0), (p.getQuestProgress(700), p.getQuestProgress(699), p.getQuestProgress(701)));
    }

    [Fact]
    public void OnLoadARecordWithoutIdIsMergedIntoTheUsersOwnByHigherNumbersUnlocksOfBothAndHigherQuestBytes()
    {
        string data = GameRun.NewData(), db = Path.Combine(data, "DB");
        Directory.CreateDirectory(db);
        Directory.CreateDirectory(Path.Combine(data, "AppDB"));
        Siaqodb store = new Siaqodb(db);
        User user = new User();
        user.UpdateUser(7, "9005", "token");
        store.StoreObject(user);
        store.StoreObject(new GameState { Build = Main.BUILD_ID });
        PlayerData mine = new PlayerData { ID = 7, Gold = 100, XP = 5, Level = 2 };
        mine.AddItem(1); mine.setQuestProgress(3, 2);
        PlayerData guest = new PlayerData { ID = 0, Gold = 50, XP = 9, Level = 1 };
        guest.AddItem(2); guest.AddUpgrade(1); guest.setQuestProgress(3, 5); guest.setQuestProgress(4, 1);
        store.StoreObject(mine);
        store.StoreObject(guest);
        store.Flush();

        string before = Environment.GetEnvironmentVariable("GAME_DATA");
        // Engine.Reset before and after, with GAME_DATA restored in the finally, keeps this load
        // from sharing engine state or the data folder with other tests.
        Engine.Reset();
        Environment.SetEnvironmentVariable("GAME_DATA", data);
        PlayerData merged;
        try { merged = new DataManagerMobile().PlayerData; }
        finally { Environment.SetEnvironmentVariable("GAME_DATA", before); Engine.Reset(); }

        // Each number takes the higher of the two records, under the user's id 7: gold 100 over
        // 50, XP 9 over 5, level 2 over 1. Quest 3 takes 5 over 2.
        Assert.Equal((7, 100, 9, 2), (merged.ID, merged.Gold, merged.XP, merged.Level));
        Assert.True(merged.HasItem(1) && merged.HasItem(2) && merged.HasUpgrade(1));
        Assert.Equal((5, 1), (merged.getQuestProgress(3), merged.getQuestProgress(4)));
        // Only the merged record, with id 7, is left in the store.
        Assert.Equal(7, new Siaqodb(db).Cast<PlayerData>().Single().ID);
    }
}
