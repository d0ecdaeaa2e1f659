/*
 * Holds the game's startup and balancing code: a generator of leveling and gold tables, a
 * first-run content downloader, the main scene controller, a time-ordered event queue and path
 * builders for entity and item assets. CoreVariables.Run fills level-indexed tables and logs them
 * as comma lists, and recalculateGold relies on the battle counts that recalculateXP produces.
 * Loader looks for extracted content under the persistent data path and, if it is absent,
 * downloads and unzips an archive before it loads the "Main" scene. In that scene Main sets up
 * singletons and templates, preloads every skeleton type, and holds back any scene switch other
 * than Login until all skeletons report loaded. AssetPath reads Main.halfRes to choose
 * low-resolution texture paths.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Facebook.Unity;
using DBEntities;

public static class CoreVariables
{
    public static int dummy;

    /// <summary>
    /// Each list holds -1 at index 0, so entry n belongs to level n (or story n). The generators
    /// only append, so the numbering holds only after a single run on fresh lists.
    /// </summary>
    private static List<int>
        XPPerBattleByLevel = new List<int>() {-1},
        BattlesPerLevelByLevel = new List<int>() {-1},
        XPPerLevel = new List<int>() {-1},
        GoldPerBattleByStoryID = new List<int>() {-1};

    static CoreVariables()
    {
    }

    public static void Run()
    {
        // Order matters: recalculateGold sums BattlesPerLevelByLevel, which holds only the
        // placeholder until recalculateXP has run.
        recalculateXP();
        recalculateGold();
    }

    public static void recalculateXP()
    {
        /* Customize from here. */

        // Pick a level parameters.
        int MAX_LEVEL = 240;
        // For levels past the hand-set list, battle counts ramp linearly from the base value to
        // the maxed value as the zone rises toward MATHURITY_LEVEL.
        int BASE_BATTLES_PER_AREA = 4;
        int MAXED_BATTLES_PER_AREA = 11;
        int MATHURITY_LEVEL = 8;

        // Abitrary numbers to allow backwards compatibility for levels 1-11
        List<int> predefinedBattlesPerLevelList = new List<int>() { -1, 1, 1, 1, 1, 1, 1, 2, 2, 3, 3, 3 };

        /* Here's how this works:

           Each Zone has 16 levels, each level has an arbitrary number of battles.

           Each zone requires a set amount of XP
               struct(z) = 5(zone(z) - 1) * 7 + 40 * 1.4^(zone(z) - 1)

            That's equivalent to Level 16 requirements for Zone 1.
               xpInZone0 = struct(zone(z))

           So if a level requires N battles and nets XP1
               XP1 = xpInZone0 / NN

            You can imagine this leveling process as a curve for battles-per-level and a curve for XP-per-battle.

                       number
            per level   battles
                       |  /Max
                       | /
                       |/
                     -------  -----
                    /|
                   / |
                  /  |
                 /   |
                /    |
    0 _________|_____|_____
               Start Mathruity(level)

            per battle   xp-per-battle
                         |
                         |____/Max
                         |    /
                         |___/
                             /
                 XP0    ____/
                 |      |  /
                 |      | /
    0 ___________|______|/_____
                 Start  Mathruity(level)

        Now all you need to do is tweak Mathuruty level and the Battle parameters to get the exact curve you want.
        */
        for(int i = 1; i <= MAX_LEVEL; i++)
        {
            // Arbitrary rule: 16 levels per Zone
            int Zone = Mathf.CeilToInt(i / 16.0f);

            // Zone interpolation relics for level level-struct.
            int lowerZone = Mathf.Max((Zone - 1) * 16, 1);
            // XP structure at the start of this zone and of the next. For Zone 1 this is 5*0*7 +
            // 40 = 40 and 5*1*7 + 1.4*40 = 91. For Zone 2 it is 91 and 70 + 78.4 = 148.4.
            float lowerLevelXPStruct = 5 * (Zone-1) * 7 + Mathf.Pow(1.4f, Zone - 1) * 40;
            float higherLevelXPStruct = 5 * (Zone) * 7 + Mathf.Pow(1.4f, Zone) * 40;

            // Level that has been "Zoned" to remove fractional level noise in curve.
            float ZonedLevel = ((i-1) % 16) / 16.0f;
            // Within a zone XP climbs only a third of the gap to the next zone, so it jumps at
            // each zone boundary. Example: level 1 gives floor(40) = 40. Level 16 gives floor(40 +
            // 51 * 15/16 * 0.33) = floor(55.78) = 55, and level 17 starts Zone 2 at 91.
            int XPPerBattle = Mathf.FloorToInt(lowerLevelXPStruct + (higherLevelXPStruct - lowerLevelXPStruct) * (ZonedLevel * 0.33f));

            // The per-battle derivative of the XP structure frequently generates fractional xp,
            // undesirable since we award XP per battle.  Instead we pick anchor levels and then
            // curve into real points.
            float freq_factor = Mathf.Min((float)(Zone - 1), MATHURITY_LEVEL) / MATHURITY_LEVEL;
            // freq_factor grows by 1/8 per zone and caps at 1 from Zone 9 (level 129) on. That
            // gives floor(4) = 4 battles in Zone 1, floor(0.875*4 + 0.125*11) = floor(4.875) = 4
            // in Zone 2, floor(5.75) = 5 in Zone 3, and 11 from Zone 9 onward.
            int BattlesPerLevel = 1;
            // Levels 1 to 11 take their battle count from the hand-set list, and level 12 and up
            // use the formula.
            if (i < predefinedBattlesPerLevelList.Count)
            {
                BattlesPerLevel = predefinedBattlesPerLevelList[i];
            }
            else
            {
                BattlesPerLevel = Mathf.FloorToInt((1 - freq_factor) * BASE_BATTLES_PER_AREA + freq_factor * MAXED_BATTLES_PER_AREA);
            }

            // Total XP for the level, e.g. level 1: 40 * 1 = 40, and level 16: 55 * 4 = 220.
            int XPPerLevel = XPPerBattle * BattlesPerLevel;

            // Store both raw and total XP values
            BattlesPerLevelByLevel.Add(BattlesPerLevel);
            XPPerBattleByLevel.Add(XPPerBattle);
            CoreVariables.XPPerLevel.Add(XPPerLevel);
        }

        // Logs each table as one comma-separated line that skips the index-0 placeholder and ends
        // with a trailing ", ".
        System.Text.StringBuilder rawFormat = new System.Text.StringBuilder();
        for(int i = 1; i < BattlesPerLevelByLevel.Count; i++)
        {
            rawFormat.Append(BattlesPerLevelByLevel[i]).Append(", ");
        }
        Debug.Log("// BattlesPerLevelByLevel >> \n" + rawFormat.ToString());

        // Setting Length to 0 empties the builder so the next table can reuse it.
        rawFormat.Length = 0;
        for (int i = 1; i < XPPerBattleByLevel.Count; i++)
        {
            rawFormat.Append(XPPerBattleByLevel[i]).Append(", ");
        }
        Debug.Log("// XPPerBattleByLevel >> \n" + rawFormat.ToString());

        rawFormat.Length = 0;
        for (int i = 1; i < XPPerLevel.Count; i++)
        {
            rawFormat.Append(XPPerLevel[i]).Append(", ");
        }
        Debug.Log("// XPPerLevel >> \n" + rawFormat.ToString());
    }

    public static void recalculateGold()
    {
        // statGoals is read at indices 0 through 15, so GameData must supply at least 16 goals.
        int [] statGoals = GameData.GetStatGoals();

        // Each stat has an associated start/end level in the goal
        List<int> StoryStartLevel = new List<int>() {0, 1, 17, 33, 49, 65, 81, 97, 113, 129, 145, 161, 177, 193, 209, 225, 241};
        // Story n covers levels 16n-15 through 16n. Only stories 1 to 15 are used below, so the
        // last entries of both lists are never read.
        List<int> StoryEndLevel = new List<int>() {0, 16, 32, 48, 64, 80, 96, 112, 128, 144, 160, 176, 192, 208, 224, 240, 256};
        List<int> TotalLevelsByStory = new List<int>() {0};

        // Calculate total battles for each story
        for(int i = 1; i <= 15; i++)
        {
            int storyStart = StoryStartLevel[i];
            int storyEnd = StoryEndLevel[i];
            TotalLevelsByStory.Add(0);

            // The upper bound is exclusive, so each story sums 15 of its 16 levels. Story 1 sums
            // levels 1 to 15: 6*1 + 2*2 + 3*3 + 4*4 = 35 battles.
            for(int j = storyStart; j < storyEnd; j++)
            {
                // Needs BattlesPerLevelByLevel filled up to index 239, the last level that story
                // 15 sums here.
                TotalLevelsByStory[i] = TotalLevelsByStory[i] + BattlesPerLevelByLevel[j];
            }
        }

        // Distribute gold evenly based on a buy per stat
        for(int i = 1; i < 16; i ++)
        {
            // Gold is sized from the stat increase between consecutive stories, with statGoals[0]
            // as the starting baseline.
            int statChange = statGoals[i] - statGoals[i-1];

            // For now we give half the gold to each class
            float statHalf = Mathf.Round(statChange / 2.0f);

            int total_battles = TotalLevelsByStory[i];
            // Spreads 0.4 of half the stat increase over the story's battles and scales it by 20.
            // Example: a change of 60 gives statHalf 30, and over 35 battles round(30 * 0.4 / 35 *
            // 20) = round(6.86) = 7.
            int goldPerBattle = Mathf.RoundToInt((statHalf * 0.4f / total_battles) * 20f);

            // +Bonus for difficulty, completing a level with the story stat value
            goldPerBattle += Mathf.RoundToInt(Mathf.Pow(((float)StoryStartLevel[i]) * 0.5f, 1.2f));

            // The difficulty bonus above grows with the story's first level: story 1 adds
            // round(0.5^1.2) = 0 and story 2 adds round(8.5^1.2) = 13. Entries are appended in
            // story order, so index i holds story i.
            GoldPerBattleByStoryID.Add(goldPerBattle);
        }

        System.Text.StringBuilder rawFormat = new System.Text.StringBuilder();
        for (int i = 1; i < GoldPerBattleByStoryID.Count; i++)
        {
            rawFormat.Append(GoldPerBattleByStoryID[i]).Append(", ");
        }
        Debug.Log("// GoldPerBattleByStoryID >> \n" + rawFormat.ToString());
    }

    /// <summary>
    /// Reads the three XP tables from a text resource. The first three lines that are non-empty and
    /// do not start with "//" become, in order, battles per level, XP per battle and XP per level.
    /// </summary>
    private static void readFile()
    {
        TextAsset textFile = (TextAsset)Resources.Load("Data/Templates/CoreVariables.txt");
        string[] lines = textFile.text.Split("\n"[0]);
        int cnt = lines.Length;

        int ptr;
        bool done = false;
        string s;

        // ptr is shared by the three loops. The increment still runs after done is set, so each
        // following loop starts just past the line already consumed.
        for (ptr = 0; ptr < cnt && !done; ++ptr)
        {
            s = lines[ptr];
            if(s.Length > 0 && (s[0] != '/' || s[1] != '/'))
            {
                // Values on a line are separated by single spaces, and stringToInt turns them into
                // numbers.
                int [] array = stringToInt(s.Split(' '));
                BattlesPerLevelByLevel.AddRange(array);
                done = true;
            }
        }

        done = false;
        for (; ptr < cnt && !done; ++ptr)
        {
            s = lines[ptr];
            if (s.Length > 0 && (s[0] != '/' || s[1] != '/'))
            {
                int[] array = stringToInt(s.Split(' '));
                XPPerBattleByLevel.AddRange(array);
                done = true;
            }
        }

        done = false;
        for (; ptr < cnt && !done; ++ptr)
        {
            s = lines[ptr];
            if (s.Length > 0 && (s[0] != '/' || s[1] != '/'))
            {
                int[] array = stringToInt(s.Split(' '));
                XPPerLevel.AddRange(array);
                done = true;
            }
        }
    }

    /// <summary>
    /// Builds 16 stat goals: a baseline of 20, then one goal per story for 15 stories. Each goal
    /// adds 60 to the previous one and is then scaled by a factor that rises with the story index.
    /// </summary>
    public static List<int> SolveStatGoals()
    {
        // Number of stats before level extension
        const int stats_per_level = 16;
        const int baseline = 20;
        const float linearFactor = 60.0f;
        const int levels = 15;

        // By hand stat goal target
        List<int> handTuned = new List<int>() {baseline};

        string handTunedDiff = baseline.ToString() + ", ";
        string differenceStrs = "  > ";
        string ratioStrs = "  > ";
        string probabilityMult = "  > ";

        for (int i = handTuned.Count; i <= levels; i++)
        {
            int last = handTuned[i - 1];
            float pi = (i * stats_per_level);
            // The factor is 1 + 0.8 * (i / 18)^2, which runs from about 1.0025 at i = 1 to about
            // 1.556 at i = 15. The cast keeps the division in floating point.
            float probabilityModifier = 1 + Mathf.Pow((float)i / (levels + 3), 2) * 0.8f;

            int nextLevelGoal = last + Mathf.RoundToInt(linearFactor);
            // Example: i = 1 gives round(80 * 1.0025) = 80, and i = 2 gives round(140 * 1.0099) =
            // 141.
            nextLevelGoal = Mathf.RoundToInt(nextLevelGoal * probabilityModifier);

            handTuned.Add(nextLevelGoal);

            handTunedDiff += nextLevelGoal.ToString() + ", ";
            differenceStrs += (nextLevelGoal - last).ToString() + ", ";
            ratioStrs += ((float)nextLevelGoal / last).ToString() + ", ";
            probabilityMult += probabilityModifier.ToString() + ", ";
        }

        Debug.Log("Stat goals by Story (including level 1 baseline): " + handTunedDiff);

        return handTuned;
    }

    /// <summary>
    /// Trims each token and converts it with Convert.ToInt32, which throws FormatException on text
    /// that is not a number. Empty tokens are left at the array default of 0, so a doubled or
    /// trailing space adds a 0 entry.
    /// </summary>
    private static int[] stringToInt(String[] a)
    {
        int[] newArray = new int[a.Length];
        for(int i = 0; i < a.Length; i++)
        {
            if(a[i].Length > 0)
            {
                newArray[i] = System.Convert.ToInt32(a[i].Trim());
            }
        }
        return newArray;
    }
}

