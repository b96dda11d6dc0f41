/*
 * Runs a slide-out main menu and the sub-popups attached to it. A click, or a horizontal swipe of
 * more than 10 pixels, opens or closes the panel through Open and Close. Those two methods tween
 * move_target_ and keep the opened flag, img_ and this component's enabled state in step.
 * Sub-popups are indexed by SubMenuPopup type in a dictionary filled in Start, and the other
 * sub-menu methods read that dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class MainMenu : MonoSingleton<MainMenu>
	, UnityEngine.EventSystems.IPointerDownHandler
	, UnityEngine.EventSystems.IPointerUpHandler
	, UnityEngine.EventSystems.IPointerClickHandler
{
	public bool opened;
	/// <summary>
	/// Screen position of the last press; OnPointerUp measures the swipe from it.
	/// </summary>
	public Vector2 picking_point_ = Vector2.zero;
	public bool down_;
	public GameObject move_target_;
	public SubPopupMenu[] sub_popups_;

	private Dictionary<SubMenuPopup,SubPopupMenu> submenus_ = new Dictionary<SubMenuPopup, SubPopupMenu> ();

	private UnityEngine.UI.Image img_;
	public UnityEngine.UI.Button shop_button_, login_button_;


	// Use this for initialization
	void Start () 
	{
		picking_point_ = Vector2.zero;

		// With no popups assigned, the rest of Start is skipped, so img_ stays null and Open and
		// Close leave the image alone.
		if (null == sub_popups_)
			return;
		
		foreach (SubPopupMenu p in sub_popups_)
		{
			// Each popup_menu_type_ must be unique, since Dictionary.Add throws on a repeated key.
			submenus_.Add(p.popup_menu_type_, p);
		}

		move_target_.SetActive (false);

		img_ = gameObject.GetComponent<UnityEngine.UI.Image> ();

		if (shop_button_) 
		{
			shop_button_.gameObject.SetActive (true);
		}

		if (login_button_) 
		{
		}
	}

	public void Open()
	{
		opened = true;
		move_target_.transform.DOLocalMoveX (788f, 0.2f);
		move_target_.SetActive (true);

		if (img_) 
		{
			img_.color = Color.clear;
			// Disabling this component stops Unity's event system from sending it pointer events
			// while open; Close turns it back on only after the slide ends.
			enabled = false;
		}
	}

	public void Close()
	{
		move_target_.transform.DOLocalMoveX (-724f, 0.2f).OnComplete (()=> {
			move_target_.SetActive (false);

			enabled = true;

			if (img_) 
			{
				img_.color = Color.white;
			}
		});
		opened = false;
	}

	#region IPointerDownHandler implementation
	public void OnPointerDown (UnityEngine.EventSystems.PointerEventData eventData)
	{
		down_ = true;
		picking_point_ = eventData.position;
	}
	#endregion

	#region IPointerUpHandler implementation
	public void OnPointerUp (UnityEngine.EventSystems.PointerEventData eventData)
	{
		down_ = false;
		// Example: a press at x 100 and a release at x 130 give drag.x 30, which opens a closed
		// menu; vertical movement is ignored.
		var drag = eventData.position - picking_point_;

		if (!opened && drag.x > 10)
		{
			Open ();
		}
		else if (opened && drag.x < -10)
		{
			Close ();
		}
	}
	#endregion

	#region IPointerClickHandler implementation
	public void OnPointerClick (UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (opened) 
		{
			Close ();
		} 
		else 
		{
			Open ();
		}
	}
	#endregion

	//-------------------------------------------------------------------------------------
	public void ShowSubMenu(SubMenuPopup open_menu)
	{
		// Leaves at most the requested popup shown; an unregistered type closes them all.
		foreach (var m in submenus_)
		{
			if (m.Key == open_menu)
			{
				m.Value.ShowPopup ();
			}
			else
			{
				m.Value.ClosePopup ();
			}
		}
	}

	public void CloseSubMenu(SubMenuPopup close_menu)
	{
		if(false == submenus_.ContainsKey (close_menu))
			return;

		submenus_ [close_menu].ClosePopup ();
	}

	public bool OpenedSubMenu(SubMenuPopup open_menu)
	{
		foreach (var m in submenus_) 
		{
			if (m.Key == open_menu) 
			{
				return m.Value.gameObject.activeSelf;
			}
		}

		return false;
	}
		
	/// <summary>
	/// Closes the first active sub-popup met in dictionary order, or else the menu itself; false
	/// means nothing was open.
	/// </summary>
	public bool CloseTopPopup()
	{
		foreach (var m in submenus_) 
		{
			if (m.Value.gameObject.activeSelf) 
			{
				CloseSubMenu (m.Key);
				return true;
			}
		}

		if (opened) 
		{
			Close ();
			return true;
		}
		else 
		{
			return false;
		}
	}
}
