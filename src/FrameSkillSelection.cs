/*
 * Builds a skill-selection panel from a prefab placed under the given wrapper and fills a vertical
 * layout with one item per spell. Spells the player owns come first, and spells of the three NPC
 * types are left out. Each item is marked selected and enabled only when the player owns that
 * spell. While the frame is open, the character panel is hidden; closing through either button
 * turns it back on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DBEntities;
 
public class FrameSkillSelection : TweenUIFrame 
{
	private UIPanel							panel;
	private UIPanel							panelClip;
	private VerticalLayoutGroup				grid;
	private Button							btnClose;
	private Button							btnSave;
	private Text							lblSelectionCount;
	private Object 							itemPrefab;
	private List<int>						selectedTalents;
	private DataManager						db;

    private Camera uiCamera;
    private Camera clipCamera;

    private GameObject hiddenPanel;

	public FrameSkillSelection() { }
	public override void Init(string name, ICommandHandler parent, GameObject wrapper)
	{
        // The instance is handed to base.Init below, and the Find paths after it are looked up
        // under this.wrapper.
        GameObject go = (GameObject) GameObject.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelSkillSelection"));
		go.name							= "PanelSkillSelection";
		go.transform.SetParent(		wrapper.transform);
		go.transform.localPosition		= new Vector3(0, 0, -1);
		go.transform.localScale			= Vector3.one;
		base.Init(name, parent, go);
	
		db = DataManager.GetInstance();
		selectedTalents = new List<int>();
		// Copies the active talent ids, skipping zero and negative entries.
		foreach( int id in db.PlayerData.TalentsActive )
		{
			if( id > 0 )
				selectedTalents.Add( id );
		}
		
		itemPrefab = Resources.Load("UI/UnityUIPrefabs/UISkill");
		
		UIPanel panel = go.GetComponent<UIPanel>();
		grid	= this.wrapper.transform.Find("PanelClip/PanelClipContents/Grid").GetComponent<VerticalLayoutGroup>();
		btnClose= this.wrapper.transform.Find("Top/ButtonClose").GetComponent<Button>();
		// Close and Save both go to onCloseClick, so saving does nothing beyond closing.
		btnClose.onClick.AddListener( () => { onCloseClick( btnClose.gameObject ); } );
		btnSave = this.wrapper.transform.Find("Bottom/ButtonSave").GetComponent<Button>();
		btnSave.onClick.AddListener( () => { onCloseClick( btnSave.gameObject ); } );
		lblSelectionCount = this.wrapper.transform.Find("Top/Title/LabelGold").GetComponent<Text>();
		// Shows the number of spells the player has over the number of player spells, for example
		// "3/12".
		lblSelectionCount.text = db.PlayerData.SpellCount + "/" + SpellTemplates.GetAllPlayerSpells().Count;
		
		// If the character panel is not found, nothing is hidden here and onCloseClick has nothing
		// to restore.
		hiddenPanel = GameObject.Find( "scene/UIRoot/PanelCharacter" );
		if( hiddenPanel != null )
			hiddenPanel.SetActive( false );
		UpdateGrid();
		
	}

	/// <summary>
	/// Each child is deactivated first because Destroy only takes effect at the end of the frame,
	/// and the old items must not show next to the new ones.
	/// </summary>
	void ClearGrid()
	{
		foreach( Transform child in grid.transform )
		{
			child.gameObject.SetActive( false );
			GameObject.Destroy( child.gameObject );
		}
	}

    /// <summary>
    /// Returns a new list in the same order, leaving out the three NPC spell types.
    /// </summary>
    List<SpellTemplate> removeNPCSkills(List<SpellTemplate> l)
    {
     
        var temp = new List<SpellTemplate>();
        foreach(var item in l)
        {
            if (item.spellType != SpellTypes.NPC_Magical && item.spellType != SpellTypes.NPC_Physical && item.spellType != SpellTypes.NPC_Special)
                temp.Add(item);
        }

        return temp;
    }

    /// <summary>
    /// Two passes keep the original order inside each group: owned spells first, then the rest. For
    /// example, [A,B,C] with only C owned becomes [C,A,B], and NPC spells are filtered out after
    /// that.
    /// </summary>
    List<SpellTemplate> sortByOwned(List<SpellTemplate> l)
    {
        var temp = new List<SpellTemplate>();
        foreach (var item in l)
        {
            if(db.PlayerData.HasSpell(item.id))
                temp.Add(item);
        }

        foreach (var item in l)
        {
            if (!db.PlayerData.HasSpell(item.id))
                temp.Add(item);
        }

        temp = removeNPCSkills(temp);
        return temp;
    }

	void UpdateGrid()
	{
		ClearGrid();


		List<SpellTemplate> talents = SpellTemplates.GetAllSpells();
        List<SpellTemplate> ownedTalents = sortByOwned(talents);

		// Spawn all talents
		int i = 0;
        foreach (SpellTemplate spell in ownedTalents)
		{
			GameObject tal = (GameObject)GameObject.Instantiate( itemPrefab );
            Debug.Log("go " + tal.name);
            // Items are named Talent0, Talent1 and so on, in display order.
            tal.name = "Talent" + i;
			tal.transform.SetParent( grid.transform, false );
            tal.transform.Find("Background").gameObject.layer = 9;
			UIItemSkillSelection talent = tal.GetComponent<UIItemSkillSelection>();
			talent.SpellTemplate = spell;
			talent.Init();
			// Selected and Enabled both follow ownership, so an unowned spell is shown unselected
			// and cannot be used.
			talent.Selected = db.PlayerData.HasSpell(spell.id);
			talent.Enabled = db.PlayerData.HasSpell(spell.id);
			i++;
		}

	}

	void OnShopClicked( UIItemSkillSelection uiTalent )
	{
	}
	
	void OnDBSaveComplete( DBResponse response )
	{
	}
	
	void onCloseClick( GameObject go )
	{
        if (hiddenPanel != null)
            hiddenPanel.SetActive(true); 

		close();
	}
	
} 
