/*
 * Watches for the object named "goal" during a run between the player and another object, and
 * starts the matching FieldEvent for whoever gets there first.
 */
using UnityEngine;

public class RunningCheck : MonoBehaviour {

	DataSet dataSet;
	public int eventNum;
	public GameObject targetObj;

	void Start () {
		if(this.gameObject.name!="player"){
			if(!GetComponent<Rigidbody>()){
				gameObject.AddComponent<Rigidbody>();
			}
			GetComponent<Rigidbody>().useGravity=false;
			GetComponent<Rigidbody>().isKinematic=true;
			if(!GetComponent<CapsuleCollider>()){
				gameObject.AddComponent<CapsuleCollider>();
			}
			GetComponent<CapsuleCollider>().radius=0.1f;
		}
		// The player must already carry a CapsuleCollider, since one is added only to other
		// objects.
		GetComponent<CapsuleCollider>().isTrigger=true;
	}

	void OnTriggerEnter(Collider hit){
		// Unity calls OnTriggerEnter on disabled scripts too, so enabled is checked; the first
		// arrival disables the other side's check.
		if (enabled && hit.collider.gameObject.name == "goal") {
			if(this.gameObject.name!="player"){
				GameObject.Find("player").GetComponent<RunningCheck>().enabled=false;
				gameObject.AddComponent<FieldEvent>();
				GetComponent<FieldEvent>().eventNum=eventNum;
				GetComponent<FieldEvent>().StartEvent();
			}else{
				targetObj.GetComponent<RunningCheck>().enabled=false;
				targetObj.GetComponent<CapsuleCollider>().isTrigger=false;
				GetComponent<CapsuleCollider>().isTrigger=false;
				targetObj.AddComponent<FieldEvent>();
				targetObj.GetComponent<FieldEvent>().eventNum=eventNum;
				targetObj.GetComponent<FieldEvent>().StartEvent();
			}
		}
	}
}
