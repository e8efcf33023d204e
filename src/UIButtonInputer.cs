using UnityEngine;
using UnityEngine.EventSystems;

public class UIButtonInputer : MonoBehaviour, IPointerDownHandler, IPointerUpHandler{

	/*
	 * Hacemos un simple script para detectar cuando pulsas y sueltas, para saber también cuándo mantienes presionado
	 */

	public bool isPressed;

	public void OnPointerDown(PointerEventData eventData){
		isPressed = true;
	}

	/// <summary>
	/// The EventSystem sends pointer-up to the pressed button even when released elsewhere.
	/// </summary>
	public void OnPointerUp(PointerEventData eventData){
		isPressed = false;
	}

}