public class Items : MonoBehaviour 
{
    void Start () 
    {
        
    }
    void Update () 
    {
        
    }
}

/// <summary>
/// Gates entry to the "Main" scene on extracted content. When the content is missing it checks
/// connectivity and free space, offers a download, then fetches and unzips the archive into the
/// persistent data path before loading the scene.
/// </summary>
public class Loader : MonoBehaviour
{
    public UnityEngine.UI.Text lblText;
    public UnityEngine.UI.Button btnDownload;
    public UnityEngine.UI.Button btnRetry;
    public UnityEngine.UI.Text IDLabel;
    string expPath;
    private bool isLoadingLevel;
    /// <summary>
    /// True while the archive download runs. Update shows progress only then, and
    /// ConnectivityNotFound stops Load only while it is set.
    /// </summary>
    private bool isDownloadingObb = false;
    WWW downloader;
    /// <summary>
    /// Set after the fourth failed check. Once the connection returns, it brings the download
    /// button back.
    /// </summary>
    private bool isConnectionGotInterrupted;
    private bool isDownloadComplete =false;
    /// <summary>
    /// Counts consecutive offline checks and is reset to 0 by any online check.
    /// </summary>
    private int internetErrorCount=0;
    long availSpace = 0;
    /// <summary>
    /// availSpace must be strictly greater than this, in the unit returned by FreeSpece.
    /// </summary>
    long reqSpace = 500;
    void Start()
    {
        IDLabel.text = Main.BUILD_ID.ToString();
        btnDownload.gameObject.SetActive(false);
        btnRetry.gameObject.SetActive(false);
        // Sleep stays at the system setting until onDownloadClick switches it to NeverSleep.
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
       
        lblText.text = "Loading game files...";
        UIEventListener.Get(btnDownload.gameObject).onClick += onDownloadClick;
        // The Unity UI button also routes clicks to onDownloadClick and passes its own GameObject.
        btnDownload.onClick.AddListener(() => { onDownloadClick(btnDownload.gameObject); });
        btnRetry.onClick.AddListener(() => { RetryConnection(); });
    }
    void OnEnable()
    {
        btnRetry.gameObject.SetActive (false);
        // RetryConnection runs this too, so each enable or retry repeats the whole content and
        // space check.
        StartCoroutine("delayStart");
    }
    void Update()
    {
        // Example: progress 0.4567 shows "45.67%" with the N2 format.
        if (isDownloadingObb && downloader!=null && !downloader.isDone)
            lblText.text = "Loading game content... " + (downloader.progress * 100).ToString("N2") + "%";

    }
    public long FreeSpece
    {
        get
        {
            long freebytesAvailable = SimpleDiskUtils.DiskUtils.CheckAvailableSpace(true);
            return  freebytesAvailable;
        }
    }
    protected IEnumerator delayStart()
    {
        yield return new WaitForSeconds(0.1f);
        Debug.Log("Application.persistentDataPath " + Application.persistentDataPath);
        // If StreamingAssets/Data/Character exists under the persistent data path, an earlier
        // extraction is assumed and the scene loads without a download.
        if (Directory.Exists(Application.persistentDataPath + "/StreamingAssets/Data/Character"))
        {
            Debug.Log("exists");
            Application.LoadLevel("Main");
        }
        else
        {
            // This runs before availSpace is measured, so the first pass still sees the old value
            // (0 at first). The 0.2 s poll it schedules picks up the measured value.
            CheckInternetConnection();
            availSpace = this.FreeSpece;
            Debug.Log("Free memory available is : " + availSpace + " MB");
            // Space exactly equal to reqSpace counts as too little, and the download button stays
            // hidden.
            if (availSpace > reqSpace)
            {
                lblText.text = "The game requires 60 MB additional content to run. Select Download to begin. Wi-Fi connection is recommended.";

                btnRetry.gameObject.SetActive(false);
                btnRetry.enabled = false;
                btnRetry.interactable = false;

                btnDownload.gameObject.SetActive(true);
                btnDownload.enabled=true;
                btnDownload.interactable = true;
            }
            else
            {
                lblText.text = "Free up storage on your device to play!" + availSpace + " out of " + reqSpace + " Free.";
                btnDownload.gameObject.SetActive(false);
            }
        }
    }
    private void onDownloadClick(GameObject go)
    {
        isDownloadingObb = true;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Started by name so that StopCoroutine("Load") in ConnectivityNotFound can stop it. A
        // coroutine started by reference cannot be stopped by name.
        StartCoroutine("Load");
        btnDownload.gameObject.SetActive(false);
    }
    /// <summary>
    /// Fetches a URL synchronously with a 5 second timeout. It returns at most the first 80
    /// characters for status 200 to 298, and an empty string for any other status or any exception.
    /// </summary>
    public string GetHtmlFromUri(string resource)
    {
        string html = string.Empty;
        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(resource);
        req.Timeout = 5000;
        try
        {
            using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
            {
                bool isSuccess = (int)resp.StatusCode < 299 && (int)resp.StatusCode >= 200;
                if (isSuccess)
                {
                    using (StreamReader sr = new StreamReader(resp.GetResponseStream()))
                    {
                        //We are limiting the array to 80 so we don't have
                        //to parse the entire html document feel free to 
                        //adjust (probably stay under 300)
                        char[] cs = new char[80];
                        sr.Read(cs, 0, cs.Length);
                        foreach (char ch in cs)
                        {
                            html += ch;
                        }
                    }
                }
            }
        }
        catch
        {
            return string.Empty;
        }
        return html;
    }
    /// <summary>
    /// When online, it resets the error count and schedules itself again after 0.2 s, so checks
    /// keep repeating while the component is active. When offline, ConnectivityNotFound takes over
    /// the retries.
    /// </summary>
    private void CheckInternetConnection()
    {
        if (!DataManager.IsOnline())
        {
            ConnectivityNotFound();
        }
        else
        {
            internetErrorCount = 0;
            StartCoroutine(CheckConnectivity(0.2f));
            // After an outage that showed Retry, a restored connection brings the download button
            // back if space allows.
            if (isConnectionGotInterrupted && availSpace>reqSpace)
            {
                isConnectionGotInterrupted = false;
                btnDownload.gameObject.SetActive(true);
                lblText.text = "The game requires 60 MB additional content to run. Select Download to begin." +
                               " Wi-Fi connection is recommended to avoid additional charges.";
            }

            // Offers the download again when nothing is downloading, the button is hidden, no
            // download has finished and space allows. This also brings the button back after a
            // failed download in Load.
            if (!isDownloadingObb && !btnDownload.gameObject.activeInHierarchy && !isDownloadComplete && availSpace>reqSpace)
            {
                btnDownload.gameObject.SetActive(true);
                lblText.text = "The game requires 60 MB additional content to run. Select Download to begin." +
                               " Wi-Fi connection is recommended to avoid additional charges.";
            }
        }
    }
    IEnumerator CheckConnectivity(float delay)
    {
        yield return new WaitForSeconds(delay);
        CheckInternetConnection();
    }
    public void RetryConnection()
    {
        btnRetry.gameObject.SetActive(false);
        StartCoroutine("delayStart");
    }
    /// <summary>
    /// The first three offline checks retry quietly after 1 s. The fourth shows Retry, stops an
    /// active download and keeps polling every second until the connection returns.
    /// </summary>
    private void ConnectivityNotFound()
    {
        internetErrorCount++;
        if (internetErrorCount < 4)
        {
            StartCoroutine(CheckConnectivity(1f));
        }
        else
        {
            lblText.text = "Internet connection not found.  Connect, than press Retry to try again.";
            isConnectionGotInterrupted = true;
            btnDownload.gameObject.SetActive(false);

            btnRetry.gameObject.SetActive(true);
            btnRetry.interactable = true;
            btnRetry.enabled = true;
            if (isDownloadingObb)
            {
                StopCoroutine("Load");
                isDownloadingObb = false;
            }
            StartCoroutine(CheckConnectivity(1f));
        }
    }
    /// <summary>
    /// Downloads the content archive and writes it to tempZip.zip in the persistent data path. It
    /// then extracts the archive there, deletes the zip and loads "Main" after 0.2 s.
    /// </summary>
    private IEnumerator Load()
    {
        lblText.text = "Loading game content...";
        // Start a download of the given URL
        downloader = new WWW("https://content.example/mk2/StreamingAssets_1_2.zip");
        // Yielding the WWW object suspends the coroutine until the request finishes, whether it
        // succeeded or not.
        yield return downloader;
        MonoBehaviour.print("Download complete");
        if (downloader.isDone && downloader.error == null)
        {
            string zipPath = Application.persistentDataPath + "/tempZip.zip";
            string exportPath = Application.persistentDataPath;
            Debug.Log("exportPath " + exportPath);
            // Clearing the flag before extraction stops the progress text and keeps a later
            // connectivity loss from stopping this coroutine.
            isDownloadingObb = false;

            // Keeps CheckInternetConnection from showing the download button again while the
            // archive is processed.
            isDownloadComplete = true;
            lblText.text = "Downloading completed, Processing.";
            // The short wait lets the "Processing" text render before the blocking write and
            // unzip.
            yield return new WaitForSeconds(0.1f);
            // If the file exists, we overwrite it

            byte[] data = downloader.bytes;

            // WriteAllBytes overwrites any existing tempZip.zip.
            File.WriteAllBytes(zipPath, data);

            ZipUtil.Unzip(zipPath, exportPath);

            lblText.text = " Extracting Files & Cleaning Up";
            File.Delete(zipPath);

            StartCoroutine(LoadLevel());
        }
        else 
        {
            // The hidden button comes back on the next online poll in CheckInternetConnection,
            // because nothing is downloading and nothing is complete.
            lblText.text = "Download got interrupted";
            isDownloadingObb = false;

            btnDownload.gameObject.SetActive(false);

        }
    }
    private IEnumerator LoadLevel()
    {
        yield return new WaitForSeconds(0.2f);
        Application.LoadLevel("Main");
    }
}

