/*
 * Makes this object a small trigger sign. It adds a FieldEvent and a trigger sphere of radius 0.1
 * and sets event 200. After 0.1 s it sets both signString and the first event entry to
 * "paperText>" plus textNum.
 */
using UnityEngine;

public class SignBoard : MonoBehaviour {

	public int textNum;
	// Use this for initialization
	void Start () {
		gameObject.AddComponent ("FieldEvent");

		gameObject.AddComponent<SphereCollider>();
		GetComponent<SphereCollider> ().isTrigger = true;
		GetComponent<SphereCollider> ().radius = 0.1f;
		GetComponent<FieldEvent> ().eventNum = 200;
		Invoke ("SetEvent", 0.1f);
	}

	void SetEvent(){
		GetComponent<FieldEvent> ().signString = "paperText>" + textNum.ToString ();
		GetComponent<FieldEvent> ().myEvent [0] = "paperText>" + textNum.ToString ();

	}

}
