/*
 * Plays registered audio clips by label through one shared singleton, creating a new GameObject
 * with an AudioSource and a Fader for each play. play checks the user's settings in DataManager.
 * For music, it reuses an existing source whose Fader carries the same label; otherwise it adds a
 * source to the pool for the track's type. stop, setVolume and getVolume walk that pool and match
 * sources by clip. CleanupOldSources destroys finished sources and, for non-looping callers, drops
 * the oldest one once the pool reaches MaxSources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// GetInstance shares one instance, but the public constructor still lets other code create
/// managers with separate pools.
/// </summary>
public class AudioMan
{
	public static string audiopath = "Global/Audio/Clips/";
    private static AudioMan instance;

    // clean, idle, and disable audio sources after reaching this number
    private int MaxSources = 16;

    /// <summary>
    /// Keyed by AudioTrack.label. play, stop and setVolume do nothing for an unknown label, and
    /// getVolume returns 0.
    /// </summary>
    private Dictionary<string, AudioTrack> tracks = new Dictionary<string, AudioTrack>();

    /// <summary>
    /// Sources for each track type. Entries compare equal to null once their GameObject is
    /// destroyed, which is why the loops check for null.
    /// </summary>
    private List<AudioSource> src_sfx = new List<AudioSource>();
    private List<AudioSource> src_loop = new List<AudioSource>();
    private List<AudioSource> src_music = new List<AudioSource>();

    private bool MusicEnabled = true;
    private bool SfxEnabled = true;

    /// <summary>
    /// EnableType replays the label stored here.
    /// </summary>
    public string CurrentMusic = string.Empty;
    public string PreviousMusic = string.Empty;
    public string NextMusic = string.Empty;

    public AudioMan()
    {
    }

    //******************
    public static AudioMan GetInstance()
    {
        if (instance == null)
        {
            instance = new AudioMan();
        }
        return instance;
    }


    /// <summary>
    /// Takes effect at the next cleanup. A pool already over the new limit loses at most one source
    /// per cleanup.
    /// </summary>
    public void setMaxSources(int num)
    {
        MaxSources = num;
    }

    //******************
    public bool query(string key)
    {
        return tracks.ContainsKey(key);
    }

    //******************
    public void addTrack(AudioTrack t)
    {
        if (!query(t.label))
        {
            tracks.Add(t.label, t);
        }
        else
        {
            Debug.Log("AudioMan, addTrack:  Track already exists: " + t.label);
        }

    }

    //******************
    public void removeTrack(AudioTrack t)
    {
        if (query(t.label))
        {
            tracks.Remove(t.label);
        }
        else
        {
            Debug.Log("AudioMan, removeTrack: Track not found.");
        }
    }

    //******************
    public AudioSource getSingleSource(string label, TrackType type)
    {
        List<AudioSource> pool = getSources(type);

        for (int i = 0; i < pool.Count; i++)
        {
            if (pool[i] != null)
            {
                if (pool[i].gameObject != null)
                {
                    Fader f = pool[i].gameObject.GetComponent<Fader>();
                    if (f == null) { return null; }
                    if (f.label == label)
                    {
                        return pool[i];
                    }
                }
            }
        }

        return null;
    }

    //******************
    public List<AudioSource> getSources(TrackType type)
    {
        bool oncePerCall = false;
        List<AudioSource> output = src_sfx;

        switch(type)
        {
            case TrackType.LOOP:
                output = src_loop;
                break;
            case TrackType.MUSIC:
                output = src_music;
                break;
            default:
                oncePerCall = (type != TrackType.SFX);
                CleanupOldSources(src_sfx, oncePerCall);
                output = src_sfx;
                break;
        }
        
        return output;
    }
    //******************


    /// <summary>
    /// query user preferences for enable
    /// </summary>
    public bool TypeEnabled(TrackType t)
	{
		
		bool tid = true;	// sounds default to true
		
		// if the user has is disabled, stop the track from being played
		if (t == TrackType.MUSIC)
		{
            if (DataManager.GetInstance().Music == false)
			{
				tid = false;
			}
		}
		
		// if the user has is disabled, stop the track from being played
		if (t == TrackType.SFX)
		{
            if (DataManager.GetInstance().Sound == false)
			{
				tid = false;
			}
		}

		// if the user has is disabled, stop the track from being played
		if (t == TrackType.LOOP)
		{
            if (DataManager.GetInstance().Sound == false)
			{
				tid = false;
			}
		}
		
		return tid;
	}






    //******************
    public void DisableType(TrackType t) {

        if (t == TrackType.MUSIC)
        {
            killTracks(TrackType.MUSIC);
            MusicEnabled = false;
        }else{
            killTracks(TrackType.SFX);
            killTracks(TrackType.LOOP);
            SfxEnabled = false;
        }

    }

    //******************
    public void EnableType(TrackType t)
    {

        Debug.Log("Current Music Track: " + CurrentMusic);

        // Music restarts CurrentMusic with no fade, going through play's checks again.
        if (t == TrackType.MUSIC)
        {
            MusicEnabled = true;
            play(CurrentMusic, 0.0F);
        }

        if (t != TrackType.MUSIC)
        {
            SfxEnabled = false;
            return;
        }
    }

    //******************
    private void killTracks(TrackType t)
    {
        List<AudioSource> pool = getSources(t);

        for (int j = 0; j < pool.Count; j++)
        {
            AudioSource src = pool[j];

            if (src != null)
            {
                src.Stop();
            }
        }

        CleanupOldSources(pool, false);
    }
    /// <summary>
    /// Only stops the sources. They stay in their pools until a later cleanup destroys them as
    /// finished.
    /// </summary>
    public void StopAllSounds()
    {

        var allAudioSources = src_loop.Concat(src_music).Concat(src_sfx).ToList();

        foreach (AudioSource audioS in allAudioSources)
        {
            if (audioS != null)
            {
                audioS.Stop();
            }
        }
    }


    /// <summary>
    /// When fade_inc is positive, the source starts at volume 0 while Fader.maxvol holds the track
    /// volume. When it is zero or negative, the source starts at full track volume.
    /// </summary>
    public void play(string name, float fade_inc = 0.0F)
    {

        if (query(name))
        {
            AudioTrack t = tracks[name];

            if (!TypeEnabled(t.type)) { 
                return; 
            }

            //****** Stop and fade in a single music track
            AudioSource checkSource = getSingleSource(name, t.type);
            if (checkSource != null && t.type == TrackType.MUSIC)
            {
                Debug.Log("AudioMan Play: CheckSource is found: " + name);

                Fader checkFader = checkSource.gameObject.GetComponent<Fader>();
                if (checkFader != null)
                {
                    Debug.Log("AudioMan Play: Check Fader is found: " + checkFader.inc);
                    // If already playing skip the rest
                    if (checkFader.inc >= 0)
                    {
                        Debug.Log("AudioMan Play: Music is already playing: " + name);
                        return;
                    }

                    checkFader.setFader(fade_inc);
                    checkFader.Source.Play();
                    checkFader.enabled = true;
					return;
                }
            }
			
			// SFX plays once; LOOP, MUSIC and any other type loop.
			bool trackLoops = 	(t.type == TrackType.SFX) ? false : true;	// if SFX, play once, if oneshot false
			
			
			List<AudioSource> pool = getSources(t.type);
			
			AudioSource useSource = AddNewAudioSource(t, pool);
			
			useSource.loop = trackLoops;
			useSource.clip = t.clip;
            useSource.volume = (fade_inc > 0.0F) ? 0.0F : t.volume;

			
			Fader f = useSource.gameObject.GetComponent<Fader>();
            f.setFader(fade_inc);

			f.maxvol = t.volume;
			f.type = t.type;
			
			useSource.Play();
			f.enabled = true;
		}
	}

	//**************
	public void stop(string name, float fade_inc = 0.0F) {
		
		if ( query(name) )
		{

			AudioTrack t = tracks[name];
			List<AudioSource> src = getSources(t.type);
			
			for (int j=0; j < src.Count; j++)
			{
				AudioSource chosen = src[j];
				if (chosen == null)
				{
					src.RemoveAt(j); j--;
				}
				else
				{
                    if (chosen.clip == t.clip)
					{
						if (fade_inc >= 0.0F)
						{
							chosen.Stop();
						}else if (fade_inc < 0.0F) {
							
							Fader f =chosen.gameObject.GetComponent<Fader>();
							f.setFader(fade_inc);
						}
					}
				}
			}	
			// Every pool loses its finished sources. Only the music pool, where looping is passed
			// as false, also drops its oldest source at MaxSources or more.
			CleanupOldSources(src , !(t.type == TrackType.MUSIC)  );
		}
	}


	//******************
	// background process (still exists, ask trigger?)
	// all existing sounds have fader controlls attached
	// to enable, just go through all soruces registered once, set volume
	// since all new audio sources generated have their take set appropriatly, they should always have the correct volume
	//
	public void setVolume(string name, float vol)
	{
		if ( query(name) )
		{
			AudioTrack t = tracks[name];
				t.volume = vol;

			List<AudioSource> src = getSources(t.type);
				
				for (int j=0; j < src.Count; j++)
				{
					AudioSource chosen = src[j];
					if (chosen != null && chosen.clip == t.clip)
					{
					
						Debug.Log ("SETTING VOLUME to: " + vol); 	
						Fader f = chosen.gameObject.GetComponent<Fader>();
					
					f.maxvol = vol;
					if (f.inc < 0)	{ f.inc = 0; }
				
					if (f.inc == 0){		// must be fully faded in to change volume

						chosen.volume = vol; 	
					}
						
				}
			}	
		}
		
	}
	
    //****************
    public float getVolume(string name)
    {
        if (query(name))
        {

            AudioTrack t = tracks[name];
            List<AudioSource> src = getSources(t.type);
			
			for (int j=0; j < src.Count; j++)
			{
				AudioSource chosen = src[j];
				if (chosen != null && chosen.clip == t.clip)
				{
					
					Fader f = chosen.gameObject.GetComponent<Fader>();
					
					return f.maxvol;
				}
			}	
		}
		
		return 0.0F;
	}


    /// <summary>
    /// this destroys audio sources that are not playing
    /// </summary>
    private void cleanList(List<AudioSource> src, bool keepCurrent = true)
    {
        for (int j = 0; j < src.Count; j++)
        {
            if (src[j] != null)
            {
                if (!src[j].isPlaying || (!keepCurrent))
                {
                    UnityEngine.Object.Destroy(src[j].gameObject);
                    src.RemoveAt(j); 
                    j--;
                }
            }
        }
    }



    /// <summary>
    /// Example with MaxSources 16: if 16 sources are still playing after finished ones are removed
    /// and looping is false, the first is stopped and destroyed, leaving 15.
    /// </summary>
    private void CleanupOldSources(List<AudioSource> src, bool looping)
    {
        cleanList(src);

        if (((!looping) && (src.Count >= MaxSources)))
        {
            src[0].Stop();
            UnityEngine.Object.Destroy(src[0].gameObject);
            src.RemoveAt(0);
        }
    }


    /// <summary>
    /// The Fader is added disabled, with the track label that getSingleSource matches on; play
    /// enables it after setting it up. The name uses the pool size before adding, so the third
    /// music source is named audio_go_MUSIC_2.
    /// </summary>
    private AudioSource AddNewAudioSource(AudioTrack track, List<AudioSource> src)
    {
        GameObject go = new GameObject("audio_go_" + track.type + "_" + src.Count);
        Fader f = go.AddComponent<Fader>();
        f.label = track.label;
        f.maxvol = track.volume;
        f.enabled = false;

        go.AddComponent<AudioSource>();
        AudioSource useSource = go.GetComponent<AudioSource>();
		
		f.Source = useSource;

        src.Add(useSource);

        return useSource;
    }

    // if you have ZERO track references this should work
    public void wipe()
    {
        // SFX and LOOP sources are all destroyed, but music sources only if finished. Playing
        // music keeps running after the tracks are cleared, though its label can no longer be
        // found.
        cleanList(src_sfx, false);
        cleanList(src_loop, false);
        cleanList(src_music);

        tracks.Clear();
    }
}