/// <summary>
/// Owns the active Scene object and passes per-frame updates to it. Scene switches go through Load,
/// which tears down the old scene, rebuilds the "scene" GameObject and, for anything but Login,
/// waits until every skeleton type has loaded.
/// </summary>
public class Main : MonoBehaviour, ISceneManager
{
    public static bool DEBUG_MODE = false;

    public static bool Nagged = false;

    public const float TicketRegenTime = 8f;

    private Scene scene;
    private SceneTypes currentSceneType;
    private SceneTypes nextSceneType;

    public static Camera MainCamera;
    public static UnityEngine.Camera UICamera;
    public static bool isGameBoardEnabled = false;

    public bool debugOverride;
    public static bool debugMode = false, testMode = false;

    public static bool isPanelPVPOpened;
    public static bool isoptionPanelOpened;

    public static int stateOfPurchase = 0; //0-not purchased
                                            //1-skullkey
                                            //2-unlimited Energy
                                            //3-double Coins
                                            //4-introPackage


    public static int stateOfIntroPackagePurchase = 0; //0-all not purchased
                                                       //1-introSkullKeyPkgPurchased
                                                       //2-introDoubleCoinsPkgPurchased
                                                       //3-introUnlimitedEngPkgPurchased

    public static int introPackageBtnClicked =0;//0--introSkullKeyPkgButtonClicked //1--introDoubleCoinsPkgButtonClicked //2--introUnlimitedEngPkgButtonClicked
    public static int twoXGoldBtnClicked = 0;
    public static int skeletonKeyBtnClicked = 0;
    public static int unlimitedEnergyBtnClicked = 0;
    public static int stateOfAllThePackagePurchased = 0;// 0-notbought 1-allthepkgBought


