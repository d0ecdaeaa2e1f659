/*
 * A reveal screen for a bought item. Init hides the map menu if it is active, plays the chest
 * opening animation and a victory sound, and makes the glow quad close the screen. SetDetails
 * fills the four stat labels and creates a display object for the item's slot, with its own
 * material. That material's texture is set right away if the asset is ready, or later through
 * Notify. close stops the asset callbacks, frees the texture, destroys the frame and shows the map
 * menu again.
 */
using UnityEngine;
using UnityEngine.UI;
using DBEntities;
using System.Collections.Generic;

public class FrameItemPurchase : TweenUIFrame
{
	private Transform tFormItem;
	private Material mat;

	private Text lblName;
	private Text lblWeaponStat, lblMagicStat, lblPetStat, lblPotionStat;
    private Button quad;

    /// <summary>
    /// This holds UIRoot/PanelMapMenu if it was found active in Init, and null otherwise.
    /// </summary>
    GameObject gamePlayPVPButtons;

	public FrameItemPurchase()
	{
	}

	public override void Init (string name, ICommandHandler parent, GameObject wrapper)
	{
        // GameObject.Find only returns active objects, so an already hidden menu leaves this null
        // and close will not show it.
        gamePlayPVPButtons = GameObject.Find("UIRoot/PanelMapMenu");
        if (gamePlayPVPButtons != null)
        {
            if (gamePlayPVPButtons.activeInHierarchy.Equals(true))
            {
                gamePlayPVPButtons.SetActive(false);
            }
        }

		base.Init (name, parent, wrapper);

        SkeletonAnimation spineChest =  this.wrapper.transform.Find("Anchor/SpineChest").GetComponent<SkeletonAnimation>();
        // The Spine "Open" animation plays once, because the loop flag is false.
        spineChest.state.SetAnimation("Open", false);

        tFormItem = this.wrapper.transform.Find ("Anchor/Details/Item");
		lblName = this.wrapper.transform.Find ("Anchor/Details/LabelItemName").GetComponent<Text> ();
		lblWeaponStat = this.wrapper.transform.Find ("Anchor/Details/Stats/Stat1/Label").GetComponent<Text>();
		lblMagicStat = this.wrapper.transform.Find ("Anchor/Details/Stats/Stat2/Label").GetComponent<Text>();
		lblPetStat = this.wrapper.transform.Find ("Anchor/Details/Stats/Stat3/Label").GetComponent<Text>();
		lblPotionStat = this.wrapper.transform.Find ("Anchor/Details/Stats/Stat4/Label").GetComponent<Text>();
        quad = this.wrapper.transform.Find("Anchor/GlowPanel/Quad").GetComponent<Button>();
        quad.onClick.AddListener(() => { this.onContinueClick(quad.gameObject); });

        // The clip is registered as an SFX track named "victory" at volume 0.8 and then played by
        // that name.
        AudioMan.GetInstance().addTrack(new AudioTrack("victory", (AudioClip)Resources.Load("Global/Audio/Clips/stinger-victory"), TrackType.SFX, 0.8f));
        AudioMan.GetInstance().play("victory", 0f);
    }


    /// <summary>
    /// SetDetails must run after Init, which caches the labels and tFormItem. Null stats hide the
    /// whole stats block; otherwise a weapon value of 5 shows "+ 5".
    /// </summary>
    public void SetDetails(ShopItem item)
    {
		if(item.Stats == null) {
			this.wrapper.transform.Find("Anchor/Details/Stats").gameObject.SetActive(false);
		}
		else
		{
	        lblWeaponStat.text = "+ " +  item.Stats.weapon.ToString();
	        lblMagicStat.text =  "+ " +  item.Stats.magic.ToString();
	        lblPetStat.text =    "+ " +  item.Stats.pet.ToString();
	        lblPotionStat.text = "+ " +  item.Stats.potion.ToString();
		}

        AddItem(item.Item);
	}

    /// <summary>
    /// The slot picks the prefab and its placement. Armor and pet use their own prefabs near unit
    /// scale. Offhand, potion and all other slots use the generic ItemDisplay, scaled 163×326 for
    /// offhand and 256×256 for the rest, each with its own offset.
    /// </summary>
    private void AddItem(Item item)
    {
		lblName.text = item.Name;

        GameObject img;

        switch (item.Slot)
        {
            case EquipSlots.ARMOR:
                img = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/ItemDisplay-Armor"));
                img.transform.SetParent(tFormItem);
                img.transform.localPosition = new Vector3(0, -125, -2);
                img.transform.localScale = new Vector3(.94f, .94f, 1);
                break;
            case EquipSlots.PET:
                img = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/ItemDisplay-Pet"));
                img.transform.SetParent(tFormItem);
                img.transform.localPosition = new Vector3(0, -50, -2);
                img.transform.localScale = new Vector3(1.34f, 1.34f, 1);
                break;
            case EquipSlots.OFFHAND:
                img = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/ItemDisplay"));
                img.transform.SetParent(tFormItem);
                img.transform.localPosition = new Vector3(-90, -125, -2);
                img.transform.localScale = new Vector3(163, 326, 0);
                break;
            case EquipSlots.POTION:
                img = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/ItemDisplay"));
                img.transform.SetParent(tFormItem);
                img.transform.localPosition = new Vector3(-160, -160, -2);
                img.transform.localScale = new Vector3(256, 256, 0);
                break;
            default:
                img = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/ItemDisplay"));
                img.transform.SetParent(tFormItem);
                img.transform.localPosition = new Vector3(-150, -85, -2);
                img.transform.localScale = new Vector3(256, 256, 0);
                break;
        }

        img.name = "ItemDisplay";
        img.layer = 8;
        // Instantiating the material gives this display its own copy, so setTexture changes only
        // this item. mat is also what close uses to reach the texture.
        mat = (Material)GameObject.Instantiate(Resources.Load("UI/Materials/Item"));
        img.GetComponent<MeshRenderer>().material = mat;

		// The frame registers itself as listener. A response that is already available is applied
		// now, and a later "status_loaded" event is applied through Notify.
		AssetResponse ar = Assets.GetInstance().GetStreamingAsset(AssetPath.GetItemTexture(item, "M"), new List<INotify>{ this });
		if (ar != null) setTexture(ar);
    }

    public void onContinueClick(GameObject go)
    {
        close();
    }

    /// <summary>
    /// Only "status_loaded" is handled; its body is taken as an AssetResponse, and any other event
    /// type is ignored.
    /// </summary>
    public override void Notify(EventGeneric e)
    {
        switch (e.type)
        {
            case "status_loaded":
                AssetResponse ar = (AssetResponse)e.body;
                setTexture(ar);
                break;
        }
    }

    private void setTexture(AssetResponse ar)
	{
		mat.mainTexture = ar.tex2D;
	}

    /// <summary>
    /// Callbacks are removed first so Assets sends no more Notify calls after teardown. The loaded
    /// texture is then destroyed, and the map menu is re-activated only if Init found it and it is
    /// now inactive.
    /// </summary>
    public void close()
    {
        Assets.GetInstance().RemoveCallbacks(this);
		GameObject.Destroy (mat.mainTexture);
		Destroy ();
        if (gamePlayPVPButtons != null)
        {
            if (gamePlayPVPButtons.activeInHierarchy.Equals(false))
            {
                gamePlayPVPButtons.SetActive(true);
            }
        }
    }
}
