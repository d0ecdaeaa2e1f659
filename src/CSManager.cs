using UnityEngine;
using UnityEngine.UI;
using Spine;
using System;
using System.Linq;
using System.Collections.Generic;
using DBEntities;
public class CSManager : MonoBehaviour
{
	public ICommandHandler parent;
	public CSAnimation CS;
	public Dictionary<string, Spine.AnimationState> AnimationStateMap = new Dictionary<string, Spine.AnimationState> { };
	public Dictionary<string, Avatar> avts = new Dictionary<string, Avatar>{ };
	private CutScene cs;
	private GameObject go;
	private Text lblDialogue;
	private Button btnSkip;
	private Button btnNext;
	private CameraJitter jitter;
	private Dictionary<Entity, CSAvatar> linkage;	// During load
	private int banterIndex = 0;
	private AudioMan audioman;
	private string tColor = " ";
	private string sTitle = " ";
	
	static Dictionary<string, int> iq;
	
	private void Start()
	{
	}
	
	private void delayedStart()
	{
		audioman = AudioMan.GetInstance();
		
		// Scripts
		jitter = Main.MainCamera.GetComponent<CameraJitter>();

		// Event for playing TEXT and POSITION changes
		if (CS != null)
		{
			CS.OnAnimationEvent += new Action<string>(HandleCutSceneEvent);
			CS.OnAnimationComplete += new Action(OnAnimationComplete);
		}

		// Fill State Map
		SpineAvatar[] avts = go.GetComponentsInChildren<SpineAvatar>();
		foreach (SpineAvatar avt in avts)
		{
			if (!AnimationStateMap.ContainsKey(avt.name))
			{
				AnimationStateMap[avt.name] = avt.state;
			}
		}
		
		btnSkip = transform.Find("Bottom/ButtonSkip").GetComponent<Button>();
		btnNext = transform.Find("Bottom/ButtonNext").GetComponent<Button>();
		btnSkip.onClick.AddListener(() => OnSkipClick(btnSkip.gameObject));
		btnNext.onClick.AddListener(() => OnNextClick(btnNext.gameObject));
		
		// Show banter
		AddBanter(banterIndex);
		banterIndex++;
	}
	
	public void Init(ICommandHandler parent, CutScene cs)
	{
		// 1. Init
		linkage = new Dictionary<Entity, CSAvatar>();
		this.parent = parent;
		this.cs = cs;
		if (cs.PrefabName == null)
		{
			cs.PrefabName = "CS0";
		}

#if UNITY_WINRT
		UnityEngine.Object prefab = Resources.Load("SceneCS/Prefabs/" + cs.PrefabName) as UnityEngine.Object;
#else
		UnityEngine.Object prefab = Resources.Load("SceneCS/Prefabs/" + cs.PrefabName);
#endif
		go = UnityEngine.Object.Instantiate(prefab) as GameObject;
		go.name = cs.PrefabName;
		go.transform.SetParent(transform.Find("Center"));
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		
		
		if (cs.bgPrefab != String.Empty)
		{
			AssetResponse resp = Assets.GetInstance().GetAsset("SceneGame/Prefabs/Backgrounds/" + cs.bgPrefab, null);
			if (resp != null)
			{
				GameObject bgObject = UnityEngine.Object.Instantiate(resp.go);

				bgObject.transform.SetParent(go.transform);
				bgObject.transform.localPosition = new Vector3(0, 256, 0);
				bgObject.transform.localScale = new Vector3(3, 3, 1);

				//we create left and right bg by dividing the whole bg into 2 parts down the middle
				Transform left = bgObject.transform.Find("Left");
				Transform right = bgObject.transform.Find("Right");
				(left).transform.localPosition = (Vector3.zero - new Vector3(512, 256, 0));
				(right).transform.localPosition = (Vector3.zero + new Vector3(0, -256, 0));
				(left).gameObject.transform.localScale = (new Vector3(512, 512, 1));
				(right).gameObject.transform.localScale = (new Vector3(512, 512, 1));
			}
		}
		// 2. Find all avatars and load the avatars
		DataManager dm = DataManager.GetInstance();
		lblDialogue = transform.Find("Center/BottomBar/Label").GetComponent<Text>();
		lblDialogue.text = string.Empty;
		for (int i = 0; i < cs.Avatars.Count; i++)
		{
			CSAvatar avt = cs.Avatars[i];
			
			// Check parent transform
			Transform parentTransform = go.transform.Find(avt.ParentGO);
			if (parentTransform != null)
			{
				if (avt.Type == EntityType.NPC)
				{
					NPC npc;
					npc = new NPC((NPCData)(dm.GetNPCData(avt.ID)));
					linkage.Add(npc, avt);
					npc.LoadAvatar();
					npc.OnAvatarLoadComplete += loadComplete;
				}
				else
				{
					Player player; 
					player = new Player(dm.PlayerData);
					linkage.Add(player, avt);
					player.LoadAvatar();
					player.OnAvatarLoadComplete += loadComplete;
				}
			}
		}

		// Nothing to load, start now
		if (linkage.Count <= 0)
		{
			delayedStart();
		}
	}
	
	public void loadComplete(Entity ent)
	{
		if (linkage.ContainsKey(ent))
		{
			CustomizableAvatar avt = ent.myAvatar;
			CSAvatar cs = linkage[ent];
			linkage.Remove(ent);
			
			// Find parent path on GameObject
			Transform parent = go.transform.Find(cs.ParentGO);
			avt.transform.SetParent(parent);
			avt.transform.localPosition = new Vector3(0, 0, -1);
			avt.transform.localScale = Vector3.one;
			
			this.avts.Add(cs.ParentGO, avt);
			avt.PlayAnim("idle", false);
		}
		
		// Stop loading and start
		if (linkage.Count <= 0)
		{
			delayedStart();
		}
	}
	