    [HideInInspector]
    public static bool halfRes = false;
    [HideInInspector]
    public static bool isFromCharcterScreen=false;
    [HideInInspector]
    public static bool isFromGamemenuPopUp = false;
    /// <summary>
    /// Root object for scene content. RefreshSceneGO replaces it on every scene switch, so
    /// references cached from an earlier scene go stale.
    /// </summary>
    public static GameObject sceneGO;
    public static GameObject sceneGOBanner;
    public SceneTypes firstScene;
	public static string BUILD_ID = "1.2.17.180226001";
	public static int BUILD_NUMBER = 180226001;

    DataManager datamanager;
    Assets assets;
    UIManager ui;
    /// <summary>
    /// Set once every skeleton type reports loaded. Until then, scene loads other than Login are
    /// deferred.
    /// </summary>
    private bool areAssetsReady = false;
    /// <summary>
    /// Callbacks queued by deferred scene loads, run when the last skeleton finishes loading.
    /// </summary>
    private System.Action OnAssetLoadComplete;

    public UIAtlas uiAtlasRef;
    public UIAtlas uiOpaqueRef;
    /// <summary>
    /// Sprites from the chosen atlas whose names do not contain "IA_", filled in Awake.
    /// </summary>
    public static Sprite[] images = null;
    public static List<Sprite> Atlas = null;

