/*
 * Shows a post-battle photo window: Init loads a panel prefab, hides the victory frame, poses and
 * freezes the winner and loser skeletons, copies the battle background and wires the close, back
 * and share buttons. Share hides the buttons and raises a flag. Update turns that flag into a
 * capture one frame later, rendering the clip camera into a PNG-encoded texture and starting the
 * sync spinner. The Facebook result handlers notify the player, call showPhotoOp(false) on the
 * victory frame and close. Destroy removes the panel and shows the victory frame again.
 */
using UnityEngine;
using System.Security.Cryptography;
using UnityEngine.UI;
using DBEntities;
using Facebook.Unity;
using System;
using System.IO;

public class FramePhotoOp: UIFrame {
	TextMesh nameLabel;
	Text trashtalk;
	Button btnClose;
	Button btnShare;
	Button btnBack;

	Vector3 wpos;
	Vector3 lpos;
	Vector3 bgpos;
	Vector3 wscale;
	Vector3 lscale;
	Vector3 bgscale;

	DataManager db;
	PlayerData pData;
	Player player;
	UIManager ui;
	SceneGame sg;

	string MarketURLAndroid = "market://details?id=YOUR_ANDROID_PACKAGE_ID";
	string MarketURLIOS = "https://itunes.apple.com/us/app/battle-gems-adventurequest/idYOUR_IOS_APP_ID?ls=1&mt=8";
	GameObject bgGO;
	GameObject winner;
	GameObject loser;

	string enemyName = "Enemy";
	string playerName = "Hero";
	int skeletonType = 1;
	Camera uiCamera;
	Camera clipCamera;

	int minWidth = 768;
	int maxWidth = 1536;
	float curFullWidth = 1536;
	float curFullHeight;
	bool capture = false;

	private bool snapIt= false;
	private string filename;
	private RenderTexture renderTexture;
	private GameObject syncPanel;
	private SimpleRotation rotator;
	private FrameVictory fv; 
	private GameObject panelPhotoOp;
	private GameObject logo;
	private GameObject title;
	private GameObject subTitle;

	public FramePhotoOp(){
		this.UIFrameType =Type.WINDOW;

		this.db = DataManager.GetInstance();
		this.pData = db.PlayerData;
		this.player = new Player(pData);
		this.ui = UIManager.GetInstance();

		curFullWidth = 1536;
		// Height scales 0.75 times the screen aspect to a 2048 base, e.g. 1080/1920 gives 0.75 ×
		// 0.5625 × 2048 = 864.
		curFullHeight = (float)((0.75 * Screen.height / Screen.width)*2048);
	}

