/*
 * Shows one talent as a selectable row with title, description and gem icon, and raises Clicked
 * only while Enabled. Init fills the row from TalentTemplate and clears the selection; Selected
 * toggles the check mark, and Enabled swaps between the normal background and the greyed, locked
 * one.
 */
using System;
using System.Collections.Generic;
using DBEntities;
using UnityEngine;
using UnityEngine.UI;

// UIItemTalentSelection: creates ui with clickable talent. This will indicate the currently equipped talent
public class UIItemTalentSelection : MonoBehaviour
{
	private static Color defaultColor = new Color(1f, 1f, 1f, 1f);
	private static Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	/// <summary>
	/// iconIndex returns positions in this list, so entries 0 to 3 must stay in Magic, Pet, Potion,
	/// Weapon order.
	/// </summary>
	private static List<String> icons = new List<String>()
	{
		"gem_magic_64px 1",
		"gem_pet_64px 1",
		"gem_potion_64px 1",
		"gem_weapon_64px 1",
		"talent-scroll1",
		"talent-scroll2",
		"talent-shield 1",
		"talent-sword 1"
	};

	public Image CheckMark;
	public Image Icon;
	public Image BG;
	public Image BGDisabled;

	public Image LockIcon;
	public Text LabelTitle;
	public Text LabelDesc;

	public event Action<UIItemTalentSelection> Clicked;

	private bool isSelected;
	private bool isEnabled;

	public TalentTemplate TalentTemplate;

	protected void Start()
	{
	}

	protected void Update()
	{
	}

	/// <summary>
	/// TalentTemplate must be set first; the row is reset to identity position and scale under its
	/// parent.
	/// </summary>
	public void Init()
	{
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;

		LabelTitle.text = TalentTemplate.name;
		LabelDesc.text = TalentTemplate.desc;
		Icon.GetComponent<Image>().sprite =
			Resources.Load<Sprite>("UnityUIImages/" + icons[iconIndex(TalentTemplate.gemType)]);
		Selected = false;
	}

	/// <summary>
	/// Any gem type other than the four listed falls back to index 1, the Pet icon.
	/// </summary>
	private int iconIndex(GemTypes t)
	{
		switch (t)
		{
			case GemTypes.Magic:
				return 0;
			case GemTypes.Pet:
				return 1;
			case GemTypes.Potion:
				return 2;
			case GemTypes.Weapon:
				return 3;
			default:
				return 1;
		}
	}

	private void OnClick()
	{
		if (Enabled)
		{
			OnClicked();
		}
	}

	public bool Selected
	{
		get { return isSelected; }
		set
		{
			isSelected = value;
			NGUITools.SetActive(CheckMark.gameObject, isSelected);
		}
	}

	public bool Enabled
	{
		get { return isEnabled; }
		set
		{
			isEnabled = value;
			BG.color = isEnabled ? defaultColor : disabledColor;
			showLocked(isEnabled);
		}
	}

	/// <summary>
	/// Only swaps the normal background for the greyed one and lock icon; the check mark is changed
	/// by Selected alone.
	/// </summary>
	void showLocked(bool enabled)
	{
		NGUITools.SetActive(BGDisabled.gameObject, !enabled);
		NGUITools.SetActive(LockIcon.gameObject, !enabled);
		NGUITools.SetActive(BG.gameObject, enabled);
	}

	protected void OnClicked()
	{
		Action<UIItemTalentSelection> handler = Clicked;
		if (handler != null)
		{
			handler(this);
		}
	}
}
