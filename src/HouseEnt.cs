/*
 * A trigger at the house entrance. When the player walks in and no event is running, it checks
 * switch 18. If the switch is set, it opens a question panel that can call GoToHome. Otherwise it
 * shows a talk line and closes it two seconds later. Update then waits until the play center's
 * panel list is empty before clearing the event flags set on entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class HouseEnt : MonoBehaviour {
	PlayCenter playCenter;
	bool eventStarting;
	DataSet dataSet;
	void Start () {
		playCenter=GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		dataSet=GameObject.Find("DataSet").GetComponent<DataSet>();
	}
	void Update()
	{
		// Both conditions are needed so the release runs once, only after every open panel is
		// gone.
		if(eventStarting && playCenter.panelList.Count==0)
		{
			eventStarting=false;
			GameObject.Find("player").GetComponent<Player_play>().eventing=false;
			playCenter.eventing=false;
		}
	}
	void OnTriggerEnter(Collider hit) {
		if(!eventStarting && !playCenter.eventing && hit.collider.gameObject.name == "player"){
			
			if(dataSet.switchList[18])
			{
				eventStarting=true;
				GameObject.Find("player").GetComponent<Player_play>().eventing=true;
				playCenter.movingCheck=false;
				playCenter.eventing=true;
				playCenter.CreateQuestionPanel(gameObject,"GoToHome",30);
				// Takes the panel just created as the last entry of panelList.
				playCenter.panelList[playCenter.panelList.Count-1].GetComponent<QuestionPanel>().playCenterResponseType=-1;	
			}
			else
			{
				playCenter.ShowTalkWindow(dataSet.fieldEventTalk_txt[128],"heroin_normal");
				Invoke("CloseTalkWindow",2);
			}
		}
	}
	void CloseTalkWindow()
	{
		playCenter.CloseTalkWindow();
	}
	/// <summary>
	/// Named as the callback string passed to CreateQuestionPanel above.
	/// </summary>
	void GoToHome(){
		playCenter.EnterTheHome();

	}

}
