/*
 * Decides at scene start whether this waypoint becomes a field event, with a FieldEvent and a
 * small trigger SphereCollider, or is destroyed. Start takes the event from a switch, a fixed
 * number or a random roll. Waypoints marked readyForMySwitch instead wait in Update until their
 * DataSet switch turns on. Early on, OnTriggerStay removes the waypoint and its FieldEvent object
 * if it overlaps a layer-8 collider.
 */
using UnityEngine;

public class Setting_wayPoint : MonoBehaviour {

	public bool readyForMySwitch;
	DataSet dataSet;
	bool setting = false;
	public int switchEvent;
	public int switchEventNum;
	public int solidEventNum;
	public int solidRandomEventNum;
	public float iniAngle;
	bool setting2 = false;
	int readyCount = 0;
	
	void Update () {
		// This is checked every frame, and clearing readyForMySwitch limits the setup to one time.
		if( readyForMySwitch && dataSet.switchList[switchEvent]) {
			gameObject.AddComponent("FieldEvent");
			gameObject.AddComponent("SphereCollider");
			GetComponent<SphereCollider>().isTrigger = true;
			GetComponent<SphereCollider>().radius = 0.1f;
			GetComponent<FieldEvent>().iniAngle = iniAngle;
			GetComponent<FieldEvent>().eventNum = switchEventNum;
			readyForMySwitch = false;
		}
		if( !setting2 ) {
			// readyCount goes 1, 2, 3 over three frames, and setting2 is set on the fourth, which
			// closes the overlap check.
			if(readyCount < 3) {
				readyCount++;
			} else {
				setting2 = true;
			}
		}
	}
	
	// Use this for initialization
	void Start () {
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		// Any sportMode of 0 or more removes the waypoint.
		if( dataSet.sportMode > -1 ) {
			Destroy(gameObject);
		} else if( !setting  && !readyForMySwitch) {
			if( switchEvent != 0 ) {
				if( dataSet.switchList[switchEvent]) {
					gameObject.AddComponent("FieldEvent");
					gameObject.AddComponent("SphereCollider");
					GetComponent<SphereCollider>().isTrigger = true;
					GetComponent<SphereCollider>().radius = 0.1f;
					GetComponent<FieldEvent>().iniAngle = iniAngle;
					GetComponent<FieldEvent>().eventNum = switchEventNum;
				} else if ( !readyForMySwitch ) {
					Destroy(gameObject);
				}
			} else if( solidEventNum != 0 ) {
				gameObject.AddComponent("FieldEvent");
				gameObject.AddComponent("SphereCollider");
				GetComponent<SphereCollider>().isTrigger = true;
				GetComponent<SphereCollider>().radius = 0.1f;
				GetComponent<FieldEvent>().iniAngle = iniAngle;
				GetComponent<FieldEvent>().eventNum = solidEventNum;
			} else if( solidRandomEventNum != 0 ) {
				// Rolls of 0 to 69 keep it, a 70% chance.
				int r = Random.Range(0, 100);
				if( r < 70 ) {
					gameObject.AddComponent("FieldEvent");
					gameObject.AddComponent("SphereCollider");
					GetComponent<SphereCollider>().isTrigger = true;
					GetComponent<SphereCollider>().radius = 0.1f;
					GetComponent<FieldEvent>().iniAngle = iniAngle;
					GetComponent<FieldEvent>().eventNum = solidRandomEventNum;
				} else {
					Destroy(gameObject);
				}
			} else {
				int r = Random.Range(0, 100);
				// Only rolls of 71 to 99 keep it, a 29% chance, with an event from 1 to 4.
				if( r > 70 ) {
					gameObject.AddComponent("FieldEvent");
					gameObject.AddComponent("SphereCollider");
					GetComponent<SphereCollider>().isTrigger = true;
					GetComponent<SphereCollider>().radius = 0.1f;
					GetComponent<FieldEvent>().iniAngle = iniAngle;
					GetComponent<FieldEvent>().eventNum = Random.Range(1, 5);
				} else {
					Destroy(gameObject);
				}
			}
			setting = true;
		}
	}
	
	void OnTriggerStay(Collider hit) {
		if( !setting2 ) {
			// Only the first overlap is examined, since setting2 is set whatever the layer.
			if( hit.collider.gameObject.layer == 8 ) {
				if( GetComponent<FieldEvent>() && GetComponent<FieldEvent>().obj ) {
					Destroy( GetComponent<FieldEvent>().obj );
				}
				Destroy(gameObject);
			};
			setting2 = true;
		}
	}
}
