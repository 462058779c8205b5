/*
 * Confirmation panel that closes itself through whichever center object is present. On confirm
 * (GoOutside), it then sends functionName to the requesting object.
 */
using UnityEngine;

public class QuestionPanel : MonoBehaviour
{
	public string functionName;
	
	public GameObject oriTarget;

	/// <summary>
	/// -1 closes via PlayCenter, -2 only plays the close animation, 0 cancels the current point
	/// event, and any other value advances that event.
	/// </summary>
	public int playCenterResponseType;
	
	void GoOutside ()
	{
		if (GameObject.Find ("RoomCenter")) {
			GameObject.Find ("RoomCenter").SendMessage ("CloseWindow");
		} else {
			if (this.playCenterResponseType == -1) {
				GameObject.Find ("PlayCenter").SendMessage ("CloseWindow");
			} else {
				this.transform.Find (this.gameObject.name + "_sub").GetComponent<Animator> ().Play ("panelAnimation_basic_close");
			}
		}
		
		// If no requester was set, the callback goes to RoomCenter.
		if (this.oriTarget != null) {
			this.oriTarget.SendMessage (this.functionName);
		} else {
			GameObject.Find ("RoomCenter").SendMessage (this.functionName);
		}
	}
	
	void CloseWindow ()
	{
		if (GameObject.Find ("RoomCenter")) {
			GameObject.Find ("RoomCenter").SendMessage ("CloseWindow");
		} else {
			if (this.playCenterResponseType == -1) {
				GameObject.Find ("PlayCenter").SendMessage ("CloseWindow");
			}else if(this.playCenterResponseType == -2) {
				this.transform.Find (this.gameObject.name + "_sub").GetComponent<Animator> ().Play ("panelAnimation_basic_close");
			} else {
				if(this.playCenterResponseType == 0){
					GameObject.Find("PlayCenter").SendMessage("CancelNowPointEvent");
				}else{
					GameObject.Find("PlayCenter").GetComponent<PlayCenter>().nowEventPoint.SendMessage("DoNextEvent");
				}

				this.transform.Find (this.gameObject.name + "_sub").GetComponent<Animator> ().Play ("panelAnimation_basic_close");
			}
		}
	}
}
