using System;
using DBEntities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

//option menu item - top right of avatar scene option menu dialog
public class UIOptionItem : MonoBehaviour
{

    public Sprite[] uiIcons;
	public Image Icon;
	public Text Title;

	/// <summary>
	/// Raised on every click; this item keeps no selection or enabled state of its own.
	/// </summary>
	public event Action<UIOptionItem> Clicked;

	protected void Start()
	{
	}

	protected void Update()
	{
	}

	public void Init()
	{

	}

	public void OnClick()
	{
		OnClicked();
	}

	protected void OnClicked()
	{
		Action<UIOptionItem> handler = Clicked;
		if (handler != null)
		{
			handler(this);
		}
	}
}
