/*
 * Shows one story's shop as a selectable entry with its name and how many of its items the player
 * owns, and raises Clicked when an enabled entry is clicked. Init enables only entries whose story
 * ID is not above the session's current story.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIShop : MonoBehaviour
{
	public Image Background;
	public Text LabelTitle;
	public Text LabelStatus;

	public event Action<UIShop> Clicked;
	
	private static Color defaultColor = new Color(1f, 1f, 1f, 1f);
	private static Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	private static Color selectedColor = new Color(156/255f, 1f, 114/255f);
	
	private bool selected;
	private bool enabled;
	private DataManager db;
	
	public Story Story;
	public List<DBEntities.Item> Items;
	private Material mat;

	protected void Start()
	{
	}

	protected void Update()
	{
	}
	
	public void Init()
	{
		db = DataManager.GetInstance();

        transform.localPosition = Vector3.zero; transform.localScale = Vector3.one;
		
		LabelTitle.text = Story.ShopName;
		// Counts owned items against the total, so 3 owned of 8 shows "3/8".
		LabelStatus.text = Items.Where(i => db.PlayerData.HasItem(i)).Count()+"/"+Items.Count;
		
		Selected = false;
		Enabled = Story.ID <= Session.GetInstance().currentStory.ID;
	}
	
	public void OnClick()
	{
		// A first click selects the entry and every enabled click raises Clicked; clicking never
		// deselects.
		if(!Enabled) {
			return;
		}
		
		if( !Selected) {
			Selected = true;
		}
		
		OnClicked();
			
	}
	
	public bool Selected
	{
		get { return selected; }
		set {
			selected = value;
			Background.color = selected ? selectedColor : defaultColor;
		}
	}
	
	public bool Enabled
	{
		get { return enabled; }
		set {
			enabled = value;
			if(enabled) {
				Background.color = selected ? selectedColor : defaultColor;
			} else {
				Background.color = disabledColor;
			}
		}
	}

	protected void OnClicked()
	{
		Action<UIShop> handler = Clicked;
		if (handler != null) {
			handler(this);
		}
	}
}