	public override void Init(string name, ICommandHandler parent, GameObject wrapper){
		panelPhotoOp = (GameObject) MonoBehaviour.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelPhotoOp1"));
		panelPhotoOp.transform.SetParent(ui.CurrentScene.uiRoot.transform); 
		Session sess = Session.GetInstance (); 
		sg = (SceneGame)parent;
		// get the player names
		if (sg.right.name != null) {
			enemyName = sg.right.name;
		}
		if (sess.pvpOpp != null) {
			enemyName = sess.pvpOpp.FBData.FBName.Split(' ') [0];
		}
		if (this.db.PlayerData.FBData != null) {
			playerName = this.db.PlayerData.FBData.FBName;
		}
		// Whatever its source, the player name is cut to its first space-separated word.
		playerName = playerName.Split (' ') [0];
		Debug.Log ("PLAYER NAME IS::::::::::::::::::::)))))))))" + playerName);
		skeletonType = sg.right.SkeletonType.ID;

		// this.wrapper is only read after this call.
		base.Init(name, parent, wrapper);
		fv = (FrameVictory)this.ui.getFrame ("FrameVictory");
		// The victory frame stays hidden while this window is open; Destroy reactivates it.
		fv.wrapper.SetActive (false);

		UIPanel clipPanel = wrapper.GetComponent<UIPanel>();
		btnClose = panelPhotoOp.transform.Find ("btnClose").GetComponent<Button>();


		logo = this.wrapper.transform.Find("ClipPanel/BGLogo").gameObject;
		title = this.wrapper.transform.Find("Label").gameObject;
		subTitle = this.wrapper.transform.Find("NameLabel").gameObject;

		btnBack = panelPhotoOp.transform.Find("BottomPanel/btnClose").GetComponent<Button>();
		btnShare =panelPhotoOp.transform.Find("BottomPanel/btnShare").GetComponent<Button>();
		winner = this.wrapper.transform.Find("ClipPanel/Winner").gameObject;
		loser = this.wrapper.transform.Find("ClipPanel/Loser").gameObject;
		bgGO = this.wrapper.transform.Find("ClipPanel/BGClip").gameObject;
		syncPanel = panelPhotoOp.transform.Find ("MainPanel/PanelSync-CC").gameObject;
		rotator = panelPhotoOp.transform.Find ("MainPanel/PanelSync-CC/ButtonSync").GetComponent<SimpleRotation> ();
		clipCamera = this.wrapper.transform.Find ("ClipPanel/ClipCamera").GetComponent<Camera> ();

		nameLabel = (TextMesh)this.wrapper.transform.Find("NameLabel").GetComponent<TextMesh>();
		nameLabel.text = playerName+" Vs " + enemyName;
		Debug.Log ("}}}}}}}}}}}}--------"+playerName+" defeated "+enemyName+" in AdventureQuest Battle Gems!-----{{{{{{{{{{{{{{{{{{{");
		// Skeleton types 10 and 1 use the "op-enemy-balls" pose at frame 0; every other type uses
		// "hit-01" stopped at frame 11.
		string enemyPose = (skeletonType == 10 || skeletonType == 1) ? "op-enemy-balls" : "hit-01";
		int enemyEndFrame = (skeletonType == 10 || skeletonType == 1) ? 0 : 11;

		setupSkeleton (winner,sg.getAvatar(true),"op-player-balls",1,0);
		setupSkeleton (loser,sg.getAvatar(false),enemyPose,skeletonType,enemyEndFrame);

		Debug.Log ("Screen.width"+Screen.width);
		// These are shared materials, so the render queue of 2001 applies to every renderer using
		// them.
		winner.GetComponent<Renderer> ().sharedMaterial.renderQueue = 2001;
		loser.GetComponent<Renderer> ().sharedMaterial.renderQueue = 2001;

		// The backdrop reuses the texture of the battle background's "Left" child.
		bgGO.GetComponent<Renderer> ().material.mainTexture = sg.bg.bg.transform.Find("Left").gameObject.GetComponent<Renderer> ().material.mainTexture;

		btnClose.onClick.AddListener(()=> {
			onCloseClick(btnClose.gameObject);
		});
		btnBack.onClick.AddListener(()=> {
			onCloseClick(btnBack.gameObject);
		});
		btnShare.onClick.AddListener(()=> {
			onShareClick(btnShare.gameObject);
		});

			uiCamera = GameObject.Find ("UICamera").GetComponent<Camera>();
			uiCamera.depth = 2;

	}
	/// <summary>
	/// Attaches a SpineAvatar built from the skeleton data for type and the avatar's material, then
	/// starts pose without looping. Setting timeScale to 0 at the end freezes whatever pose it
	/// holds.
	/// </summary>
	private void setupSkeleton(GameObject go,Avatar avatar,string pose,int type,int stop_on_frame){
		Spine.SkeletonData data = SkeletonTypes.Get(type).GetSkeletonData();
		SpineAvatar winSk = go.AddComponent<SpineAvatar>();
		winSk.Init(data,avatar.GetComponent<Renderer>().sharedMaterial);
		winSk.state.SetAnimation(pose,false);
			// Only non-1 types get a pose applied directly at stop_on_frame; type 1 stays at the
			// animation's start.
			if(type != 1 ){ // if the skeleton is not a playerOp, stop them on set frame
			Spine.Animation anim = winSk.skeleton.Data.FindAnimation(pose);
			// Frames are treated as 0.033 s each, so frame 11 is applied at 0.363 s.
			float frameTime = 0.033f;
			anim.Apply(winSk.skeleton, frameTime * stop_on_frame, false);
			winSk.skeleton.UpdateWorldTransform();
			winSk.UpdateSkeleton();
		}
		winSk.timeScale = 0;
	}
	private void drawBG(){
		Debug.Log ("BACKGROUND FOR PHOTOP HAS BEEN RENDERED");
	}
	private void OnAvatarLoadComplete (Avatar avt)
	{
	}
	public void onCloseClick(GameObject go){
		close ();
	}
	/// <summary>
	/// No capture happens here; Update performs it on later frames. NotifyPostFailed is what shows
	/// the buttons again.
	/// </summary>
	public void onShareClick(GameObject go){
			filename = System.IO.Path.Combine (Application.persistentDataPath, "photo-op.png");
			btnShare.gameObject.SetActive (false);
			btnClose.gameObject.SetActive (false);
			btnBack.gameObject.SetActive (false);
			capture = true;
	}
	public void close(){
		Destroy ();
	}
	public override void Update(){
		// The click frame only raises snapIt, so encoding runs on the next Update, after one frame
		// has been drawn with the buttons hidden.
		if (capture) {
			capture = false;
			snapIt = true;
		}else if(snapIt){
			Debug.Log ("snap it");
			ScreenshotEncode ();
			snapIt = false;
			uiCamera.gameObject.SetActive (true);
		}
	}

