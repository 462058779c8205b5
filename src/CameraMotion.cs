/*
 * Forwards a camera-move end call from CameraMoveEnd to RoomCenter.DragEnd.
 */
using UnityEngine;

public class CameraMotion : MonoBehaviour {
	RoomCenter roomCenter;
	// Use this for initialization
	void Start () {
		roomCenter = GameObject.Find ("RoomCenter").GetComponent<RoomCenter> ();
	}
	
	void CameraMoveEnd () {
		roomCenter.DragEnd ();
	}
}
