using UnityEngine;

public class DoorObj : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// Opening plays at half speed.
		GetComponent<Animation> ()["open"].speed = 0.5f;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
    void OnTriggerEnter(Collider hit)
    {
        
    }
    void OpenDoor()
    {
		GetComponent<Animation> ().Play ("open");
		GameObject.Find ("DataSet").GetComponent<DataSet> ().PlaySound ("door");
    }
	void CloseDoor(){
		// Closing cross-fades back to idle over one second rather than playing a close clip.
		GetComponent<Animation> ().CrossFade ("idle",1f);
	}


}
