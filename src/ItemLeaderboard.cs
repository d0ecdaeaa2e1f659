/*
 * Fills one leaderboard row from a rank entry, highlights the row that belongs to the signed-in
 * user, and requests a profile picture that is applied later through Notify. Selection is a toggle
 * that raises SelectionChange on every set.
 */
using System;
using DBEntities;
using UnityEngine;
using UnityEngine.UI;

public class ItemLeaderboard : MonoBehaviour, INotify
{
    private static Color GoldColor = new Color(0.99f, 0.79f, 0f);
    private static Color ActiveColor = new Color(0.298039f, 1f, 0.101961f, 1f);

    public LeaderboardRank rank;
    public FBUser fbUser;
    private bool selected = false;
    private Image imageFileToLoad;

    // Events
    public event Action SelectionChange;

    public void Init()
    {
        DataManager dataManager = DataManager.GetInstance();

        selected = false;

        // A linked social name takes priority; otherwise the name is built from the rank's three
        // name parts.
        if (fbUser != null)
        {
            transform.Find("LabelPVPName").GetComponent<Text>().text = fbUser.FBName;
        }
        else
        {
            transform.Find("LabelPVPName").GetComponent<Text>().text = PVPNames.GetName(rank.Name1, rank.Name2, rank.Name3);
        }
        // With upgrade 16 the name is drawn in GoldColor; the same check runs again on the local
        // player's data for their own row.
        if (rank.HasUpgrade(16))
            transform.Find("LabelPVPName").GetComponent<Text>().color = GoldColor;
        transform.Find("LabelTrophies").GetComponent<Text>().text = rank.Trophies.ToString();
        transform.Find("LabelRank").GetComponent<Text>().text = "#" + rank.PVPRank;
        // The user's own row gets the active background. If the current trophy count is above the
        // ranked value, the gain is appended, e.g. 1250 current against 1200 ranked shows "1200
        // (+50)".
        if (rank.FBID == dataManager.user.strFBID)
        {
            Debug.Log("USER FB =" + dataManager.user.strFBID);
            transform.Find("Background").GetComponent<Image>().color = ActiveColor;
            if(dataManager.PlayerData.Trophies > rank.Trophies)
            {
                Text trophyText = transform.Find("LabelTrophies").GetComponent<Text>();
                trophyText.text = trophyText.text + " (+" + (dataManager.PlayerData.Trophies - rank.Trophies) + ")";
            }
            if (dataManager.PlayerData.HasUpgrade(16))
                transform.Find("LabelPVPName").GetComponent<Text>().color = GoldColor;
        }
        // This row is passed as the listener; the texture is set when a status_loaded event
        // reaches Notify.
        Assets.GetInstance().GetFBPic(rank.FBID, this);
    }

    private void setTexture(AssetResponse ar)
    {
        transform.Find("FBProfilePicture").GetComponent<Image>().sprite = Sprite.Create(ar.tex2D, new Rect(0, 0, ar.tex2D.width, ar.tex2D.height), new Vector2(0.5f, 0.5f));
    }

    public Texture getFBTex()
    {
        return transform.Find("FBProfilePicture").GetComponent<Image>().sprite.texture;
    }

    public void OnClick()
    {
        Selected = !Selected;
    }

    public bool Selected
    {
        get { return selected; }
        // The event fires on every assignment, even when the value does not change.
        set {
            selected = value;
            OnSelectionChange();
        }
    }

    protected void OnSelectionChange()
    {
        if (SelectionChange != null)
            SelectionChange();
    }

    public void Notify(EventGeneric e)
    {       
        switch (e.type)
        {
            case "status_loaded":
                AssetResponse response = (AssetResponse)e.body;
                setTexture(response);
                break;
        }
    }

    public void Destroy()
    {
        // Callbacks are removed before the object is destroyed, detaching this row from any
        // pending picture load.
        Assets.GetInstance().RemoveCallbacks(this);
        gameObject.SetActive(false);
        UnityEngine.Object.Destroy(gameObject);
    }
}
