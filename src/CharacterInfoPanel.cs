/*
 * Builds a read-only character sheet once in Start, reading stats from DataSet and filling nine
 * stat labels, nine slider bars, the name and five equipment slots. It runs under either a
 * RoomCenter or a PlayCenter, picked by whether a "RoomCenter" object exists. In the play path it
 * also stops the player and opens an event, and Update keeps the player idle while this panel
 * lives. The same choice decides where ShowEquipInfo opens its paper window and how CloseWindow
 * hands closing back to the owning center.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterInfoPanel : MonoBehaviour
{

	private DataSet dataSet;
	private GameObject playCenter;
	private GameObject player;
	/// <summary>
	/// Condition penalty factor. Start first sets it to (20 - condition) * 0.01, floored at 0, so
	/// ShowStat can test it. It then adds 1 so the bars can use it as a multiplier: condition 5
	/// gives 0.15, then 1.15.
	/// </summary>
	private float conditionE;
	private RoomCenter roomCenter;
    void Start()
    {
		dataSet = GameObject.Find ("DataSet").GetComponent<DataSet> ();
		float upDef = 0f;
		float attackEf = 0f;
		float upSp = 0f;

		//roomCenter or playcenter.
		if (GameObject.Find ("RoomCenter")) {
			// Room path: the close button goes straight to RoomCenter, and playCenter and player
			// stay null, so later null checks select room behaviour.
			roomCenter = GameObject.Find ("RoomCenter").GetComponent<RoomCenter> ();
			transform.Find (gameObject.name + "_sub/button_closeCharacterInfoPanel").GetComponent<ButtonBasic> ().targetObj =
				GameObject.Find ("RoomCenter").gameObject;
		} else {
			playCenter = GameObject.Find ("PlayCenter").gameObject;
			// Play path: the close button targets this panel, so its own CloseWindow runs and can
			// restore the main UI.
			transform.Find (gameObject.name + "_sub/button_closeCharacterInfoPanel").GetComponent<ButtonBasic> ().targetObj =
				gameObject;
			player = GameObject.Find ("player").gameObject;
			// Only when no event point is active does opening the sheet start an event, hide the
			// main UI and halt the navigation agent on the spot.
			if (playCenter.GetComponent<PlayCenter> ().nowEventPoint == null) {
				playCenter.GetComponent<PlayCenter> ().HideMainUI ();
				playCenter.GetComponent<PlayCenter> ().EventStart ();
				playCenter.GetComponent<PlayCenter> ().movingCheck = false;
				player.GetComponent<Player_play> ().agent.destination = player.transform.position;
				player.GetComponent<Player_play> ().Animate ("idle", 0.1f);
			}
			// Pet bonuses exist only in the play path; in the room they stay 0.
			attackEf = player.GetComponent<Player_play> ().animalAttackEffect;
			upDef = player.GetComponent<Player_play> ().animalUpDef;
			upSp = player.GetComponent<Player_play> ().animalUpSpellPoint;
		}
		conditionE = (20f - dataSet.condition) * 0.01f;
		if (conditionE < 0f) {
			conditionE = 0f;
		}




		//stats
		transform.Find (gameObject.name + "_sub/stat_0").GetComponent<Text> ().text = ShowStat (36, dataSet.ReadStat(dataSet.spellPoint)+upSp);
		// MP, HP, luck, condition and fame are shown without the condition suffix; spell points,
		// attack, defence and agility use ShowStat.
		transform.Find (gameObject.name + "_sub/stat_1").GetComponent<Text> ().text = ShowStat_noneCondition (37, dataSet.ReadStat(dataSet.maxMP));
		transform.Find (gameObject.name + "_sub/stat_2").GetComponent<Text> ().text = ShowStat_noneCondition (38, dataSet.ReadStat(dataSet.maxHP));
		transform.Find (gameObject.name + "_sub/stat_3").GetComponent<Text> ().text = ShowStat (39, dataSet.ReadStat(dataSet.attackPoint) + attackEf);
		transform.Find (gameObject.name + "_sub/stat_4").GetComponent<Text> ().text = ShowStat (40, dataSet.ReadStat(dataSet.def) + upDef);
		transform.Find (gameObject.name + "_sub/stat_5").GetComponent<Text> ().text = ShowStat (41, dataSet.ReadStat(dataSet.agility));
		transform.Find (gameObject.name + "_sub/stat_6").GetComponent<Text> ().text = ShowStat_noneCondition (42, dataSet.ReadStat(dataSet.luck));
		transform.Find (gameObject.name + "_sub/stat_7").GetComponent<Text> ().text = ShowStat_noneCondition (43, dataSet.ReadStat(dataSet.condition));
		transform.Find (gameObject.name + "_sub/stat_8").GetComponent<Text> ().text = ShowStat_noneCondition (89, dataSet.ReadStat(dataSet.fame));
		// Must come after the ShowStat calls, which test conditionE > 0. From here on it is at
		// least 1.
		conditionE++;
		//stat_bar
		transform.Find (gameObject.name + "_sub/statBar_0").GetComponent<Slider> ().value = (dataSet.spellPoint+upSp) *conditionE/ 300f;
		transform.Find (gameObject.name + "_sub/statBar_1").GetComponent<Slider> ().value = dataSet.maxMP / 999f;
		transform.Find (gameObject.name + "_sub/statBar_2").GetComponent<Slider> ().value = dataSet.maxHP / 999f;
		transform.Find (gameObject.name + "_sub/statBar_3").GetComponent<Slider> ().value = (dataSet.attackPoint+attackEf)*conditionE/300f;
		transform.Find (gameObject.name + "_sub/statBar_4").GetComponent<Slider> ().value = (dataSet.def + upDef) *conditionE/ 120f;
		transform.Find (gameObject.name + "_sub/statBar_5").GetComponent<Slider> ().value = dataSet.agility *conditionE/90f;
		transform.Find (gameObject.name + "_sub/statBar_6").GetComponent<Slider> ().value = dataSet.luck / 100f;
		transform.Find (gameObject.name + "_sub/statBar_7").GetComponent<Slider> ().value = dataSet.condition / 100f;
		transform.Find (gameObject.name + "_sub/statBar_8").GetComponent<Slider> ().value = dataSet.fame/ 20f;
		transform.Find(gameObject.name + "_sub/nameText").GetComponent<Text> ().text =dataSet.readCharacterName("heroin");

		//questionButton
		for (int i = 0; i < 9; i++) {
			// Play path: each question button calls ShowStatInfoTextPaper on PlayCenter. Room path
			// changes only the target and keeps the button's existing functionName.
			if (playCenter) {
				transform.Find (gameObject.name + "_sub/qButton_" + i).GetComponent<ButtonBasic> ().targetObj = playCenter;
				transform.Find (gameObject.name + "_sub/qButton_" + i).GetComponent<ButtonBasic> ().functionName = "ShowStatInfoTextPaper";
			} else {
				transform.Find (gameObject.name + "_sub/qButton_" + i).GetComponent<ButtonBasic> ().targetObj = 
					GameObject.Find ("RoomCenter");
			}
			// Index 0–8 matches the stat_i row, so the receiver knows which stat was asked about.
			transform.Find (gameObject.name + "_sub/qButton_" + i).GetComponent<ButtonBasic> ().intMessage = i;
		}

		//equip_button
		for (int i = 0; i < 5; i++) {
			transform.Find (gameObject.name + "_sub/equip_" + i).GetComponent<ButtonBasic> ().targetObj=gameObject;
			transform.Find (gameObject.name + "_sub/equip_" + i).GetComponent<ButtonBasic> ().functionName ="ShowEquipInfo";
			// A slot holding "none" keeps the prefab's default image.
			if (dataSet.equipList [i] != "none") {
				transform.Find (gameObject.name + "_sub/equip_" + i+"/Image").GetComponent<Image> ().sprite =
					Resources.Load ("Item/itemSprite_" + dataSet.equipList [i], typeof(Sprite)) as Sprite;
			}
			transform.Find (gameObject.name + "_sub/equip_" + i).GetComponent<ButtonBasic> ().intMessage = i;
		}

	}




	/// <summary>
	/// Called through the equip buttons with the slot index 0–4. It opens a paper window first, so
	/// "paperText" and its close button exist before they are looked up.
	/// </summary>
	void ShowEquipInfo(int num){
		if (playCenter) {
			playCenter.GetComponent<PlayCenter> ().CreateWindow ("paperPanel");
		} else {
			roomCenter.CreateWindow ("paperPanel");
		}
		if(dataSet.equipList[num] =="none"){
			GameObject.Find ("paperText").GetComponent<Text>().text = dataSet.GetUIText (123);
		}else{
			// Looks up the item by id and asks for the name and explanation in the current
			// language. Index 0 is the name and index 1 the explanation, joined with a blank line.
			System.Collections.Generic.List<string> mList =dataSet.readXML (dataSet.itemListXML, 
				"id," + dataSet.equipList[num] + ",name_" + dataSet.language + ",explain_" + dataSet.language);
			GameObject.Find ("paperText").GetComponent<Text> ().text = mList[0]+'\n'+'\n'+mList[1];
		}
		// Sends the paper's close back to this panel, so the PlayCenter checks in CloseWindow run.
		GameObject.Find ("button_closePaperWindow").GetComponent<ButtonBasic> ().targetObj = gameObject;
		GameObject.Find ("button_closePaperWindow").GetComponent<ButtonBasic> ().functionName = "CloseWindow";

	}

	/// <summary>
	/// In play mode, pins the agent's destination to the current position and replays idle every
	/// frame, so the player cannot walk while the sheet is open.
	/// </summary>
	void Update(){
		if (player) {
			player.GetComponent<Player_play> ().agent.destination=player.transform.position;
			player.GetComponent<Player_play> ().Animate ("idle", 0.1f);
		}
	}


    void CloseWindow()
    {
		if (playCenter) {
			playCenter.GetComponent<PlayCenter> ().CloseWindow ();
			// The main UI returns, and eventing is cleared, only once no event point is active and
			// no panels remain open.
			if (playCenter.GetComponent<PlayCenter> ().nowEventPoint == null && playCenter.GetComponent<PlayCenter> ().panelList.Count == 0) {
				playCenter.GetComponent<PlayCenter> ().ShowMainUI ();
				playCenter.GetComponent<PlayCenter> ().eventing = false;
			}
		} else {
			roomCenter.CloseWindow ();
		}

    }

	/// <summary>
	/// Produces "label : value", adding " + " and readConStat(value) only while the pre-increment
	/// penalty factor is above 0, that is, when condition is below 20.
	/// </summary>
	string ShowStat(int uiTextNum,float svalue){
		string text;
		if (conditionE > 0) {
			text =dataSet.uiText_txt [uiTextNum]+" : " + svalue + " + " + dataSet.readConStat (svalue);
		} else {
			text =dataSet.uiText_txt [uiTextNum]+" : " + svalue;
		}

		return text;

	}
	string ShowStat_noneCondition(int uiTextNum,float svalue){

		string text = dataSet.uiText_txt [uiTextNum] + " : " + svalue ;

		return text;

	}
}
