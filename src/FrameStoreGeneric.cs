/*
 * Single-product store frame: it builds its panel, calls base.Init, then finds the close and buy
 * buttons and the title, description and cost labels under Anchor. ShowProduct fills those labels
 * and saves the product id, which the base buy handler purchases because the buy button's object
 * is named ButtonBuy.
 */
using UnityEngine;
using UnityEngine.UI;
using SydeTia;
using DBEntities;
using System;

public class FrameStoreGeneric : FrameStore 
{

    private Text lblTitle;
	private Text lblDescription;

    public FrameStoreGeneric() { }
    public override void Init(string name, ICommandHandler parent, GameObject wrapper)
	{
		GameObject go						= (GameObject) GameObject.Instantiate( Resources.Load("UI/UnityUIPrefabs/Store/PanelStore" ));
		go.name								= "PanelStore";
		go.transform.SetParent(				wrapper.transform);
		go.transform.localPosition			= new Vector3(0, 0, -2);
		go.transform.localScale				= Vector3.one;
		
		base.Init(name, parent, go);

		btnClose			= go.transform.Find("Anchor/ButtonClose").GetComponent<Button>();
		btnClose.onClick.AddListener( () => { onCloseClick( btnClose.gameObject); } );

		btnBuy				= go.transform.Find("Anchor/ButtonBuy").GetComponent<Button>();
		btnBuy.onClick.AddListener( () => { onBuyClick( btnBuy.gameObject); } );
		
		lblTitle 			= go.transform.Find("Anchor/LabelTitle").GetComponent<Text>();
		
		lblDescription 		= go.transform.Find("Anchor/LabelDescription").GetComponent<Text>();
		
		lblCost 			= go.transform.Find("Anchor/ButtonBuy/Label").GetComponent<Text>();
	}

	/// <summary>
	/// Can be called again; each call replaces the saved id and the labels. The title is shown in
	/// upper case.
	/// </summary>
	public override void ShowProduct( string productIdentifier, string title, string description, string cost )
	{
		this.productIdentifier			= productIdentifier;
		lblTitle.text					= title.ToUpper();
		lblDescription.text				= description;
		lblCost.text					= cost;
	}

	private void SetPrefab(SydeTia.IProduct product)
	{
	}
}