	private void OnDestroy()
	{
		audioman.StopAllSounds();
	}
	
	private void OnAnimationComplete()
	{
		if(cs.Banters.Count > 0) return;

		if (parent != null)
		{
			parent.Handle(new Command(Commands.CutSceneEnd, null));
		}
	}
	
	private void HandleCutSceneEvent(string param)
	{
		Say.p("CSManager.HandleCutSceneEvent(" + param + ")", SayVerbosity.Debugging);
		
		// Check if param is empty
		if (param != null && param.Length > 0)
		{
			// Split into sub commands
			string[] share = param.Split('|');
			foreach (string comm in share)
			{
				// Split into params
				string[] paramz = comm.Split(',');

				// Get the associated Avatar
				Avatar avt = (paramz.Length > 1 && avts.ContainsKey(paramz[1])) ? avts[paramz[1]] : null;
				
				// Find out what command to execute
				switch (paramz[0])
				{
				// Play a scripted sequence
				case "play":
					if(avt == null) return;
					Debug.Log(avt + "playing " + paramz[2] + ", Looping:" + ((paramz[3].ToLower() == "true") ? true : false));
					avt.PlayAnimExpected(paramz[2], (paramz[3].ToLower() == "true") ? true : false);
					break;
					// Play a scripted sequence
				case "playOnce":
					if(avt == null) return;
					avt.PlayAnimToStop(paramz[2], false);
					break;
					// Play a scripted sequence
				case "playTo":
					if(avt == null) return;
					avt.PlayAnimExpected(paramz[2],  (paramz[3].ToLower() == "true") ? true : false);
					avt.PlayAnimExpected(paramz[4], (paramz[5].ToLower() == "true") ? true : false);
					break;

				case "camshake":
					jitter.Init(new Vector3(0, 0, -20), 0.2f, 0.2f, 0.5f, AnimationRules.Oneshot);
					break;
				case "pause":
					CS.Pause();
					break;
				case "text":
					AddText(int.Parse(paramz[1]));
					break;
				case "setText":
					string fullText = comm.Remove(0, 8).Replace("\\n", Environment.NewLine);
					Debug.Log("test " + fullText);
					string movedText = fullText.Substring(8, fullText.Length-8);
					Debug.Log("heading " + movedText);
					int start = fullText.IndexOf("[");
					int end = fullText.IndexOf("]");

					string colorrr = fullText.Substring(start+1, end-start-1);
					if (movedText.Contains(']'))
					{
						int index = movedText.IndexOf(']');
						sTitle = movedText.Substring(movedText.LastIndexOf("]") + 1);
					}
					if (movedText.Contains('['))
					{
						int tindex = movedText.IndexOf('[');
						tColor = movedText.Substring(0, tindex);
					}
					
					
					lblDialogue.text = "<color=" + "#" + colorrr+"FF" + ">" + tColor + "</color>" + sTitle;
					break;
				case "sound":
					PlaySound(paramz[1]);
					break;
				case "particle":
					ParticleSystem psys = CS.transform.Find("Particles/" + paramz[1]).GetComponent<ParticleSystem>();
					if (psys != null)
					{
						if (paramz[2] == "play" && psys.isStopped)
						{
							psys.Play();
						}
						if (paramz[2] == "stop" && psys.isPlaying)
						{
							psys.Stop();
						}
					}
					break;
				// To be handled by the client of this class
				default:
					if (parent != null)
					{
						// Delegate these commands to the instantiator
						parent.Handle(new CommandCutSceneEvent(null, param));
					}
					break;
				}
			}
		}
	}
	#region Utilities
	//extracts substring by the 'a' and 'b' strings and returns it
	public string GetSubstringByString(string a, string b, string c)
	{
		return c.Substring((c.IndexOf(a) + a.Length), (c.IndexOf(b) - c.IndexOf(a) - a.Length));
	}
	#endregion
	
	private void OnCSOver(GameObject go)
	{
		if (parent != null)
		{
			parent.Handle(new Command(Commands.CutSceneEnd, null));
		}
	}
	
	private void OnSkipClick(GameObject go)
	{
		OnCSOver(go);
	}
	
	private void OnNextClick(GameObject go)
	{
		if(cs.Banters != null && cs.Banters.Count > 0) { AddBanter(banterIndex); banterIndex ++; return; }
		CS.Continue();
	}
	
	private void AddBanter(int index)
	{
		if (cs == null) return;
		if (index < 0 || index >= cs.Banters.Count)
		{
			lblDialogue.text = string.Empty;
			OnCSOver(go);
			return;
		}
		HandleCutSceneEvent(cs.Banters[banterIndex]);
	}
	
	private void AddText(int index)
	{
		if (cs == null) return;
		if (cs.Dialogues == null) return;

		if (index < 0 || index >= cs.Dialogues.Count)
		{
			lblDialogue.text = string.Empty;
			return;
		}
	}

	private void PlaySound(string name)
	{
		if (!audioman.query(name))
		{
			audioman.addTrack(new AudioTrack(name, Resources.Load("Global/Audio/Clips/" + name) as AudioClip, TrackType.SFX));
		}
		
		audioman.play(name);
	}
}
