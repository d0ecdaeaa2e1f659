/*
 * Unity click hook that sends an OnClick command, with this component attached, to UIManager.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIClickBehavior : MonoBehaviour, ICommandHandler {
	private UIManager manager;
	
	public void OnClick() {
		UIManager.GetInstance().Recevier (new Command(Commands.OnClick, this));
	}
	
	public void Handle (Command c) {}
}
