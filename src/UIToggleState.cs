/*
 * Shows or hides an optional target object on Select; Handle ignores every command.
 */
using UnityEngine;

public class UIToggleState : MonoBehaviour
{
	private UIManager manager;
	public GameObject target;

	public void Select(bool b)
	{
		if (target)
			target.SetActive(b);
	}

	public void Handle(Command c)
	{
	}
}
