/*
 * Shows a Facebook profile picture on a renderer. Load asks the Assets service for the picture
 * with this object as listener. Notify applies the returned texture, marks it loaded and raises
 * LoadComplete. Destroy unregisters the listener before destroying the object.
 */
using UnityEngine;
using System;

public class ProfilePic : MonoBehaviour, INotify
{
    public event Action LoadComplete;
	
	private Assets assets;
	public GameObject image;
	private bool loaded; 
	public long FBID;
	public string facebookID;
	
	public ProfilePic()
	{
		assets = Assets.GetInstance();
	}
	
	// Use this for initialization
	void Start () {

	}
	
	protected void onLoadComplete()
	{
		if(LoadComplete != null)
		{
			LoadComplete();
		}
	}
	
	public bool IsLoaded
	{
		get{ return loaded; }
	}
	
	public void Destroy()
	{
		assets.RemoveCallbacks(this);
		GameObject.Destroy(this.gameObject);
	}
	
	public void Load()
	{
		assets.GetFBPic(facebookID, this);
	}
	
	public void Notify(EventGeneric e)
	{
		AssetResponse response = (AssetResponse) e.body;
		if(response != null) 
		{
			image.GetComponent<Renderer>().material.SetTexture("_MainTex", response.tex2D);
			loaded = true;
			onLoadComplete();
		}
	}
}
