/*
 * Shows one spell as a selectable row with title, description and gem icon, and raises Clicked
 * only while Enabled. Init fills the row from SpellTemplate and clears the selection; Selected
 * toggles the check mark, and Enabled swaps between the normal background and the greyed, locked
 * one.
 */
using System;
using System.Collections.Generic;
using DBEntities;
using UnityEngine;
using UnityEngine.UI;

// UIItemSkillSelection: creates ui with clickable skill. This will indicate the currently equipped skill
	public class UIItemSkillSelection : MonoBehaviour
	{
		private static Color defaultColor = new Color(1f, 1f, 1f, 1f);
		private static Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

		/// <summary>
		/// iconIndex returns positions in this list, so reordering the entries changes which icon
		/// each gem type gets.
		/// </summary>
		private static List<String> icons = new List<String>() {
			"gem_magic_64px 1",
			"gem_pet_64px 1",
			"gem_potion_64px 1",
			"gem_weapon_64px 1",
			"talent-scroll1",
			"talent-scroll2",
			"talent-shield",
			"talent-sword"
		};

		public Image CheckMark;
		public Image Icon;
		public Image BG;
		public Image BGDisabled;
		
		public Image LockIcon;
		public Text LabelTitle;
		public Text LabelDesc;
		
		public event Action<UIItemSkillSelection> Clicked;
		
		private bool isSelected;
		private bool isEnabled;

		public SpellTemplate SpellTemplate;
			protected void Start()
			{
			}

			protected void Update()
			{
			}

			/// <summary>
			/// SpellTemplate must be set first; the row's local position and scale are reset to
			/// identity under its parent before the labels and icon are filled.
			/// </summary>
			public void Init()
			{
				transform.localPosition = Vector3.zero;
				transform.localScale = Vector3.one;
				
				LabelTitle.text = SpellTemplate.name;
				LabelDesc.text = SpellTemplate.description;

				Icon.GetComponent<Image>().sprite = Resources.Load<Sprite>("UnityUIImages/" + icons[iconIndex(SpellTemplate.gemType)]); 
				
				Selected = false;
			}
		
		/// <summary>
		/// Magic, Pet, Potion and Weapon map to indices 0 to 3; any other gem type falls back to 1
		/// and so shows the Pet icon.
		/// </summary>
		private int iconIndex(GemTypes t) {
			switch(t) {
				case GemTypes.Magic : return 0;
				case GemTypes.Pet : return 1;
				case GemTypes.Potion : return 2;
				case GemTypes.Weapon : return 3;
				default : return 1;
			}
		}
		
			/// <summary>
			/// Clicks on a disabled row raise nothing.
			/// </summary>
			private void OnClick()
			{
				if(Enabled) {
					OnClicked();
				}
			}
		
		public bool Selected
		{
			get { return isSelected; }
			set {
				isSelected = value;
				NGUITools.SetActive(CheckMark.gameObject, isSelected);
			}
		}
		
		public bool Enabled
		{
			get { return isEnabled; }
			// Enabling also shows the check mark through showLocked, only when Selected.
			set {
				isEnabled = value;
				BG.color = isEnabled ? defaultColor : disabledColor;
				showLocked(isEnabled);
			}
		}

		void showLocked(bool enabled)
		{
			NGUITools.SetActive(BGDisabled.gameObject, !enabled);
			NGUITools.SetActive(LockIcon.gameObject, !enabled);
			NGUITools.SetActive(BG.gameObject, enabled);
			NGUITools.SetActive(CheckMark.gameObject, enabled && isSelected);
		}
		
		protected void OnClicked()
		{
			Action<UIItemSkillSelection> handler = Clicked;
			if (handler != null) {
				handler(this);
			}
		}
	}
