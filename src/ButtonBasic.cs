/*
 * Runs a configured button command. DoAction reports it to the WorldEvent on the DataSet object,
 * sends functionName to targetObj and plays a sound. It then disables the Button, and Update
 * re-enables it after a lockout of about half a second.
 */
using UnityEngine;
using System.Xml.Serialization;
using UnityEngine.UI;

public class ButtonBasic : MonoBehaviour{
	public bool multiValues;
	public GameObject targetObj;
	public string functionName;
	public string stringMessage;
	public float floatMessage;
	public int intMessage;
	
	bool doIt = false;
	float checkingReTimes = 0f;

	float reTimes = 0.5f;
		
	DataSet dataSet;
		
	
	void Start () {
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
	}
	
	public void DoAction()
	{
		// Nothing happens while a panel is vanishing or during the lockout.
		if( !dataSet.panelVanishing && !doIt ) {
			if( multiValues ) {
				// The report checks float before string, while the message sent below checks
				// string first.
				if( floatMessage != 0 ) {
					GameObject.Find("DataSet").GetComponent<WorldEvent>().ReportedCommand(functionName, floatMessage.ToString());
				} else if( stringMessage.Length > 0 ) {
					GameObject.Find("DataSet").GetComponent<WorldEvent>().ReportedCommand(functionName, stringMessage);
				} else {
					GameObject.Find("DataSet").GetComponent<WorldEvent>().ReportedCommand(functionName, intMessage.ToString());
				}
			} else {
				GameObject.Find("DataSet").GetComponent<WorldEvent>().ReportedCommand(functionName, string.Empty);
			}
			
			if( !multiValues ) {
				targetObj.SendMessage(functionName);
			} else {
				if( stringMessage.Length > 0 ) {
					targetObj.SendMessage(functionName, stringMessage);
				} else if( floatMessage != 0 ) {
					targetObj.SendMessage(functionName, floatMessage);
				} else {
					targetObj.SendMessage(functionName, intMessage);
				}
			}
			
			// Names containing Create or Make get a different click sound.
			if( functionName.Contains("Create") || functionName.Contains("Make") ) {
				dataSet.PlaySound("buttonTouch_1");
			} else {
				dataSet.PlaySound("clicked_2");
			}
			GetComponent<Button>().enabled = false;
			// doIt blocks repeat calls, such as Escape presses, until Update clears it.
			doIt = true;
			checkingReTimes = reTimes;
		}
	}
	
	
	void Update () {
		if( checkingReTimes > 0 ) {
			checkingReTimes -= Time.deltaTime;
		} else if( checkingReTimes < 0 ) {
			doIt = false;
			GetComponent<Button>().enabled = true;
			checkingReTimes = 0;
		}
	}
}
