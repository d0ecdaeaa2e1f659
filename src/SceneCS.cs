using UnityEngine;

public class SceneCS : Scene, ICommandHandler
{
	// Session
	private AudioMan audioman;
	private Session session;
	private FrameCS frame;
	private string resourceDir = "SceneCSS/";


	public SceneCS()
	{
		session = Session.GetInstance();
	}
	
	public override void Init(ISceneManager sceneManager, GameObject sceneGO)
	{
		Say.p("SceneCS.Init()", SayVerbosity.Debugging);
		base.Init(sceneManager, sceneGO);
		Camera.main.orthographicSize = 4;
		audioman = AudioMan.GetInstance();

		// Load resource
#if UNITY_WINRT
		Object prefab = Resources.Load("SceneCS/Prefabs/UnityUICSRoot") as Object;
#else
		Object prefab = Resources.Load("SceneCS/Prefabs/UnityUICSRoot");
#endif
		GameObject rootGO = (GameObject)Object.Instantiate(prefab);
		rootGO.GetComponent<Canvas>().worldCamera = Camera.main;
		rootGO.name = "CSRoot";
		rootGO.transform.SetParent(uiRoot.transform);
		rootGO.transform.localPosition = Vector3.zero;
		rootGO.transform.localScale = new Vector3(0.004f, 0.004f, 1);
		frame = new FrameCS();
		frame.Init("FrameCS", this, rootGO);
		if (session.CutScene != null)
		{
			frame.SetCutScene(session.CutScene);
		}
		else
		{
			frame.SetCutScene(CutScenes.Get(session.CutSceneID));
		}
	}
	
	public override void Update()
	{
		if (frame != null)
		{
			frame.Update();
		}
	}

	#region ICommandHandler implementation
	public override void Handle(Command c)
	{
		switch (c.type)
		{
		case Commands.CutSceneEnd:
			sceneManager.Load(Session.GetInstance().CutSceneReturnState);
			break;
		}
	}
	#endregion

	public override void Destroy()
	{
		frame.Destroy();
		base.Destroy();
	}
}
