/*
 * Shows one social app request as a mail entry with title, message, icon and the sender's profile
 * picture, and lets the player tick it. Init writes the texts for the request type and asks Assets
 * for the sender's picture, which arrives through Notify. Each change to Selected updates the
 * check mark and raises SelectionChange. Destroy unregisters from Assets before removing the
 * object.
 */
using System;
using DBEntities;
using UnityEngine;
using UnityEngine.UI;

//display for mail dialog
public class UIMail : MonoBehaviour, INotify
{
	private static Color defaultColor = new Color(1f, 1f, 1f, 1f);
	private static Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	public FBAPIRequest request;
	public FBUser fbUser;

	public Image CheckMark;
	public Image Icon;

	public event Action SelectionChange;

	private bool selected;

	protected void Start()
	{
	}

	protected void Update()
	{
	}

	public void Init()
	{
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;

		// Sets the field directly rather than through Selected, so initialising raises no
		// SelectionChange.
		selected = false;
		NGUITools.SetActive(CheckMark.gameObject, false);

		// Request types other than the four listed leave the title, message and icon as they are
		// in the prefab.
		switch (request.dataObj.type)
		{
			case AppRequest.GIVEENERGYASK:
				transform.Find("LabelTitle").GetComponent<Text>().text = "Help your friend!";
				transform.Find("LabelMessage").GetComponent<Text>().text = fbUser.FBName + " asks you to send an energy.";
				Icon.GetComponent<Image>().sprite = Main.images[44];
				break;
			case AppRequest.GIVEENERGYGIFT:
				transform.Find("LabelTitle").GetComponent<Text>().text = "You received a gift!";
				transform.Find("LabelMessage").GetComponent<Text>().text = fbUser.FBName + " gave you an energy.";
				Icon.GetComponent<Image>().sprite = Main.images[44];
				break;
			case AppRequest.GIVEKEYASK:
				transform.Find("LabelTitle").GetComponent<Text>().text = "Help your friend!";
				transform.Find("LabelMessage").GetComponent<Text>().text = fbUser.FBName + " asks you to send a key.";
				Icon.GetComponent<Image>().sprite = Main.images[75];
				break;
			case AppRequest.GIVEKEYGIFT:
				transform.Find("LabelTitle").GetComponent<Text>().text = "You received a gift!";
				transform.Find("LabelMessage").GetComponent<Text>().text = fbUser.FBName + " gave you a key.";
				Icon.GetComponent<Image>().sprite = Main.images[75];
				break;
		}

		// get the user picture
		Assets.GetInstance().GetFBPic(fbUser.facebookID, this);
	}

	private void setTexture(AssetResponse ar)
	{
		// Wraps the whole loaded texture in a sprite with a centred pivot; a 50 by 50 picture
		// gives the rect 0,0 to 50,50.
		transform.Find("FBProfilePicture").GetComponent<Image>().sprite =
			Sprite.Create(ar.tex2D, new Rect(0, 0, ar.tex2D.width, ar.tex2D.height), new Vector2(.5f, .5f));
	}

	/// <summary>
	/// Each click flips the selection and so always raises SelectionChange.
	/// </summary>
	private void OnClick()
	{
		Selected = !Selected;
	}

	public bool Selected
	{
		get { return selected; }
		set
		{
			selected = value;
			NGUITools.SetActive(CheckMark.gameObject, selected);
			OnSelectionChange();
		}
	}

	protected void OnSelectionChange()
	{
		Action handler = SelectionChange;
		if (handler != null)
		{
			handler();
		}
	}

	public void Notify(EventGeneric e)
	{
		switch (e.type)
		{
			case "status_loaded":
				AssetResponse ar = (AssetResponse) e.body;
				setTexture(ar);
				break;
		}
	}

	public void Destroy()
	{
		Assets.GetInstance().RemoveCallbacks(this);
		gameObject.SetActive(false);
		GameObject.Destroy(gameObject);
	}
}
