using UnityEngine;
using UnityEngine.UI;

// The FrameVictory class is responsible for managing the victory screen in the game, handling the end of a battle,
// rewarding the player with gold and interacting with quests and battle outcomes.

public class FrameVictory : UIFrame
{
    protected DataManager db;
    protected DBEntities.PlayerData pData;
    protected UIManager ui;
    protected Session session;

    private Button btnReplay;  // Replay/Continue button
    private Button btnPhoto;   // Photo button
    protected Text lblGold;    // Text field for displaying gold
    protected Text lblXP;      // Text field for displaying XP
    protected Text lblAction;  // Text field for displaying action
    protected Slider sliderMastery; // Slider for tracking mastery progress
    private UITimer timer;     // Timer for animating gold and XP
    private Text lblQuestProgress; // Text field for showing quest progress

    protected int gold;          // The amount of gold awarded
    protected int curGold;       // The current amount of gold
    protected bool isLeveling;   // Whether the player is leveling up
    protected StatReward levelUpStat; // Stat reward upon leveling up
    private AnimState animState; // Tracks the animation state (gold or XP)

    private Quest quest;         // The current quest
    private Battle battle;       // The current battle

    private GameObject goVictoryShield; // Game object representing the victory shield
    private GameObject goQuestDrop;     // Game object for quest drop rewards

    private bool photoOn;        // Whether the photo button is active
    private SceneGame sg;        // Reference to the SceneGame object

    protected string resourceDir = "SceneMap/"; // Directory for resources

    // FrameVictory constructor initializes necessary components and variables
    public FrameVictory()
    {
        ui = UIManager.GetInstance();
        session = Session.GetInstance();
        db = DataManager.GetInstance();
        pData = db.PlayerData;
        UIFrameType = Type.MODAL;
        isClosable = false;
    }

    // Initialize the victory frame, setting up UI components, event handlers, and initial values
    public override void Init(string name, ICommandHandler parent, GameObject wrapper)
    {
        base.Init(name, parent, wrapper);
        Main.isGameBoardEnabled = false; // Disable the game board

        UIPanel panel = wrapper.GetComponent<UIPanel>();

        // Find UI components and assign them
        lblGold = this.wrapper.transform.Find("Center/GoldXP/LabelGold").GetComponent<Text>();
        lblXP = this.wrapper.transform.Find("Center/Bar/LabelXP").GetComponent<Text>();
        sliderMastery = this.wrapper.transform.Find("Center/Bar/Slider").GetComponent<Slider>();
        btnReplay = this.wrapper.transform.Find("Center/ButtonReplay").GetComponent<Button>();
        btnPhoto = this.wrapper.transform.Find("Center/ButtonPhoto").GetComponent<Button>();
        sg = (SceneGame)parent;

        // Display photo button for any battle other than a regular NPC battle, or for a boss quest
        if (session.BattleType != BattleType.NPC || session.currentQuest.isBoss)
        {
            photoOn = true;
        }
        btnPhoto.gameObject.SetActive(photoOn); // Set visibility of photo button

        lblAction = btnReplay.transform.Find("Label").GetComponent<Text>(); // Get the action label

        // Add event listeners to buttons
        btnReplay.onClick.AddListener(() => onContinueClick(btnReplay.gameObject));
        btnPhoto.onClick.AddListener(() => onPhotoClick(btnPhoto.gameObject));

        // Initialize timers for gold/XP animation
        timer = wrapper.AddComponent<UITimer>();
        timer.OnTimerComplete += OnTimerComplete;
        timer.OnTimerUpdate += OnTimerUpdate;

        quest = session.currentQuest; // Get the current quest
        battle = session.currentBattle; // Get the current battle

        lblQuestProgress = wrapper.transform.Find("Center/LabelObjective").GetComponent<Text>();

        goVictoryShield = wrapper.transform.Find("Center/VictoryShield").gameObject; // Get VictoryShield objects
        goQuestDrop = wrapper.transform.Find("Center/QuestDrop").gameObject;

        goQuestDrop.SetActive(false); // Hide quest drop initially

        // Play the victory sound
        string trackName = "victory";
        AudioMan.GetInstance().addTrack(new AudioTrack(trackName, Resources.Load("Global/Audio/Clips/stinger-" + trackName) as AudioClip, TrackType.SFX, 0.8f));
        AudioMan.GetInstance().play(trackName, 0f);
        AudioMan.GetInstance().stop("music", -0.1f); // Stop background music
    }

