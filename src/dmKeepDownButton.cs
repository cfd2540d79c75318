/*
 * Turns a pointer press and a pointer release on a UI element into two UnityEvents that are set up
 * in the inspector. A listener therefore learns both when a hold starts and when it ends. Both
 * handlers are virtual, so a subclass can add to them.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class dmKeepDownButton : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IEventSystemHandler
{
    [Serializable]
    public class OnTouchStartHandler : UnityEvent
    {
    }

    [Serializable]
    public class OnTouchUpHandler : UnityEvent
    {
    }

    [SerializeField]
    public dmKeepDownButton.OnTouchStartHandler onTouchStart;

    [SerializeField]
    public dmKeepDownButton.OnTouchUpHandler onTouchUp;

    /// <summary>
    /// The event system sends pointer-up to the object that got the matching pointer-down, so a
    /// press and its release reach the same button.
    /// </summary>
    public virtual void OnPointerUp(PointerEventData eventData)
	{
        this.onTouchUp.Invoke();
    }

	public virtual void OnPointerDown(PointerEventData eventData)
	{
		this.onTouchStart.Invoke();
	}
}
