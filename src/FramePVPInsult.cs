/*
 * Shows a popup in which a leaderboard player taunts the user, with their name, a random insult
 * and their profile picture. Init builds the panel from a Resources prefab and wires Close, and
 * the caller then passes a rank to setRank to fill in the text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FramePVPInsult : TweenUIFrame
{
	Button btnClose;
	Text lblName;
	Text lblInsult;
	public RenderTexture bgRT;
	public Texture fbTex;
	private float curFullWidth;
	private float curFullHeight;
	
	public FramePVPInsult ()
	{
	}
	
	public override void Init(string name, ICommandHandler parent, GameObject wrapper)
	{ 
        curFullWidth = 1536f;
        curFullHeight = (float)(0.75f * Screen.height / Screen.width * 2048);

        GameObject goInsult = null;
        goInsult = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PVP/PanelPVPInsult"));
        goInsult.name = "PanelInsult";
        goInsult.transform.SetParent(wrapper.transform);
        goInsult.transform.localPosition = new Vector3(0, 0, -1);
        goInsult.transform.localScale = Vector3.one;
        goInsult.GetComponent<Canvas>().worldCamera = Camera.main;
        // The new prefab instance, not the wrapper passed in, becomes this frame's wrapper, so the
        // lookups below search inside the prefab.
        base.Init(name, parent, goInsult);

        UIPanel uiPanel = goInsult.GetComponent<UIPanel>();

        btnClose = this.wrapper.transform.Find("Top/ButtonClose").GetComponent<Button>();
        lblInsult = this.wrapper.transform.Find("Anchor/LabelDesc").GetComponent<Text>();
        lblName = this.wrapper.transform.Find("Anchor/LabelName").GetComponent<Text>();

        btnClose.onClick.AddListener(() => { onCloseClick(btnClose.gameObject); });

        GameObject go = this.wrapper.transform.Find("Anchor/FBIcon").gameObject;
        // fbTex must be assigned before Init runs. It is written to the shared material, so other
        // renderers using that material show it too.
        go.GetComponent<Renderer>().sharedMaterial.mainTexture = fbTex;
    }
	
	public void setRank(LeaderboardRank r)
	{
		// Needs Init first so the labels exist. The name is joined from the rank's three name
		// parts.
		lblName.text = PVPNames.GetName(r.Name1, r.Name2, r.Name3) + " says...";
		lblInsult.text = "\"" + PVPInsults.GetInsult() + "\"";
	}
	
	private void onCloseClick(GameObject go)
	{
		close();
	}
}