    // Set the battle outcome (gold)
    public void SetBattleOutcome(int gold)
    {
        // curGold is captured before SaveBattle runs, so the menu later shows the old balance plus
        // the awarded gold rather than a possibly refreshed total.
        curGold = pData.Gold;
        this.gold = gold;

        // Apply bonus to gold if user has specific upgrades
        if (pData.HasUpgrade(18) || pData.HasUpgrade(17))
        {
            this.gold = (int) (this.gold * 1.3f);
        }
        else if (pData.HasUpgrade(1))
        {
            this.gold = (int) (this.gold * 1.3f);
        }

        lblGold.text = "0"; // Reset gold display
        // Must run after the bonus is applied, because SaveNodeProgress saves this.gold to the
        // database.
        SaveNodeProgress(); // Save the node progress (gold, quest)
    }

    // Handle locked nodes, updating quest progress and UI
    public void handleLocked()
    {
        // A null ticket counts as zero battles, so the first win on a locked node always adds a
        // ticket.
        DBEntities.NodeTicket ticket = db.GetNodeTicket(quest.ID); // Retrieve the node ticket for the quest

        int currentBattleCount = 0;
        if (ticket != null)
        {
            currentBattleCount += ticket.battleCount;
            currentBattleCount += ticket.Tickets.Count + ticket.strTickets.Count; // Include tickets in the battle count
        }

        // Only adds a ticket while below DropCount, so repeated wins never push the stored count
        // past the goal.
        if (currentBattleCount < quest.DropCount)
        {
            db.AddBattleNodeTicket(quest.ID, null); // Add a battle ticket to the node
            currentBattleCount++;
        }

        int currentProgress = Mathf.Clamp(currentBattleCount, 0, quest.DropCount);

        // Update quest progress display
        lblQuestProgress.text = quest.ObjectiveText + " - ";
        lblQuestProgress.text += (quest.DropCount - currentProgress > 0 ? currentProgress + "/" + quest.DropCount : "Complete!");
        lblXP.text = currentProgress + "/" + quest.DropCount;
        // A DropCount of zero would make this division produce NaN or infinity for the slider.
        sliderMastery.value = (float)currentProgress / (float)quest.DropCount;

        AnimateGoldXP(); // Animate gold and XP display
    }

    // Handle PVP battle end case
    private void pvpBattleEnd()
    {
        db.SaveBattle(gold, dbcallback); // Save battle outcome in the db
        // Resetting the battle type to NPC means the next battle takes the quest path unless
        // something sets it again.
        session.BattleType = BattleType.NPC;
        session.pvpOpp = null; // Reset PVP opponent data
        lblQuestProgress.text = string.Empty;
        lblXP.text = string.Empty; // Reset XP text

        // PVP has no quest progress, so the bar is shown full.
        sliderMastery.value = 1f;

        AnimateGoldXP(); // Animate the gold and XP display
    }

    // Save the node progress (gold and quest progress)
    public void SaveNodeProgress()
    {
        //Check if we're in a friend PVP battle
        if (session.BattleType == BattleType.FRIENDPVP)
        {
            pvpBattleEnd();
            return; //PVP case handled, skip quest progress
        }

        db.SaveBattle(gold, dbcallback);

        bool hasDrop = false;
        // Rolls a value in [0,1] and succeeds when it is at least 1 - chance; with a chance of
        // 0.25 a roll of 0.75 or higher counts.
        if (!quest.IsComplete() && Random.Range(0f, 1f) >= 1f - battle.questProgressChance)
        {
            if (quest.lockedNode)
            {
                handleLocked();
                // Returning here skips the drop display below, and handleLocked starts the
                // animation itself.
                return; // Exit, no further handling for locked nodes
            }

            // The byte cast wraps past 255, so stored progress is assumed to stay small.
            db.SaveQuest(0, quest.ProgressIndex, (byte) (pData.getQuestProgress(quest.ProgressIndex) + 1), quest.DropCount, dbcallback); // Save updated quest progress
            hasDrop = quest.DropItemName != null && quest.DropItemName != string.Empty;
        }

        // Reads progress after the save call, so the display relies on SaveQuest updating pData
        // before it returns.
        int currentProgress = Mathf.Clamp(pData.getQuestProgress(quest.ProgressIndex), 0, quest.DropCount);

        // Update quest progress display
        lblQuestProgress.text = quest.ObjectiveText + " - ";
        lblQuestProgress.text += (quest.DropCount - currentProgress > 0 ? currentProgress + "/" + quest.DropCount : "Complete!");
        lblXP.text = currentProgress + "/" + quest.DropCount;
        sliderMastery.value = (float)currentProgress / (float)quest.DropCount;

        // Show item drop
        if (hasDrop)
        {
            goQuestDrop.SetActive(true);
            goQuestDrop.transform.Find("Text/LabelItemName").GetComponent<Text>().text = "You found " + quest.DropItemName + "!";
            TweenScale tween = goQuestDrop.transform.Find("Text").GetComponent<TweenScale>();
            // Scale starts at zero so the drop text visibly grows in; the gold count starts only
            // when this tween finishes.
            tween.transform.localScale = Vector3.zero;

            tween.onFinished += (UITweener qtween) => {
                AnimateGoldXP();
            };
        }
        else
        {
            AnimateGoldXP();
        }
    }