    /// <summary>
    /// Captured in Start and restored on every scene switch, so one scene's camera size does not
    /// carry into the next.
    /// </summary>
    private float mainCameraOrthoSize = 1.0f;

    void Awake()
    {

        Debug.Log("GPU SM Level:" + SystemInfo.graphicsShaderLevel);
        Debug.Log("VRAM SIZE:" + SystemInfo.graphicsMemorySize);
        Debug.Log("Ram Size:" + SystemInfo.systemMemorySize);
        Debug.Log("Max Texture Size:" + SystemInfo.maxTextureSize);

        Debug.Log(BuildInfo.getShort());

        // Stores the first launch time under this key once, and later launches leave it unchanged.
        if (!PlayerPrefs.HasKey("IsTimeStarted1_2_1"))
        {
            PlayerPrefs.SetString("IsTimeStarted1_2_1", System.DateTime.Now.ToString());
        }
        if (PlayerPrefs.HasKey("halfRes"))
        {
            
            Debug.Log("Half RES????   ------------> " + PlayerPrefs.GetString("halfRes").ToLower());
            // Any stored value other than "true", in any letter case, turns half resolution off.
            halfRes = (PlayerPrefs.GetString("halfRes").ToLower()=="true")?true:false;
            
            Debug.Log("Half RES REAL????   ------------> " + halfRes);
        }


        // Low-memory devices are forced to half resolution whatever the saved setting says.
        // SystemInfo reports megabytes, so 64 MB of VRAM or 256 MB of RAM qualifies.
        if (SystemInfo.graphicsMemorySize <= 64 || SystemInfo.systemMemorySize <= 256)
        {
            halfRes = true;
        }

        // Half resolution loads the "@h" atlas variant. Both branches then drop sprites whose
        // names contain "IA_".
        if (halfRes)
        {
			Debug.Log("Half Res");
            Atlas = new List<Sprite>(UnityEngine.Resources.LoadAll<Sprite>("UI/Atlases/OrginalSprites@h"));
            List<Sprite> armorySpriteList = new List<Sprite>();
            foreach (Sprite item in Atlas)
            {
                if (item.name.IndexOf("IA_") == -1)
                    armorySpriteList.Add(item);
            }
            images = armorySpriteList.ToArray();
        }
        else
        {
            Atlas = new List<Sprite>(UnityEngine.Resources.LoadAll<Sprite>("UI/Atlases/OrginalSprites"));
            List<Sprite> armorySpriteList = new List<Sprite>();
            foreach (Sprite item in Atlas)
            {
                if (item.name.IndexOf("IA_") == -1)
                    armorySpriteList.Add(item);
            }
            images = armorySpriteList.ToArray();
        }

        // Logs each kept sprite as "index:name" so indices into images can be matched to sprite
        // names.
        string sprnames = string.Empty;
        for (int i = 0; i < images.Length; i++)
        {
            sprnames = sprnames + i + ":" + images[i].name + System.Environment.NewLine;
        }
        Debug.Log(sprnames);
    }


