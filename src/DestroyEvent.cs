/*
 * Removes this event object at scene start in two cases: a required switch is set but off, or a
 * destroy switch is on. A switch index of 0 turns off that check. In the destroy-switch case, an
 * object linked through a FieldEvent's obj is destroyed along with this one.
 */
using UnityEngine;
using UnityEngine.UI;

public class DestroyEvent : MonoBehaviour {
	
	public int destroySwitch;
	public int necessarySwitch;
	
	/// <summary>
	/// Keeps the destroy-switch check from running once the object is already queued for
	/// destruction.
	/// </summary>
	bool destroyed;
	
	void Start () {
		
		if (necessarySwitch != 0 && GameObject.Find("DataSet").GetComponent<DataSet>().switchList[necessarySwitch] == false) {
			Destroy(gameObject);
			destroyed = true;
		}
		
		if (destroyed == false) {
			if (GameObject.Find("DataSet").GetComponent<DataSet>().switchList[destroySwitch] == true && destroySwitch != 0) {
				if( gameObject.GetComponent<FieldEvent>() && gameObject.GetComponent<FieldEvent>().obj ){
					Destroy(gameObject.GetComponent<FieldEvent>().obj);
				}
				Destroy(gameObject);
			}
		}
	}
}
