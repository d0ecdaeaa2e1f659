/*
 * Base class for game scenes. Init binds the scene to the UIManager singleton, subscribes to the
 * device back button and loads the frame. Handle turns UI commands into frame loads on the UI
 * manager, or scene switches on the scene manager. Destroy removes the back subscription that Init
 * added, then raises SceneDestroyed.
 */
using UnityEngine;
using System;

public abstract class Scene : ICommandHandler {
	protected ISceneManager sceneManager;
	protected GameObject sceneGO;
	public GameObject uiRoot;
	protected UIManager ui;
	
	public event Action SceneDestroyed;
	
	protected Scene () {}
	public virtual void Init (ISceneManager sceneManager, GameObject sceneGO) {
		this.sceneManager = sceneManager;
		this.sceneGO = sceneGO;
		
		ui = UIManager.GetInstance();
		// Makes this scene the UI manager's current scene.
		ui.CurrentScene = this;
		uiRoot = ui.uiRoot;

		ui.onBackPressed += onDeviceBack;
		ui.LoadFrameSync();

		sceneGO.layer = 5;
	}
	
	public virtual void Update () {
		
	}
	
	public virtual void Handle (Command c) {
		switch (c.type) {
			case Commands.SceneBack:
				OnBack();
				break;

				case Commands.LoadCustomize:
				// With no player data yet, the create frame opens instead of customize.
				if(DataManager.GetInstance().PlayerData ==  null){
					ui.LoadFrameCreate();
				}
				else {
					ui.LoadFrameCustomize();
				}
				break;

				case Commands.LoadShop:
				ui.LoadShop( ((CommandLoadShop)c).StoryID );
				break;

				case Commands.LoadShopSelection:
				ui.LoadFrameShopSelection();
				break;

				case Commands.LoadTalentSelection:
				ui.LoadFrameTalentSelection();
				break;
	
				case Commands.LoadEnergy:
				ui.LoadFrameEnergy();
				break;
	
				case Commands.LoadMailbox:
				ui.LoadMailbox();
				break;

				case Commands.LoadStore:
				string id = ((CommandLoadStore)c).productIdentifier;
				// The founder, gold, energy refill and story ids open a store; any other id does nothing.
				switch (id) {
					case "FOUNDER":
					// This product opens the FOUNDER store.
					case "DRAGONSLAYERPACKAGE":
					ui.LoadFrameStore("FOUNDER");
					break;
					case "GOLD":
					ui.LoadFrameStore("GOLD");
					break;
					case "ENERGYREFILL":
					// The energy refill and story products' details come from the IAP store, not
					// from the frame.
					FrameStore frame = ui.LoadFrameStore(id);
					SydeTia.IProduct IProduct = SydeTia.IAPStore.GetProduct(id);
					// ENERGYREFILL is titled "ENERGY REFILL"; a story id such as "STORY2" is used
					// as its own title.
					frame.ShowProduct(IProduct.GetProductID(), id == "ENERGYREFILL" ? "ENERGY REFILL" : id, IProduct.GetDescription(), IProduct.GetPrice() );
					break;
					default:
					// Story ids fall through to the energy refill branch and so are shown in the
					// same way.
					if (id.StartsWith("STORY"))
						goto case "ENERGYREFILL";
					break;
				}

				break;
	
				case Commands.LoadFrameUpgrade:
				ui.LoadFrameUpgrade();
				break;
			case Commands.LoadScene:
				// The command's member value is cast to a scene type.
				sceneManager.Load((SceneTypes)c.memberValue);
				break;
		}
	}

	public virtual void onDeviceBack (){
		// Back presses are ignored while the UI has focus.
		if (ui.IsUIFocused) {
			return;
		}

		OnBack();
	}
	
	public virtual void Destroy () {
		Say.p("Scene.Destroy()", SayVerbosity.Debugging);
		// Undoes the subscription from Init before listeners hear of the destruction.
		ui.onBackPressed -= onDeviceBack;
		OnSceneDestroyed();
	}

	public virtual void OnBack() {

	}
	
	protected void OnSceneDestroyed() {
		if (SceneDestroyed != null) {
			SceneDestroyed();
		}
	}
}