    void Start()
    {
        // Objects are found by exact name. If one is missing, Find returns null and the
        // GetComponent call throws a NullReferenceException.
        MainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
        mainCameraOrthoSize = MainCamera.orthographicSize;
        UICamera = GameObject.Find("UICamera").GetComponent<Camera>();

        sceneGO = GameObject.Find("scene");

        datamanager = DataManager.GetInstance();
        assets = Assets.GetInstance();
        assets.ConstructorBlob();
        ui = UIManager.GetInstance();
        EntityAnimations.Init();
        SpellTemplates.InitFromJSON(((TextAsset)Resources.Load("Data/Templates/SpellTemplates.json")).text);
        EffectTemplates.InitFromJSON(((TextAsset)Resources.Load("Data/Templates/EffectTemplates.json")).text);
        TalentTemplates.InitFromJSON(((TextAsset)Resources.Load("Data/Templates/TalentTemplates.json")).text);
        AIRuleset.InitFromJSON(((TextAsset)Resources.Load("Data/Templates/RedbullAI.json")).text);
        CutScenes.InitFromJSON(((TextAsset)Resources.Load("Data/Templates/CutScenes.json")).text);
        GameData.Init("", false);
        
        // Load only starts a coroutine. The first scene is built at least a frame later and,
        // unless it is Login, only after PreLoadAssets has finished every skeleton.
        Load(firstScene);
        PreLoadAssets();

        DeviceNotifications.FindAndKill(DeviceNotifications.EnergyMessage);
        if (datamanager.Music)
        {
            Handheld.PlayFullScreenMovie ("file://" + Application.persistentDataPath + "/Video/Flythrough-SHORT-forGame_4.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
        }

        ((DataManagerMobile)DataManager.GetInstance()).Sync();

		SydeTia.IAPStore.Init ();

    }

    void OnGameDataLoaded()
    {
        // Unsubscribes first so the handler runs once per subscription.
        GameData.Loaded -= OnGameDataLoaded;

        UILoader.Hide();
        Load(firstScene);
    }

    public void HandleLog(string logstring, string stackTrace, LogType type)
    {
    switch (type) {
    case LogType.Error:
    case LogType.Assert:
    case LogType.Warning:
    case LogType.Log:
    case LogType.Exception:
	    break;
    default:
	    break;
    }
    }


    void FixedUpdate()
    {
        // DataManager and Assets tick on the fixed physics step, while the scene, UI and
        // AsyncManager tick once per rendered frame.
        datamanager.Update();
        assets.Update();
    }
    void Update()
    {

        if (scene != null)
        {
            scene.Update();

        }
        ui.Update();
        AsyncManager.Update();
    }

    public void Load(SceneTypes sceneType)
    {
        StartCoroutine(StartLoad(sceneType));
    }
    IEnumerator StartLoad(SceneTypes sceneType)
    {
        // nextSceneType records the request before any waiting. currentSceneType changes only once
        // the new scene exists.
        nextSceneType = sceneType;
        if (scene != null)
        {
            // The old scene is destroyed before the waits, so no scene receives updates while the
            // loader is shown.
            scene.Destroy();
            scene = null;
        }


        RefreshSceneGO();

        Debug.Log("+++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
        UILoader.Show();
        UILoader.SetValue(0);
        UILoader.SetText("Loading Scene...");
        yield return new WaitForEndOfFrame();

        // Waits for unused assets to unload, then forces a garbage collection to free what the old
        // scene left behind.
        yield return Resources.UnloadUnusedAssets();
        UILoader.Hide();
        System.GC.Collect();
		// In this case the loader stays up and a callback calls Load again with the same scene
		// type once OnSkeletonLoaded reports every skeleton loaded. Login never waits.
		if (sceneType != SceneTypes.Login && !areAssetsReady) {
			UILoader.Show ();
			UILoader.SetValue (0);
			UILoader.SetText ("Loading Game Assets...");
			OnAssetLoadComplete += () => {
				UILoader.Hide ();
				Load (sceneType);
			};
			yield break;
		}
		Say.p ("Main switching to " + sceneType.ToString(), SayVerbosity.Debugging);

        MainCamera.orthographicSize = this.mainCameraOrthoSize;
        // A scene type with no case here leaves scene null, so Update skips it, yet
        // currentSceneType is still set.
        switch (sceneType)
        {
		case SceneTypes.Login:
			scene = new SceneLogin ();
			scene.Init (this, sceneGO);
			break;
            case SceneTypes.Game:
                scene = new SceneGame();
                scene.Init(this, sceneGO);
                break;
            case SceneTypes.Map:
                scene = new SceneMap();
                scene.Init(this, sceneGO);
                break;
            case SceneTypes.CutScene:
                scene = new SceneCS();
                scene.Init(this, sceneGO);
                break;
        }

        currentSceneType = sceneType;

    }

    private void RefreshSceneGO()
    {
        // Destroy takes effect at the end of the frame, so the old and new "scene" objects briefly
        // coexist.
        if (sceneGO != null) Destroy(sceneGO);
        sceneGO = new GameObject("scene");
    }

    float time;
    /// <summary>
    /// Starts loading every skeleton type at high background priority and attaches OnSkeletonLoaded
    /// before each Load call. map is indexed with 0 to Count-1, so each of those keys must be
    /// present.
    /// </summary>
    void PreLoadAssets()
    {
        time = Time.realtimeSinceStartup;
        Application.backgroundLoadingPriority = ThreadPriority.High;
        for (int i = 0; i < SkeletonTypes.map.Count; i++)
        {
            SkeletonTypes.map[i].Loaded += OnSkeletonLoaded;
            SkeletonTypes.map[i].Load();
        }
    }

    /// <summary>
    /// Recounts the loaded skeletons on each callback instead of keeping a counter, e.g. 3 of 4
    /// loaded sets the bar to 0.75. On the last one it marks assets ready, logs the time since
    /// PreLoadAssets and runs any queued scene loads.
    /// </summary>
    void OnSkeletonLoaded(SkeletonType skeletontype)
    {
        skeletontype.Loaded -= OnSkeletonLoaded;
        int loaded = 0;
        foreach (SkeletonType skeleton in SkeletonTypes.map.Values)
        {
            if (skeleton.IsLoaded)
            {
                ++loaded;
            }
        }
        UILoader.SetValue((float)loaded / (float)SkeletonTypes.map.Count);
        if (loaded == SkeletonTypes.map.Count)
        {
            areAssetsReady = true;
            Debug.Log("OnSkeletonLoaded :" + (Time.realtimeSinceStartup - time));
            if (OnAssetLoadComplete != null)
            {
                OnAssetLoadComplete();
            }
        }
    }
    /// <summary>
    /// Renders each camera in list order into one shared texture, then clears that camera's
    /// targetTexture. The width always equals Screen.width and the height is h * Screen.width / w,
    /// e.g. w 1024 and h 768 on a 2048-wide screen give 2048x1536.
    /// </summary>
    public static RenderTexture CaptureCameras(List<Camera> cameras, float w, float h)
    {
        float r = w / Screen.width;
        RenderTexture rt = new RenderTexture((int)(w / r), (int)(h / r), 16);
        Debug.Log("RT res:" + rt.width + "x" + rt.height);
        foreach (Camera camera in cameras)
        {
            camera.targetTexture = rt;
            camera.Render();
            camera.targetTexture = null;
        }

        return rt;
    }
	void OnApplicationQuit(){
		Debug.Log ("OnApplicationQuit");
		datamanager.Close ();
	}
    /// <summary>
    /// Frees the texture cache and starts unloading unused resources, without waiting for the
    /// unload to finish.
    /// </summary>
    public void ReceivedMemoryWarning(string message)
    {
        Debug.Log("Memory Manager RECEIVED LOW MEMORY WARNING!");

        // If we have a persistent texture cache built, destroy it
        TextureCompositor.CleanUp();

        // Unload all unused resources as well
        Resources.UnloadUnusedAssets();
    }
    /// <summary>
    /// Passes pause and resume to the data manager. The cast throws InvalidCastException if the
    /// DataManager instance is not a DataManagerMobile.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
            Debug.Log("Going to Pause Mode");
        else
            Debug.Log("Coming back from Pause Mode");

        ((DataManagerMobile)DataManager.GetInstance()).OnApplicationPause(pause);
    }
}




/// <summary>
/// time is a delay in seconds until Sequencer.Add turns it into an absolute realtimeSinceStartup
/// timestamp.
/// </summary>
public class SequencedEvent
{
    public SEventTypes type;
    public float time;

