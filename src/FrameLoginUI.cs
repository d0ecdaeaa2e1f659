/*
 * Abstract login screen base. On construction it resets the Session and subscribes the subclass's
 * OnLoginComplete to FBManager.FBLoginCompleted. On Init it shows a player avatar under
 * Anchor/Avatar inside the wrapper. Create always returns the mobile variant, and Destroy removes
 * the subscription and destroys the avatar, the bottom-button object and the wrapper.
 */
using UnityEngine;
using System.Linq;
using DBEntities;

/// <summary>
/// Abstract class defining the Frame for Login.
/// Various platforms can inherit from this frame.
/// </summary>
public abstract class FrameLoginUI : Frame
{
	protected string resourceDir = "SceneLogin/";
	private GameObject bg;
	protected DataManager datamanager;
	protected GameObject bottomButtonsParentObj;
    protected CustomizableAvatar myAvatar;
    public abstract string PrefabName { get; }

	protected abstract void OnLoginComplete();

	public FrameLoginUI()
	{
		datamanager = DataManager.GetInstance();
		FBManager.FBLoginCompleted += OnLoginComplete;

		Session.GetInstance().Reset();
	}

	public static FrameLoginUI Create()
	{
		return new FrameLoginUIMobile();
	}

	public override void Init (string name, ICommandHandler parent, GameObject wrapper)
	{
		base.Init (name, parent, wrapper);
		// LoadAvatar reads wrapper, so it runs only after base.Init.
		LoadAvatar();
	}

	public void UpdateBottomButtonsParentObj (GameObject obj)
	{
		bottomButtonsParentObj = obj;
	}

	public override void Destroy()
	{
		FBManager.FBLoginCompleted -= OnLoginComplete;
		base.Destroy();
		
		if (myAvatar != null)
			myAvatar.Destroy();
			
		if (bottomButtonsParentObj != null)
			GameObject.Destroy(bottomButtonsParentObj);

		if (wrapper != null)
			GameObject.Destroy(wrapper);

	}

	public void LoadAvatar()
	{
		if (myAvatar != null)
		{
			myAvatar.gameObject.SetActiveRecursively(false);
			GameObject.Destroy(myAvatar.gameObject);
		}

	    var avatarParent = wrapper.transform.Find("Anchor/Avatar");
		EntityData e;
			
		// With no player data a fixed default look is used; otherwise the Clone of the player's
		// data is used. In both cases SkeletonTypeID is then forced to 0.
		if (datamanager.PlayerData == null)
		{
			e = new EntityData();
			e.Gender = "M";
			e.SkinColor = 0;
			e.Hair = 0;
			e.Eyes = 0;
			e.Armor = 57; 
			e.Weapon = 25;
		}
		else
		{
			e = ((EntityData) datamanager.PlayerData).Clone();
		}
		
		e.SkeletonTypeID = 0;
		
		Entity bgAvatar = new Entity(e);
		
		bgAvatar.LoadAvatar();
		myAvatar = bgAvatar.myAvatar;
		
		myAvatar.gameObject.layer = LayerMask.NameToLayer("CustomUI");
        myAvatar.transform.SetParent(avatarParent);
		myAvatar.transform.localScale = new Vector3(2.75f,2.75f,1);

        myAvatar.transform.localPosition = new Vector3(36f, -700f, 0);
		myAvatar.OnLoadComplete += OnLoadComplete;
	}
	
	/// <summary>
	/// Runs once per load. It changes the shared material's render queue, which affects every
	/// renderer using that material, loops the animation, then unsubscribes itself.
	/// </summary>
	private void OnLoadComplete(Avatar avt)
	{
		avt.GetComponent<Renderer>().sharedMaterial.renderQueue = 3000;

		avt.skeleton.state.SetAnimation("levelup-01", true);
		
		if (myAvatar != null)
			myAvatar.OnLoadComplete -= OnLoadComplete;
	}
}
