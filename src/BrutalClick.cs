/*
 * Loads an NPC avatar by its id under a wrapper object. When loading completes, it keeps the
 * Avatar and loops the "idle-01" animation. A click handler plays the configured click animation
 * only when the avatar has that clip.
 */
using UnityEngine;
using DBEntities;
using UnityEngine.EventSystems;

public class BrutalClick : MonoBehaviour
{
    public void show()
    {
        UIButtonScale ui;
    }

    public int npcID = 44;
    public string clickAnimation = "hit-03";
    public string dieAnimation = "die";
    public int showOnQuest = -1;
    public int hideOnQuest = 5;
    private GameObject wrapper;
    private Avatar a;
    private DataManager db;

	void Start () { }

	private void playAnimation(GameObject go)
	{
		// The field a is assigned only in OnLoadComplete, so this needs the avatar to have
		// finished loading; a null from FindAnimation means the clip is absent and nothing plays.
		if (a.FindAnimation(clickAnimation) != null)
		{
			a.PlayAnim(clickAnimation, false);
		}
	}

    private void LoadAvatar()
    {
        Transform parentObj = wrapper.transform;
        NPCData npcData = DataManager.GetInstance().GetNPCData(npcID);
        NPC brutality = new NPC(npcData);
        brutality.LoadAvatar();
        CustomizableAvatar ca = brutality.myAvatar;
        ca.transform.SetParent(parentObj);
        ca.transform.localPosition = Vector3.zero;
        ca.transform.localScale = Vector3.one;
        // The handler is attached once the avatar is parented and reset to local origin and unit
        // scale; it supplies the loaded Avatar that playAnimation later uses.
        ca.OnLoadComplete += OnLoadComplete;
    }

    private void OnLoadComplete(Avatar avt)
    {
        a = avt;
        avt.skeleton.state.SetAnimation("idle-01", true);
    }

	void Update () { }
}
