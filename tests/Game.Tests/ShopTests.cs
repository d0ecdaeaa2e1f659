/*
 * Checks the gold shop, the unpaid gold and energy stores, restore from the login options, and
 * product delivery by the paid store. Most tests script a separate game run through GameRun, then
 * read the saved PlayerData back with Stored. The paid-store test instead starts the engine in
 * this process, with GAME_DATA pointing at a guest folder. It drives the game with Run and calls
 * IAPStore directly while Store.Pays is set. GAME_DATA and Store.Pays are process-wide, so both
 * are restored in finally blocks after use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DBEntities;
using Newtonsoft.Json;
using SydeTia;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
    const string Shop = "UIRoot/PanelShop/PanelClip/PanelClipContents/Grid/";
    const string Menu = "UIRoot/PanelGameMenuPopup/OptionPopup/";
    const string Link = "UIRoot/PanelAQWLink/Anchor/Unlinked/";
    /// <summary>
    /// Reads the player as saved on disk in the given data folder.
    /// </summary>
    static PlayerData Stored(string data) => GameRun.Stored<PlayerData>(data);

    [Fact]
    public void ShopSaysNotEnoughGoldThenBuysWithGoldAndEquipsWhatIsOwned()
    {
        string data = GameRun.Guest();
        // Shared script: open the shop, preview the first item and press its action once, which
        // attempts the purchase.
        string open = GameRun.ToMap + ";click UIRoot/PanelGameMenu/ButtonShop;frames 30;screen;click " + Shop + "Item_0;frames 30;click UIRoot/PanelPreview/Anchor/ButtonAction;frames 1;screen";
        string poor = GameRun.Play(data, open);
        // The guest owns none of the six items in this shop.
        Assert.Contains("Greenwood Vale Items\\n0/6", poor);
        Assert.Contains("Label \"Not Enough Gold!\"", poor);
        Assert.Contains("PanelGold", poor);

        // A second run on the same folder presses Escape inside the shop.
        string back = GameRun.Play(data, GameRun.ToMap + ";click UIRoot/PanelGameMenu/ButtonShop;frames 30;key Escape;frames 30;screen");
        Assert.DoesNotContain("PanelShop", back); // the back key closes the shop and shows the menu and the map again
        Assert.Contains("\n  PanelGameMenu\n", back);
        Assert.Contains("\nscene\n", back);

        // The current armor is kept, to prove the purchase equipped a different item.
        int armor = Stored(data).Armor;
        GameRun.EditPlayer(data, r => r["Gold"] = 1000);
        // Confirming in the purchase panel buys the item. Pressing the preview action again then
        // equips it.
        string rich = GameRun.Play(data, open + ";frames 30;screen;click UIRoot/PanelItemPurchase/Anchor/GlowPanel/Quad;frames 30;screen;click UIRoot/PanelPreview/Anchor/ButtonAction;frames 10;screen");
        Assert.Contains("LabelItemName \"Ranger Mail\"", rich);
        Assert.Contains("Label \"EQUIP\"", rich);
        Assert.Contains("LabelCost \"Equipped\"", rich.Substring(rich.LastIndexOf("PanelPreview")));
        PlayerData p = Stored(data);
        // 1000 gold minus the item's 150 leaves 850.
        Assert.Equal(850, p.Gold);
        Assert.True(p.HasItem(p.Armor) && p.Armor != armor);
    }

    [Fact]
    public void StorePurchasesEndUnpaidAndGrantNothing()
    {
        string data = GameRun.Guest();
        // One script tries a gold package and then the Founder pack while the store does not pay.
        // Each attempt ends on its failure message.
        string run = GameRun.Play(data, GameRun.ToMap + ";click UIRoot/PanelGameMenu/ButtonOption;frames 30;click " + Menu + "ButtonBuyGold;frames 30;screen;click UIRoot/PanelGold/Anchor/Panel/Package2/ButtonBuy;frames 10;screen;click UIRoot/PanelHelper/Anchor/goText/ButtonClose;frames 10;click UIRoot/PanelGold/Top/ButtonClose;frames 10"
            + ";click UIRoot/PanelGameMenu/ButtonEnergy;frames 30;click UIRoot/PanelEnergy/Anchor/ButtonFounder;frames 30;click UIRoot/PanelStore/Anchor/ButtonBuy;frames 10;screen");
        Assert.Contains("LabelGold \"75,000\"", run);
        Assert.Contains("Transaction could not be completed.\"", run);
        Assert.Contains("Transaction could not be completed. \\nERROR: Failed to complete purchase.", run);
        PlayerData p = Stored(data);
        // Nothing is granted: no gold, lives unchanged at 25, and upgrade 1 absent.
        Assert.Equal((0, 25, false), (p.Gold, p.Lives, p.HasUpgrade(1)));
        // No transaction record file is written when no purchase completes.
        Assert.False(File.Exists(Path.Combine(data, "DB", "DBEntities.IOSTransaction. DBEntities.sqo")));
    }

    [Fact]
    public void RestoreFromTheLoginOptionsShowsTheNotice()
    {
        // Restore is reached from the login options before any sign-in.
        string run = GameRun.Play(GameRun.NewData(), GameRun.Download + ";click " + GameRun.Buttons + "ButtonOption;frames 30;click UIRoot/PanelOption/Anchor/PanelClip/OptionsContents/Grid/01Option_RestoreTransactions;frames 30;click UIRoot/PanelOptionRestore/Anchor/ButtonAction;frames 10;screen");
        Assert.Contains("Attempting to restore purchases, if purchase doesn't show, restart this application and try again.", run);
    }

    /// <summary>Runs typed lines on the game started in this process (frames N, click PATH, type PATH TEXT).</summary>
    static void Run(string lines)
    {
        // Splitting each step into at most three words keeps spaces inside the text of a type
        // step. A click rejoins everything after its first word into one path, and a failed click
        // reports that path.
        foreach (string[] w in lines.Split(';').Select(l => l.Split(' ', 3)))
        {
            if (w[0] == "frames") Engine.Frames(int.Parse(w[1]));
            else if (w[0] == "click") Assert.True(Engine.Click(string.Join(" ", w.Skip(1))), w[1]);
            else Engine.Find(w[1]).GetComponent<InputField>().text = w[2];
        }
    }

    /// <summary>Runs the in-process game on its own thread: the engine's frame waits for the thread pool to go idle, which a test's pool thread never lets happen.</summary>
    static void OnOwnThread(Action body)
    {
        // The exception is caught on the worker thread and rethrown on the test thread with its
        // original stack trace.
        Exception failed = null;
        var t = new System.Threading.Thread(() => { try { body(); } catch (Exception e) { failed = e; } });
        t.Start();
        t.Join();
        if (failed != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failed).Throw();
    }

    [Fact]
    public void APaidStoreDeliversByUpgradeIdSavesReceiptsAndTheServerRefusesTheLink()
    {
        // GAME_DATA is saved first, so later tests see the value they started with.
        string data = GameRun.Guest(), before = Environment.GetEnvironmentVariable("GAME_DATA");
        try { OnOwnThread(() => PaidStore(data)); }
        finally { Environment.SetEnvironmentVariable("GAME_DATA", before); }
    }

    static void PaidStore(string data)
    {
        // The environment is set before the engine is reset and the Loader scene loads, so the
        // fresh in-process game uses this folder and the test server.
        Environment.SetEnvironmentVariable("GAME_DATA", data);
        Environment.SetEnvironmentVariable("GAME_SERVER", GameRun.ServerUrl);
        Engine.Reset();
        GameRun.NewSingletons();
        Host.RegisterScenes();
        Application.LoadLevel("Loader");
        Run(GameRun.ToMap);
        PlayerData p = DataManager.GetInstance().PlayerData;
        Store.Pays = true;
        try
        {
            // Two frames follow each purchase so delivery runs before the asserts read the player.
            Action<string> buy = id => { IAPStore.PurchaseProduct("com.brabedor.aqbattlegems." + id); Engine.Frames(2); };
            buy("energyrefill");
            // The asserts follow each product's effect on lives and upgrades in turn, on the same
            // PlayerData instance.
            Assert.Equal(40, p.Lives);
            buy("founder");
            Assert.Equal((true, 15), (p.HasUpgrade(1), p.Lives));
            buy("story05");
            Assert.Equal((true, 40), (p.HasUpgrade(5), p.Lives));
            buy("goldboostskeletonkey");
            Assert.True(p.HasUpgrade(17) && p.HasUpgrade(18) && p.HasUpgrade(19) && !p.HasUpgrade(20));
            // The gold bag pays the larger of 10000 and twice the scaled level-1 amount for 1000.
            int bag = Math.Max(10000, (int)GameData.GetScaledGoldAmount(1, 1000) * 2);
            buy("goldbag");
            Assert.Equal(bag, p.Gold);
            // Two dragonshorde buys together add 50,000,000 gold, and each buy is kept as its own
            // receipt.
            buy("dragonshorde");
            buy("dragonshorde");
            Assert.Equal((true, true, bag + 50000000), (p.HasSpell(97), p.HasUpgrade(16), p.Gold));
        }
        finally { Store.Pays = false; }
        Assert.Equal(p.Gold, Stored(data).Gold);
        var saved = JsonConvert.DeserializeObject<List<IOSTransaction>>(File.ReadAllText(Path.Combine(data, "DB", "DBEntities.IOSTransaction. DBEntities.sqo")));
        // Substring(26) strips the product prefix passed to buy. energyrefill and goldbag leave no
        // receipt.
        Assert.Equal(new[] { "founder", "story05", "goldboostskeletonkey", "dragonshorde", "dragonshorde" }, saved.Select(t => t.type.Substring(26)));

        // Linking an account with typed credentials sends the saved receipts, which the server
        // rejects.
        Run("click UIRoot/PanelGameMenu/ButtonOption;frames 30;click " + Menu + "ButtonUpgrade;frames 30;click UIRoot/PanelShopUpgradePackages/Link;frames 30"
            + ";type " + Link + "LabelUsername hero;type " + Link + "LabelPassword secret;click " + Link + "ButtonAction;frames 10;click UIRoot/PanelConfirmation/Anchor/ButtonContinue;frames 30");
        Assert.Contains("Error 1. The receipt could not be verified", Engine.Dump());
    }
}
