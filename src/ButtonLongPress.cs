/*
 * Turns pointer events into UnityEvents: down, up, click, a long press after holdTime seconds, and
 * onPressed repeated about every 0.01 seconds while held. hold_ is the shared state: down sets it
 * and up, click or exit clear it. The repeat coroutine ends when it sees hold_ false, and up or
 * exit cancel the pending long press.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonLongPress : MonoBehaviour, UnityEngine.EventSystems.IPointerDownHandler, UnityEngine.EventSystems.IPointerUpHandler, UnityEngine.EventSystems.IPointerExitHandler, UnityEngine.EventSystems.IPointerClickHandler
{
	public bool hold_ = false;

	[Tooltip("How long must pointer be down on this object to trigger a long press")]
	[SerializeField] private float holdTime = 1f;

	public UnityEngine.Events.UnityEvent onLongPress = new UnityEngine.Events.UnityEvent();
	public UnityEngine.Events.UnityEvent onPressed = new UnityEngine.Events.UnityEvent();
	public UnityEngine.Events.UnityEvent OnDown = new UnityEngine.Events.UnityEvent();
	public UnityEngine.Events.UnityEvent OnUp = new UnityEngine.Events.UnityEvent();
	public UnityEngine.Events.UnityEvent OnClick = new UnityEngine.Events.UnityEvent();

	public Vector2 last_position_ = new Vector2(0f, 0f);

	public void OnPointerDown(PointerEventData eventData)
	{
		hold_ = true;
		// Down and up listeners are scheduled through Invoke with zero delay rather than called
		// directly.
		this.Invoke("OnMouseDown", 0f);
		// The long press fires only if neither up nor exit cancels it within holdTime.
		this.Invoke("OnLongPress", holdTime);
		last_position_ = eventData.position;
        StartCoroutine("OnMousePressed");
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		hold_ = false;
		last_position_ = eventData.position;
		OnClick.Invoke();
	}

	public void OnPointerUp(PointerEventData eventData)
	{
        hold_ = false;
        // The position is reset to zero on up but recorded on down and click.
        last_position_ = Vector2.zero;
        this.Invoke("OnMouseUp", 0f);
		this.CancelInvoke("OnLongPress");
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		// A lifted finger also leaves the button; up has already been raised for that press.
		if( false == hold_ )
			return;
		hold_ = false;
		this.Invoke("OnMouseUp", 0f);
		this.CancelInvoke("OnLongPress");				
	}

	void OnLongPress()
	{
		onLongPress.Invoke();
	}

	void OnMouseDown()
	{
		OnDown.Invoke();
	}

	void OnMouseUp()
	{
		OnUp.Invoke();
	}

	IEnumerator OnMousePressed()
	{
		while (hold_)
		{
			onPressed.Invoke();

			// onPressed fires once right away, then after each wait while hold_ stays true.
			yield return new WaitForSeconds(0.01f);
		}
	}
}
