/*
 * Lets the Escape key press this UI button: its world position is scaled from Canvas size to
 * screen pixels, a UI raycast is cast there, and ButtonBasic.DoAction runs only when the topmost
 * hit has this object's name.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.UI;

public class BackButtonCloseX : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		if( Input.GetKeyDown(KeyCode.Escape) && GetComponent<Button>().interactable ) {
			PointerEventData ed = new PointerEventData(EventSystem.current);
			Vector3 tranPos = gameObject.transform.position;
			Vector2 canvasScale = new Vector2(GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta.x, GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta.y);
			// For example, x 400 on an 800-wide canvas and a 1600-pixel screen gives 800.
			ed.position = new Vector2(tranPos.x / canvasScale.x * Screen.width, tranPos.y / canvasScale.y * Screen.height);
			
			List<RaycastResult> result = new List<RaycastResult>();
			EventSystem.current.RaycastAll(ed, result);
			if( result.Count > 0 && result[0].gameObject.name == gameObject.name ) {
				GetComponent<ButtonBasic>().DoAction();
			}
		}
	}
}