    public SequencedEvent(SEventTypes type, float time)
    {
        this.type = type;
        this.time = time;
    }
}

/// <summary>
/// Keeps events sorted by due time so GetCurrentEvents can take due events from the front.
/// </summary>
public class Sequencer
{
    private LinkedList<SequencedEvent> events;

    public Sequencer()
    {
        events = new LinkedList<SequencedEvent>();
    }

    /// <summary>
    /// After Destroy the list is null, so Add, Count and GetCurrentEvents throw a
    /// NullReferenceException.
    /// </summary>
    public void Destroy()
    {
        this.events = null;
    }

    public void Add(SequencedEvent e)
    {
        // Changes the passed event itself, so adding the same instance twice pushes its time later
        // again.
        e.time += Time.realtimeSinceStartup;

        if (events.Count == 0)
        {
            events.AddLast(e);
        }
        else
        {
            // Inserts before the first event that is strictly later, so events with equal times
            // keep insertion order. Example: adding 7 to times 5 and 8 places it between them, and
            // adding another 8 places it after the existing 8.
            foreach (SequencedEvent ev in events)
            {
                if (e.time < ev.time) // Add it before this event in the list
                {
                    // foreach yields values rather than nodes, so Find searches for this event's
                    // node. Returning at once ends the enumeration right after the list changes.
                    events.AddBefore(events.Find(ev), e);
                    return;
                }
            }
            events.AddLast(e);
        }
    }