	// ScreenshotEncode renders the clip camera into a texture and encodes it as PNG
	public void ScreenshotEncode() {
		try{
			Debug.Log("screen shot 1");
			// Saved so the active render target can be restored once reading is done.
			RenderTexture currentRT = RenderTexture.active;
			int height = RoundInt(Screen.height*0.8f);

			string message = playerName+" defeated "+enemyName+" in AdventureQuest Battle Gems! "+"http://www.facebook.com/appcenter/YOUR_FACEBOOK_APP_ID/";
			Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
			renderTexture =new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32);

			renderTexture.Create();
			Debug.Log ("screen shot 2");

			// The clip camera renders offscreen into a screen-sized target with a 16-bit depth
			// buffer.
			clipCamera.targetTexture = renderTexture;
			clipCamera.Render ();
			Debug.Log ("screen shot 3");
			RenderTexture.active = renderTexture;

			// ReadPixels reads from RenderTexture.active, so the active target must be switched
			// first; Apply uploads the pixels.
			tex.ReadPixels (new Rect (0, 0, Screen.width, Screen.height), 0, 0);
			tex.Apply();
			Debug.Log ("screen shot 4");

			// Clearing the target lets the clip camera draw normally again.
			clipCamera.targetTexture = null;
			RenderTexture.active = currentRT;

			GameObject.Destroy (renderTexture);
			byte[] bytes = tex.EncodeToPNG();
			Debug.Log ("screen shot taken");
			showSync (true);

		}catch(Exception ex){
			Debug.Log("Error Encoding Screenshot: " + ex.Message +"\n"+ ex.StackTrace);
		}
	}
	private void showSync(bool show){
		syncPanel.SetActive (show);
			if (show) {
					rotator.StartRotate ();
			} else {
					rotator.EndRotate ();
			}
	}
	/// <summary>
	/// Only the exact response "ERROR" counts as failure; any other string is reported as success.
	/// </summary>
	private void onFBComplete(string response,object data){
		Debug.Log ("FaceBook Post Complete :::: " + response);
		if(response=="ERROR"){
			ui.Notify ("Error Sharing Photo.");
		}else{
			ui.Notify ("Shared Photo!");
		}
		if(fv != null){
				fv.showPhotoOp (false);
        	}

		showSync(false);
		close ();
	}
	// Handle the result of a Facebook post
	private void OnPost(Facebook.Unity.IResult result) {
		// A null Error is treated as success.
		if (result.Error == null) {
			ui.Notify ("Shared Photo!");

		} else {
			ui.Notify ("Error Sharing Photo.");
		}
		if(fv != null){
			fv.showPhotoOp (false);
		}
		showSync (false);
		close ();
	}

	/// <summary>
	/// Mathf.Round sends halves to the even integer, so 2.5 gives 2 and 3.5 gives 4.
	/// </summary>
	public int RoundInt(float f){
		float rounded = Mathf.Round (f);
		return (int)rounded;
	}
	public void NotifyPostAble(){
		ui.Notify ("Post Enabled: Sending Photo....");
		// Encodes straight away, without the one-frame delay Update uses.
		ScreenshotEncode ();
	}
	public void NotifyPostFailed(){
		ui.Notify ("Post Failed: Please Try Again.");
		btnShare.gameObject.SetActive (true);
		btnClose.gameObject.SetActive (true);
		btnBack.gameObject.SetActive (true);

	}
	public override void Destroy() {
		GameObject.Destroy (panelPhotoOp);
		// fv is assigned in Init, so Destroy relies on Init having run.
		fv.wrapper.SetActive (true);
		base.Destroy();
	}
}
