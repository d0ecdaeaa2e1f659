/*
 * Registers the game's music and sound-effect tracks with the shared AudioMan instance. Init
 * fetches that instance, calls wipe on it, creates the three name lists and then runs setupTracks,
 * which loads each clip from Resources and adds it under a short key with a track type and a
 * volume. The numbered-clip helpers build two-digit names: addVox registers a run of such clips
 * and fills a name list, and popRandom draws from that list without repeats until it is empty.
 * Every helper writes through the static audioman field, so Init must run before any of them.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

public class GameAudioOptions {
    private static int iGoods = 40;
    private static int iVictory = 36;
    private static int iDefeat = 35;
    
    static AudioMan audioman;

    static List<string> goodlist;
    static List<string> victorylist;
    static List<string> defeatlist;

    private static bool init_list = false;

    private static float volumeLindsey = 0.7f;
    private static float volumeGeorge = 1.0f;

    public static void Init() 
    {
        // The static field is shared by setupTracks and addVox, so it must be assigned here before
        // either of them runs.
        audioman = AudioMan.GetInstance();
        audioman.wipe();

        if (!init_list) 
        {
            goodlist = new List<string>();
            victorylist = new List<string>();
            defeatlist = new List<string>();
        }

        setupTracks();
    }

    static void setupTracks() 
    {
        float volume = 0.8f;

        // Music Loader
        string mname = "bgems-title";

        // Random.Range with int bounds excludes the maximum and returns 0 to 199. Only 101 to 199
        // pass the test, so the second track is picked 99 times in 200 and the title track
        // otherwise.
        if(UnityEngine.Random.Range(0,200) > 100)
            mname = "battletriumph3";

        // Resources.Load returns null for a missing path, so a missing clip reaches AudioTrack as
        // null instead of failing here.
        audioman.addTrack(new AudioTrack("music", (AudioClip)Resources.Load("Global/Audio/Clips/" + mname), TrackType.MUSIC, volume));

        // Sound Effects Loader
        volume = 0.8f;

        audioman.addTrack(new AudioTrack("boom2", (AudioClip)Resources.Load("Global/Audio/Clips/sparklecrash"), TrackType.SFX, volume));
        audioman.addTrack(new AudioTrack("ahh", (AudioClip)Resources.Load("Global/Audio/Clips/ahh1"), TrackType.SFX, volume));
        audioman.addTrack(new AudioTrack("bling", (AudioClip)Resources.Load("Global/Audio/Clips/gembling"), TrackType.SFX, volume));
        audioman.addTrack(new AudioTrack("magicmissile", (AudioClip)Resources.Load("Global/Audio/Clips/magicmissile"), TrackType.SFX, volume));
        audioman.addTrack(new AudioTrack("victory", (AudioClip)Resources.Load("Global/Audio/Clips/stinger-victory"), TrackType.SFX, volume));
        audioman.addTrack(new AudioTrack("defeat", (AudioClip)Resources.Load("Global/Audio/Clips/stinger-defeat"), TrackType.SFX, volume));
        audioman.addTrack(new AudioTrack("reward", (AudioClip)Resources.Load("Global/Audio/Clips/stinger-reward"), TrackType.SFX, volume));

        audioman.addTrack(new AudioTrack("boom", (AudioClip)Resources.Load("Global/Audio/Clips/boom1"), TrackType.SFX, volume));
        audioman.addTrack(new AudioTrack("fire", (AudioClip)Resources.Load("Global/Audio/Clips/fireballexplode1"), TrackType.SFX, volume));
        // This track uses its own 0.5 volume rather than the shared volume variable.
        audioman.addTrack(new AudioTrack("crit-break", (AudioClip)Resources.Load("Global/Audio/Clips/Gem-CageBreak"), TrackType.SFX, 0.5f));
        audioman.addTrack(new AudioTrack("splat", (AudioClip)Resources.Load("Global/Audio/Clips/melee-squish"), TrackType.SFX, volume));
        audioman.addTrack(new AudioTrack("perfect", (AudioClip)Resources.Load("Global/Audio/Clips/new-perfect"), TrackType.SFX, volume));

        // The gem hit, loop and tink sounds that follow play at 0.1, much quieter than the 0.8
        // used above.
        volume = 0.1f;

        audioman.addTrack(new AudioTrack("gemhit", (AudioClip)Resources.Load("Global/Audio/Clips/kalimbas-05"), TrackType.SFX, volume));
        // This is the only track registered with the LOOP type.
        audioman.addTrack(new AudioTrack("gemloop", (AudioClip)Resources.Load("Global/Audio/Clips/padLoop"), TrackType.LOOP, volume));

        audioman.addTrack(new AudioTrack("tink1", (AudioClip)Resources.Load("Global/Audio/Clips/pseudosonic"), TrackType.SFX, 0.1f));
        audioman.addTrack(new AudioTrack("tink2", (AudioClip)Resources.Load("Global/Audio/Clips/pseudosonic2"), TrackType.SFX, 0.1f));
        audioman.addTrack(new AudioTrack("tink3", (AudioClip)Resources.Load("Global/Audio/Clips/pseudosonic3"), TrackType.SFX, 0.1f));
        audioman.addTrack(new AudioTrack("tink4", (AudioClip)Resources.Load("Global/Audio/Clips/pseudosonic4"), TrackType.SFX, 0.1f));
    }

    /// <summary>
    /// Pads the number to two digits by prefixing a zero below 10, so 5 becomes "05" and 12 stays
    /// "12". The number is expected to be zero or more.
    /// </summary>
    static string getNumString(int i) {
        string s = "0" + i;

        if (i > 9) {
            s = "" + i;
        }

        return s;
    }

    // victory = 36 / 01 - 35
    static void generateVoxList(List<string> list, string prefix, int max) {
        // The loop stops before max, so names run from prefix01 up to max minus one.
        for (int i = 1; i < max; ++i) {
            list.Add(prefix + getNumString(i));
        }
    }

    /// <summary>
    /// Returns a random entry and removes it, so repeated calls never return the same entry twice
    /// until the list is refilled. An empty list yields string.Empty.
    /// </summary>
    static string popRandom(List<string> list) {
        string s = string.Empty;

        if (list.Count >= 1) {
            // The int overload excludes its upper bound, so the index is always between 0 and
            // Count - 1.
            int index = UnityEngine.Random.Range(0, list.Count);

            s = list[index];

            list.RemoveAt(index);
        }

        return s;
    }

    /// <summary>
    /// Registers tracks prefix01 through the max-numbered one, all at full volume, loaded from the
    /// JD folder under AudioMan.audiopath.
    /// </summary>
    static void addVox(List<string> list, string prefix, int max) {
        for (int i = 1; i <= max; ++i) {
            string name = prefix + getNumString(i);

            audioman.addTrack(new AudioTrack(name, (AudioClip)Resources.Load(AudioMan.audiopath + "JD/" + name), TrackType.SFX, 1f));
        }

        // The list is refilled only once it is empty, so names not yet drawn by popRandom survive
        // a repeated call.
        if (list.Count < 1) {
            generateVoxList(list, prefix, max);
        }
    }
}