    public int Count
    {
        get { return events.Count; }
    }

    /// <summary>
    /// Removes and returns, in due order, every event due at or before now. The list is empty when
    /// nothing is due.
    /// </summary>
    public LinkedList<SequencedEvent> GetCurrentEvents()
    {
        float t = Time.realtimeSinceStartup;
        LinkedList<SequencedEvent> currentEvents = new LinkedList<SequencedEvent>();
        while (events.Count > 0 && events.First.Value.time <= t)
        {
            currentEvents.AddLast(events.First.Value);
            events.RemoveFirst();
        }
        return currentEvents;
    }
}

/// <summary>
/// Builds resource paths for entities and items. Texture paths get a "Small" prefix when
/// Main.halfRes is set, e.g. "SmallData/Character/HumanMale.png"; skeleton and atlas paths never
/// do.
/// </summary>
public static class AssetPath
{
    public static string GetEntityTexture(EntityData eData)
    {
        string lowres = Main.halfRes ? "Small" : string.Empty;

        SkeletonType st = SkeletonTypes.Get(eData.SkeletonTypeID);
        // "M" selects the male texture and any other gender value the female one. An NPC whose
        // skeleton is neither named type, or is not found, uses its own fileAtlasTexture.
        if (st != null && st.Name == "Humanoid")
        {
            if (eData.Gender == "M")
                return lowres + "Data/Character/HumanMale.png";
            else
                return lowres + "Data/Character/HumanFemale.png";
        }
        else if (st != null && st.Name == "Blankanoid") return string.Empty;
        else if (eData is NPCData)
            return lowres + "Data/Monsters/" + ((NPCData)eData).fileAtlasTexture;
        else
            return string.Empty;
    }

    public static string GetEntitySkeleton(EntityData eData)
    {
        SkeletonType st = SkeletonTypes.Get(eData.SkeletonTypeID);
        // An unknown skeleton type ID yields an empty path.
        if (st == null) return string.Empty;
        return "Data/Skeleton/" + st.FileSkeleton;
    }

    public static string GetEntityAtlas(EntityData eData)
    {
        SkeletonType st = SkeletonTypes.Get(eData.SkeletonTypeID);
        if (st == null) return string.Empty;
        return "Data/Skeleton/" + st.FileAtlas;
    }

    public static string GetItemTexture(Item item, string gender)
    {
        string lowres = Main.halfRes ? "Small" : string.Empty;

        // Body items use a gender folder, or "N" when gender-neutral. For example, a non-neutral
        // body item for gender "F" resolves to "Data/Items/Body/F/" plus its file. Other slots use
        // only the slot-name folder.
        if (item.Slot == EquipSlots.Body)
        {
            if (item.GenderNeutral)
                return lowres + "Data/Items/" + item.Slot.ToString() + "/N/" + item.fileTexture;
            else
                return lowres + "Data/Items/" + item.Slot.ToString() + "/" + gender + "/" + item.fileTexture;
        }
        return lowres + "Data/Items/" + item.Slot.ToString() + "/" + item.fileTexture;
    }

    public static string GetItemSkeleton(Item item)
    {
        // Item skeleton and atlas paths always come from skeleton type 3, whatever item is passed.
        SkeletonType st = SkeletonTypes.Get(3);
        if (st == null) return string.Empty;
        return "Data/Skeleton/" + st.FileSkeleton;
    }

    public static string GetItemAtlas(Item item)
    {
        SkeletonType st = SkeletonTypes.Get(3);
        if (st == null) return string.Empty;
        return "Data/Skeleton/" + st.FileAtlas;
    }
}