    // Handle the database callback
    protected void dbcallback(DBResponse response)
    {
        parent.Handle(new Command(Commands.RefreshMap, this)); // Refresh map after DB response
    }

    // Animate the gold and XP
    protected void AnimateGoldXP()
    {
        timer.Start(1.0f); // Start the animation timer
    }

    // Complete the gold/XP animation
    private void CompleteAnimationGoldXP()
    {
        lblGold.text = gold.ToString(); // Show final gold value
        animState = AnimState.Complete; // Set animation state to complete
        if (ui.frameGameMenu != null) ui.frameGameMenu.SetGoldDisplay(curGold + gold); // Update gold display; the menu is gone once the battle ends
        timer.Stop(); // Stop the timer
    }

    // Update the gold/XP display during animation
    private void OnTimerUpdate(float remainingTime)
    {
        // Progress runs from 0 to 1 as the timer counts down; after 0.25s of a 1s timer it is
        // 0.25.
        float percentage = 1f - (timer.RemainingTime / timer.TotalTime); // Calculate progress

        switch (animState)
        {
            case AnimState.Gold:
                // The count truncates, so it reaches the exact final amount only when
                // CompleteAnimationGoldXP or the last update runs.
                lblGold.text = ((int) (gold * percentage)).ToString(); // Update the gold display
                break;
        }
    }

    // Handle timer completion
    private void OnTimerComplete(UITimer timer)
    {
        switch (animState)
        {
            case AnimState.Gold:
                // Marking the state complete stops OnTimerUpdate from rewriting the gold label.
                CompleteAnimationGoldXP(); // Show final gold and set state to complete
                lblAction.text = "CONTINUE"; // Set the button label
                break;
        }
    }

    // Handle continue button click
    public void onContinueClick(GameObject go)
    {
        Main.UICamera.depth = 0; // Reset UI camera depth

        GameObject monsterLabel = GameObject.Find("scene/Battle_wrapper/MonsterLabel(Clone)"); //Hiding MonsterLabel
        // Find returns null if the label is absent, and this line would then throw.
        monsterLabel.SetActive(false);
        Main.isPanelPVPOpened = false;

        // Closing before loading the reward frame keeps only one modal frame open.
        if (quest != null && quest.IsComplete() && !quest.IsTurnedIn())
        {
            close();
            ui.LoadFrameReward(); // Load reward frame if quest is complete and not turned in
        }
        else
        {
            parent.Handle(new Command(Commands.GameEndPress, this)); // Handle game end
        }
    }

    // Handle photo button click
    public void onPhotoClick(GameObject go)
    {
        if (photoOn)
        {
            // The photo command carries the skeleton type of the right-hand combatant in the
            // scene.
            parent.Handle(new Command(Commands.GamePhotoOp, this, sg.right.SkeletonType));
        }
    }

    // Show or hide the photo button
    public void showPhotoOp(bool show)
    {
        btnPhoto.gameObject.SetActive(show);
        photoOn = show;
    }

    // Close the victory frame and unload unused assets
    public void close()
    {
        // Destroy already unloads unused assets, so the call below repeats that work.
        Destroy(); // Destroy the frame
        Resources.UnloadUnusedAssets(); // Unload unused resources
    }

    // Enum to track the animation state (gold or XP)
    private enum AnimState
    {
        Gold,
        XP,
        Complete
    }
}
