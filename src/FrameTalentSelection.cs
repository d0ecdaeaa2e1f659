/*
 * Lets the player choose up to four talents for battle. Init creates the panel, hides either the
 * map menu and banner or the battle wrapper depending on Main.isGameBoardEnabled, seeds the
 * selection from the player's active talents and builds one item per talent template. Clicking an
 * item toggles its selection within the cap. Save sends the list to DataManager and closes the
 * panel, while Close only closes it; both restore what Init hid, using the same flag.
 */
using System.Collections.Generic;
using System.Linq;
using DBEntities;
using SydeTia;
using UnityEngine;
using UnityEngine.UI;

// Frame for selecting talents to activate for the battle.
public class FrameTalentSelection : TweenUIFrame
{
	private VerticalLayoutGroup grid;
	private Button btnClose;
	private Button btnSave;
	private Text lblSelectionCount;

	private Object itemPrefab;
	private List<int> selectedTalents;
	private DataManager db;

	private Camera uiCamera;
	private Camera clipCamera;

	private GameObject gamePlayMenuButtons;
	private GameObject gamePlayPVPButtons;
	private GameObject uiRoot;
	private GameObject scene;
	private GameObject gameBanner;
	private GameObject battleWrapper;

	public FrameTalentSelection()
	{
	}

	public override void Init(string name, ICommandHandler parent, GameObject wrapper)
	{
		// The wrapper passed in serves only as the parent. The frame's own wrapper is this new
		// instance, which the later lookups use through this.wrapper.
		GameObject temp = (GameObject) GameObject.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelTalentSelection"));
		base.Init(name, parent, temp);
		temp.name = "PanelTalentSelection";
		temp.transform.SetParent(wrapper.transform);
		temp.transform.localPosition = new Vector3(0, 0, -1);
		temp.transform.localScale = new Vector3(.004f, .004f, -1);
		temp.GetComponent<Canvas> ().worldCamera = Camera.main;

		uiRoot = GameObject.Find("UIRoot");
		scene = GameObject.Find("scene");

		gamePlayMenuButtons = uiRoot.transform.Find ("PanelGameMenu").gameObject;
		if (Main.isGameBoardEnabled == false) {
			gamePlayPVPButtons = uiRoot.transform.Find ("PanelMapMenu").gameObject;
			gamePlayPVPButtons.SetActive (false);
			
			gameBanner = scene.transform.Find ("PanelMapBanner").gameObject;
			gameBanner.SetActive (false);
		} else {
			battleWrapper = scene.transform.Find ("Battle_wrapper").gameObject;
			battleWrapper.SetActive (false);
		}


		db = DataManager.GetInstance();
		selectedTalents = new List<int>();
		// Only positive IDs are kept, so zero entries count as empty slots. For example, [5, 0,
		// 12, 0] gives the selection [5, 12] and the label "2/4 Selected".
		foreach(int u in db.PlayerData.TalentsActive) {
			if(u > 0) {
				selectedTalents.Add(u);
			}
		}
		itemPrefab = Resources.Load("UI/UnityUIPrefabs/UITalent");
		grid = this.wrapper.transform.Find("PanelClip/PanelClipContents/Grid").GetComponent<VerticalLayoutGroup>();
		btnClose = this.wrapper.transform.Find("Top/ButtonClose").GetComponent<Button>();
		btnClose.onClick.AddListener(() => onCloseClick(btnClose.gameObject));
		btnSave = this.wrapper.transform.Find("Bottom/ButtonSave").GetComponent<Button>();
		btnSave.onClick.AddListener(() => onSaveClick(btnSave.gameObject));
		lblSelectionCount = this.wrapper.transform.Find("Top/Title/LabelGold").GetComponent<Text>();
		lblSelectionCount.text = selectedTalents.Count+"/"+4+" Selected";

		UpdateGrid();
	}

	/// <summary>
	/// Items are deactivated as well as destroyed, because Unity defers Destroy to the end of the
	/// frame and they would otherwise stay visible until then.
	/// </summary>
	private void ClearGrid() {
		foreach (Transform transform in grid.transform) {
			transform.gameObject.SetActive(false);
			GameObject.Destroy(transform.gameObject);
		}
	}

	private void UpdateGrid() {
		ClearGrid();

		// Builds one item per template. Each item's clicks go to OnShopClicked, and it starts
		// selected if its ID is already in the selection.
		List<TalentTemplate> talentList = TalentTemplates.ToList();
		foreach(TalentTemplate template in talentList) {
			GameObject gameObject = (GameObject) GameObject.Instantiate(itemPrefab);
			gameObject.name = "Talent"+template.id;
			gameObject.transform.SetParent(grid.transform, false);
			gameObject.transform.Find("Background").gameObject.layer = 9;

			UIItemTalentSelection uiTalent = gameObject.GetComponent<UIItemTalentSelection>();
			uiTalent.TalentTemplate = template;
			uiTalent.Clicked += OnShopClicked;
			uiTalent.Init();
			uiTalent.Selected = selectedTalents.Contains(template.id);
			// Talent 33 is enabled by whether the last quest in GameData's list is complete; every
			// other talent is enabled by whether the player owns it.
			if (template.id == 33) {
				//HARDCODE: JUST A WAY TO CHECK IF PLAYER COMPLETED LAST STORY QUEST
				List<Quest> quests = GameData.GetAllQuests();
				uiTalent.Enabled = quests[quests.Count - 1].IsComplete();
			} else {
				uiTalent.Enabled = db.PlayerData.HasTalent(template.id);
			}
		}
	}

	/// <summary>
	/// Deselecting is always allowed. Selecting is ignored once four talents are chosen, so a fifth
	/// click changes nothing.
	/// </summary>
	private void OnShopClicked(UIItemTalentSelection uiTalent) {
		if(uiTalent.Selected) {
			uiTalent.Selected = false;
			selectedTalents.Remove(uiTalent.TalentTemplate.id);
			lblSelectionCount.text = selectedTalents.Count+"/"+4+" Selected";
		} else {
			if(selectedTalents.Count < 4) {
				uiTalent.Selected = true;
				selectedTalents.Add(uiTalent.TalentTemplate.id);
				lblSelectionCount.text = selectedTalents.Count+"/"+4+" Selected";
			}
		}
	}

	private void onSaveClick(GameObject go) {
		// Each ID is cast to byte, so talent IDs must fit in the range 0–255.
		db.SetTalents(selectedTalents.Select(b => (byte)b).ToList(), OnDBSaveComplete);
		// The frame closes right after the save starts, without waiting for the reply;
		// OnDBSaveComplete does nothing with the response.
		close();
		gamePlayMenuButtons.SetActive (true);

		if (Main.isGameBoardEnabled == false) {
			gamePlayPVPButtons.SetActive (true);
			gameBanner.SetActive (true);
		} else {
			battleWrapper.SetActive (true);
		}
	}

	private void OnDBSaveComplete(DBResponse response) {
	}

	private void onCloseClick(GameObject go) {
		gamePlayMenuButtons.SetActive (true);

		if (Main.isGameBoardEnabled == false) {
			gamePlayPVPButtons.SetActive (true);
			gameBanner.SetActive (true);
		} else {
			battleWrapper.SetActive (true);
		}
		close();
	}
}
