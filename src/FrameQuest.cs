/*
 * Drives the quest detail panel on the map. It looks up its labels and buttons under the wrapper,
 * fills them from a MapLocation's quest and the player's progress, and routes clicks to battle,
 * reward, energy, shop or cutscene replay. SetQuestDetails must run after Init and before any
 * click, since it stores the location and quest, and UpdateQuestDetails caches the progress value
 * that onBattleClick compares. While open, the panel disables the map's PVP and mail buttons and
 * listens to the static Facebook login event; Destroy re-enables those buttons and removes the
 * login handler.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Linq;
using DBEntities;
using Facebook.Unity;

public class FrameQuest : FrameNode
{
    /// <summary>
    /// Subscribes to the static FBLoginCompleted event at construction. Destroy must remove it, or
    /// the static event keeps calling OnLoginComplete on this frame after it closes.
    /// </summary>
    public FrameQuest()
        : base()
    {
        fbmanager = FBManager.GetInstance();

        FBManager.FBLoginCompleted += OnLoginComplete;
    }

    Text lblQuestTitle;
    Text lblQuestDescription;
    Text lblQuestObjective;
    Text lblObjectiveTitle;
    Text lblRewardTitle;
    Text lblReward;
    Text lblAction;
    Text lblDetails;

    Image spriteBattleIcon;

    Button btnComplete;
    Button btnReset;
    Button btnShop;
    Button btnOption;
    Button btnBattle;

    GameObject goQuestCompletionSparkle;
    GameObject goNPCWrapper;

    Quest quest;
    /// <summary>
    /// Maps each replay button object to the index of its cutscene in quest.cutscenes, after
    /// handleCutscene has sorted that list.
    /// </summary>
    Dictionary<GameObject, int> dicCut = new Dictionary<GameObject, int>();
    /// <summary>
    /// Progress value cached by UpdateQuestDetails. onBattleClick reads it, so it holds zero or an
    /// old value until details have been set.
    /// </summary>
    int curQuestVal;

    MapLocation location;

    FBManager fbmanager;

    Button btnPVP;
    Button btnMail;

    GameObject uiRoot;

    public override void Init(string name, ICommandHandler parent, GameObject wrapper)
    {
        base.Init(name, parent, wrapper);

        // These map-menu objects sit outside this frame's wrapper, so they are found from the
        // scene root.
        uiRoot = GameObject.Find("UIRoot");

        btnPVP = uiRoot.transform.Find("PanelMapMenu/ButtonPVP").GetComponent<Button>();
        btnMail = uiRoot.transform.Find("PanelMapMenu/ButtonMail").GetComponent<Button>();

        // Flags the PVP panel as open and locks the PVP and mail buttons while this frame is
        // shown; Destroy re-enables the buttons.
        Main.isPanelPVPOpened = true;

        if (btnPVP != null)
        {
            btnPVP.GetComponent<Button>().interactable = false;
            btnMail.GetComponent<Button>().interactable = false;
        }

        lblQuestTitle = wrapper.transform.Find("Center/Quest/LabelTitle").GetComponent<Text>();
        lblQuestDescription = wrapper.transform.Find("Center/Quest/LabelDesc").GetComponent<Text>();
        lblObjectiveTitle = wrapper.transform.Find("Center/Quest/LabelObjectiveTitle").GetComponent<Text>();
        lblQuestObjective = wrapper.transform.Find("Center/Quest/LabelObjective").GetComponent<Text>();
        lblRewardTitle = wrapper.transform.Find("Center/Quest/LabelRewardTitle").GetComponent<Text>();
        lblReward = wrapper.transform.Find("Center/Quest/LabelReward").GetComponent<Text>();
        lblAction = wrapper.transform.Find("Center/Quest/ButtonBattle/Label").GetComponent<Text>();
        lblDetails = wrapper.transform.Find("Center/Quest/LabelDetails").GetComponent<Text>();

        spriteBattleIcon = wrapper.transform.Find("Center/Quest/ButtonBattle/Icon").GetComponent<Image>();

        goQuestCompletionSparkle = wrapper.transform.Find("Center/Quest/CompleteSparkle").gameObject;

        goQuestCompletionSparkle.SetActive(false);

        btnBattle = wrapper.transform.Find("Center/Quest/ButtonBattle").GetComponent<Button>();
        btnBattle.onClick.AddListener(() => onBattleClick(btnBattle.gameObject));

        btnComplete = wrapper.transform.Find("Center/Quest/ButtonComplete").GetComponent<Button>();
        btnReset = wrapper.transform.Find("Center/Quest/ButtonReset").GetComponent<Button>();

        // The complete and reset buttons are wired only in debug mode and hidden otherwise.
        if (Main.DEBUG_MODE)
        {
            btnComplete.onClick.AddListener(() => OnCompleteClick(btnComplete.gameObject));
            btnReset.onClick.AddListener(() => OnResetClick(btnReset.gameObject));
        }
        else
        {
            btnComplete.gameObject.SetActive(false);
            btnReset.gameObject.SetActive(false);
        }


        btnShop = wrapper.transform.Find("Center/Quest/ButtonShop").GetComponent<Button>();
        btnShop.onClick.AddListener(() => onShopClick(btnShop.gameObject));
    }

    public override void Destroy()
    {
        UIEventListener.Get(btnShop.gameObject).onClick -= onShopClick;
        UIEventListener.Get(btnBattle.gameObject).onClick -= onBattleClick;

        FBManager.FBLoginCompleted -= OnLoginComplete;

        base.Destroy();

        // Restores the map-menu buttons that Init disabled; btnMail is assumed present whenever
        // btnPVP is.
        if (btnPVP != null)
        {
            btnPVP.GetComponent<Button>().interactable = true;
            btnMail.GetComponent<Button>().interactable = true;
        }
    }

    /// <summary>
    /// Debug shortcut: saves the quest with DropCount + 1 as the third argument, then redraws so
    /// the panel reflects the newly stored progress.
    /// </summary>
    void OnCompleteClick(GameObject go)
    {
        db.SaveQuest(0, quest.ProgressIndex, (byte)(quest.DropCount + 1), quest.DropCount, null);
        UpdateQuestDetails();
    }

    /// <summary>
    /// Debug shortcut: saves zero as the progress argument, so the redraw shows the quest back in
    /// progress.
    /// </summary>
    void OnResetClick(GameObject go)
    {
        db.SaveQuest(0, quest.ProgressIndex, 0, quest.DropCount, null);
        UpdateQuestDetails();
    }
    
    /// <summary>
    /// Closes this frame before opening the shop for the session's current map location, not the
    /// location stored by SetQuestDetails.
    /// </summary>
    public void onShopClick(GameObject go)
    {
        close();

        location = session.currentMapLocation;

        Debug.Log("location " + session.currentMapLocation);
        Debug.Log("LoadShop " + location.story.ID);

        ui.LoadShop(location.story.ID);
    }

    private void onFriendClick(GameObject go)
    {
        if (FB.IsLoggedIn)
        {
            fbmanager.SendTicketRequest(quest.ID);
        }
    }

    /// <summary>
    /// Handler for the static login event. It sends the ticket request for the current quest once
    /// login has succeeded, so quest must already be set.
    /// </summary>
    protected void OnLoginComplete()
    {
        if (FB.IsLoggedIn)
        {
            fbmanager.SendTicketRequest(quest.ID);
        }
        else
        {

        }

    }
    /// <summary>
    /// Returns a red warning tag when the player's stats are well below the goal for the opponent's
    /// level. For NPC battles the level is the highest requiredLevel among the quest's battles, at
    /// least 1; otherwise it is the PVP opponent's level. Example: stats adding to 20 give
    /// totalLevel 120. With a goal of 200 the ratio is 0.6, at or below 0.70, so the tag is
    /// returned; with a goal of 150 the ratio is 0.8 and an empty string comes back.
    /// </summary>
    string GetDifficulty()
    {
        int l = 1;
        if (session.BattleType != BattleType.NPC)
        {
            l = session.pvpOpp.Level;
        }
        else
        {
            foreach (Battle b in quest.battles)
            {
                l = Mathf.Max(l, b.requiredLevel);
            }
        }

        int totalLevel = 100 + pData.StatHP + pData.StatMagic + pData.StatPet + pData.StatPotion + pData.StatWeapon;
        float ratio = (float)totalLevel / (float)GameData.GetStatGoalByLevel(l);

        if (ratio >= 1f)
        {
            return string.Empty;
        }

        /* to avoid problems with color blindness, a text clue describes the color onscreen */
        if (ratio <= 0.70f)
        {
            return "  <color=#FF0000>[DIFFICULT]</color>";
        }

        return string.Empty;
    }

    /// <summary>
    /// Entry point after Init: stores the location and its quest, sets up the cutscene replay
    /// buttons, then draws the text.
    /// </summary>
    public void SetQuestDetails(MapLocation location)
    {
        this.location = location;
        quest = location.quest;

        handleCutscene(quest);
        UpdateQuestDetails();
    }

    /// <summary>
    /// Picks one of three states. A location status of 0 means locked; progress above DropCount
    /// means completed; anything else is in progress, and progress equal to DropCount means ready
    /// to turn in. It also refreshes the NPC shown.
    /// </summary>
    public void UpdateQuestDetails()
    {
        lblZone.text = location.story.Name;

        lblQuestTitle.text = quest.name;
        Debug.Log("Quest ID " + quest.ID);
        lblObjectiveTitle.text = "Quest #" + quest.ID;

        // Cached for onBattleClick, which uses the same comparison to decide what the battle
        // button does.
        curQuestVal = pData.getQuestProgress(quest.ProgressIndex);

        wrapper.transform.Find("Center/Quest/Locked").gameObject.SetActive(location.GetStatus() == 0);

        if (location.GetStatus() == 0)
        {
            lblQuestDescription.gameObject.SetActive(false);
            lblQuestObjective.gameObject.SetActive(false);

            lblRewardTitle.gameObject.SetActive(false);
            lblReward.gameObject.SetActive(false);

            btnBattle.gameObject.SetActive(false);
            btnShop.gameObject.SetActive(false);
            
            // Locked quests grey out the speech bubble and its nub.
            wrapper.transform.Find("Center/Quest/Sprite (Speech01)").GetComponent<Image>().color = new Color(0.7607843f, 0.7607843f, 0.7607843f);
            wrapper.transform.Find("Center/Quest/Sprite (SpeechNub)").GetComponent<Image>().color = new Color(0.7607843f, 0.7607843f, 0.7607843f);

            wrapper.transform.Find("Center/Quest/Locked/LabelLocked").GetComponent<Text>().text = "Quest #" + quest.ID + " is locked.";

            // Replaces the "Quest #" title with the location's locked text.
            lblObjectiveTitle.text = location.lockedText;
            btnBattle.interactable = false;
        }
        else if (curQuestVal > quest.DropCount)
        {
            if (string.IsNullOrEmpty(quest.textComplete))
            {
                // Quest text uses bracket colour markup that is turned into rich text:
                // "[FF0000]fire[-]" becomes "<color=#FF0000FF>fire<color=#-FF>" and then
                // "<color=#FF0000FF>fire</color>". A completed quest without completion text falls
                // back to its offer text.
                string s = quest.textOffer.Replace("[", "<color=#");
                string s1 = s.Replace("]", "FF>");
                string s2 = s1.Replace("<color=#-FF>", "</color>");

                lblQuestDescription.text = s2;
            }
            else
            {
                string s = quest.textComplete.Replace("[", "<color=#");
                string s1 = s.Replace("]", "FF>");
                string s2 = s1.Replace("<color=#-FF>", "</color>");

                // Quest 9 gets a fixed completion line instead of its stored text.
                if (quest.ID == 9)
                {
                    lblQuestDescription.text = "<color=#336600FF>Ancient mystery SOLVED! The Fox says,</color> Hatee-hatee hatee ho! Hatee hatee hatee... OWWWWW!!!! That really hurts!";
                }
                else
                {
                    lblQuestDescription.text = s2;
                }
            }

            lblObjectiveTitle.text += " Completed!";

            Text battleLabel = btnBattle.GetComponentInChildren<Text>();

            if (battleLabel != null)
            {
                battleLabel.text = "Re-Battle!";
            }

            lblQuestObjective.gameObject.SetActive(false);
            lblRewardTitle.gameObject.SetActive(false);
            lblReward.gameObject.SetActive(false);
        }
        else
        {
            // Progress equal to DropCount means the objective is met, so the sparkle shows and the
            // action label reads TURN IN!.
            if (curQuestVal == quest.DropCount)
            {
                goQuestCompletionSparkle.SetActive(true);

                string s = quest.textOffer.Replace("[", "<color=#");
                string s1 = s.Replace("]", "FF>");
                string s2 = s1.Replace("<color=#-FF>", "</color>");

                lblQuestDescription.text = s2;

                lblAction.text = "TURN IN!";
                lblQuestObjective.text = quest.ObjectiveText + " <color=#6BC341FF>" + curQuestVal + "/" + quest.DropCount + "</color>";
            }
            else
            {
                // Only in-progress quests get the difficulty warning appended to the title.
                lblObjectiveTitle.text += GetDifficulty();

                string s = quest.textOffer.Replace("[", "<color=#");
                string s1 = s.Replace("]", "FF>");
                string s2 = s1.Replace("<color=#-FF>", "</color>");

                lblQuestDescription.text = s2;
                lblQuestObjective.text = quest.ObjectiveText + " <color=#6BC341FF>" + curQuestVal + "/" + quest.DropCount + "</color>";
            }

            // Only the first reward item is shown; a null list hides the reward labels.
            if (quest.rewardItems == null)
            {
                lblRewardTitle.gameObject.SetActive(false);
                lblReward.gameObject.SetActive(false);
            }
            else
            {
                lblReward.text = GetRewardText(quest.rewardItems[0]);
            }
        }

        if(Main.debugMode)
        {
            lblDetails.text = "story: " + location.story.ID + " Quest:" + quest.ID + ",";
        }
        else
        {
            lblDetails.gameObject.SetActive(false);
        }

        // A completed quest shows its ending NPC, otherwise the starting NPC. The quest's NPC
        // name, when set, overrides the loaded name.
        if (quest.IsComplete())
        {
            npcData = db.GetNPCData(quest.EndNPCID);

            if (npcData != null && !string.IsNullOrEmpty(quest.EndNPCName))
            {
                // This assigns the name on the returned NPC data only when that data exists.
                npcData.name = quest.EndNPCName;
            }
        }
        else
        {
            npcData = db.GetNPCData(quest.StartNPCID);

            if (npcData != null && !string.IsNullOrEmpty(quest.StartNPCName))
            {
                npcData.name = quest.StartNPCName;
            }
        }

        if (npcData != null)
        {
            lblNPCName.text = npcData.name;
            LoadNPC();            
        }
    }

    /// <summary>
    /// Only quests with one or two cutscenes get replay buttons, under CutOne or CutTwo. Both are
    /// hidden first so only the matching one shows.
    /// </summary>
    void handleCutscene(Quest quest)
    {
        if (quest == null)
        {
            return;
        }

        if (quest.cutscenes == null)
        {
            return;
        }

        if((quest.cutscenes.Count <= 0)
            || (quest.cutscenes.Count > 2)
            )
        {
            return;
        }

        string idneeded = "None";

        Debug.Log(quest.cutscenes.Count < 2);

        wrapper.transform.Find("Center/Quest/CutOne").gameObject.SetActive(false);
        wrapper.transform.Find("Center/Quest/CutTwo").gameObject.SetActive(false);

        if (quest.cutscenes.Count == 1)
        {
            idneeded = "One";
        }
        else
        {
            idneeded = "Two";
        }
        
        Transform t = wrapper.transform.Find("Center/Quest/Cut" + idneeded);

        if (t == null)
        {
            return;
        }

        GameObject cutObj = t.gameObject;

        if (cutObj == null)
        {
            return;
        }

        cutObj.SetActive(true);

        // The sort by playState is written back to quest.cutscenes, so the index stored per button
        // in dicCut matches the list that OnReplayClick reads.
        quest.cutscenes = (from p in quest.cutscenes orderby p.playState select p).ToList();

        // ButtonReplayN is bound to the Nth sorted cutscene; buttons that are not found are
        // skipped.
        for (int i = 0; i < quest.cutscenes.Count; i++)
        {
            Transform tr = t.transform.Find("ButtonReplay" + i);

            if (tr != null)
            {
                GameObject go = tr.gameObject;

                Text txt = go.GetComponentInChildren<Text>();

                dicCut.Add(go, i);

                if (quest.cutscenes[i].playState == (int)CutScenePlayState.LAUNCH_ONCE)
                {
                    if (txt != null)
                    {
                        txt.text = "Replay Intro";
                    }
                }
                else if (quest.cutscenes[i].playState == (int)CutScenePlayState.FINISH_QUEST)
                {
                    if (txt != null)
                    {
                        txt.text = "Replay Ending";
                    }

                    // The ending replay stays greyed and disabled until the quest is turned in.
                    if (!quest.IsTurnedIn())
                    {
                        go.GetComponent<Button>().interactable = false;
                        txt.color = new Color(0.5019608f, 0.5019608f, 0.5019608f);
                    }
                }

                Button btn = go.GetComponent<Button>();
                 
                btn.onClick.AddListener(() => OnReplayClick(btn.gameObject));
            }
        }
    }

    /// <summary>
    /// Ignores buttons not registered by handleCutscene. Otherwise it closes the frame, stores the
    /// chosen cutscene in the session with the map as the return scene, and asks the parent to play
    /// it.
    /// </summary>
    void OnReplayClick(GameObject go)
    {
        if (dicCut.ContainsKey(go))
        {
            close();
            session.CutSceneID = 0;

            session.CutScene = quest.cutscenes[dicCut[go]];

            session.CutSceneReturnState = SceneTypes.Map;

            parent.Handle(new Command(Commands.MapClickCutscene, this));
        }

    }

    /// <summary>
    /// Builds the reward label from one reward item: an item's name, empty if the item is not
    /// found; a prefixed skill or talent name; or empty for any other type.
    /// </summary>
    string GetRewardText(RewardItem rItem)
    {
        if (rItem.type == RewardItemType.Item)
        {
            Item r = db.GetItem(rItem.itemID);

            if (r == null)
            {
                return string.Empty;
            }

            return r.Name;
        }
        else if (rItem.type == RewardItemType.SpellTemplate)
        {
            return "Skill: " + SpellTemplates.Get(rItem.spellTemplateID).name;
        }
        else if (rItem.type == RewardItemType.Talent)
        {
            return "Talent: " + TalentTemplates.Get(rItem.talentID).name;
        }

        return string.Empty;
    }

    /// <summary>
    /// Checks run in order. A locked location just closes the frame, and a met objective opens the
    /// reward frame. With lives left the parent handles the battle; with none the energy frame
    /// opens.
    /// </summary>
    void onBattleClick(GameObject go)
    {
        if (location != null && location.GetStatus() == 0)
        {
            close();
        }
        else if (curQuestVal == quest.DropCount)
        {
            close();
            ui.LoadFrameReward();
        }
        else if (db.GetLives() > 0)
        {
            parent.Handle(new Command(Commands.MapClickThrough, this));
        }
        else
        {
            close();
            ui.LoadFrameEnergy();
        }
    }

}
