/*
 * Drives the room's training UI. Start fills the health, mana and stat readouts from the shared
 * DataSet. DoSport opens a popup describing one sport and stores its XML row in sportInfo. DoIt
 * then charges costs through SetResult and starts the sport: sports 0, 2, 3, 4, 8 and 9 switch to
 * a field scene, while 1, 5, 6 and 7 play in the room. State passes between calls through
 * nowSportNum, sportInfo and maxTime, so DoSport must run before DoIt.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SportPanel : MonoBehaviour
{
		List <string> sportInfo = new List <string> ();
		DataSet dataSet;
		RoomCenter roomCenter;
		int nowSportNum;
		GameObject playerObj;
		float conditionE;
		float maxTime;
	
		void Start()
		{
				dataSet = GameObject.Find ("DataSet").GetComponent<DataSet>();
				roomCenter = GameObject.Find ("RoomCenter").GetComponent<RoomCenter>();
		
				transform.Find("sportsPanel_sub/button_closeSportPanel").GetComponent<ButtonBasic>().targetObj = GameObject.Find ("RoomCenter").gameObject;
        
                // Only buttons below dataSet.sportStep stay usable; with sportStep 3, buttons 0-2
                // remain and 3-9 are disabled.
                for (int i = dataSet.sportStep; i < 10; ++i) transform.Find("sportsPanel_sub/sportButton_" + i).GetComponent<Button>().interactable = false;
		
				playerObj = GameObject.Find ("player").gameObject;
		
				transform.GetChild (0).transform.Find("shpText").GetComponent<Text>().text = Mathf.Floor(dataSet.nowHp) + "/" + dataSet.maxHP;
				transform.GetChild (0).transform.Find("smpText").GetComponent<Text>().text = Mathf.Floor(dataSet.nowMp) + "/" + dataSet.maxMP;
				transform.GetChild (0).transform.Find("shpBar").GetComponent<Slider>().value = dataSet.nowHp /dataSet.maxHP ;
				transform.GetChild (0).transform.Find("smpBar").GetComponent<Slider>().value = dataSet.nowMp/dataSet.maxMP ;
		
				float vitalityWeight = 0;
				float strengthWeight = 0;
				float intelligenceWeight = 0;

				// A condition below 20 gives a bonus fraction of one percent per point, clamped at
				// zero: condition 5 gives 0.15, condition 25 gives 0.
				conditionE = (20 - dataSet.condition)*0.01f ;
				if (conditionE < 0) conditionE = 0;
		
				// ShowStat runs while conditionE is still the bare fraction, so it appends the
				// readConStat bonus only when that fraction is above zero.
				transform.Find(gameObject.name + "_sub/stat_0").GetComponent<Text>().text = ShowStat (36, dataSet.ReadStat(dataSet.spellPoint) + intelligenceWeight);
				transform.Find(gameObject.name + "_sub/stat_3").GetComponent<Text>().text = ShowStat (39, dataSet.ReadStat(dataSet.attackPoint) + strengthWeight);
				transform.Find(gameObject.name + "_sub/stat_4").GetComponent<Text>().text = ShowStat (40, dataSet.ReadStat(dataSet.def) + vitalityWeight);
				transform.Find(gameObject.name + "_sub/stat_5").GetComponent<Text>().text = ShowStat (41, dataSet.ReadStat(dataSet.agility));
		
				// From here on conditionE is a multiplier: 0.15 becomes 1.15, and zero becomes 1.
				conditionE++;
		
				// Each bar divides the scaled stat by its own cap; spellPoint 150 at multiplier
				// 1.15 gives 172.5 / 300 = 0.575.
				transform.Find(gameObject.name + "_sub/statBar_0").GetComponent<Slider>().value = (dataSet.spellPoint + intelligenceWeight) * conditionE / 300;
				transform.Find(gameObject.name + "_sub/statBar_3").GetComponent<Slider>().value = (dataSet.attackPoint + strengthWeight) * conditionE /300;
				transform.Find(gameObject.name + "_sub/statBar_4").GetComponent<Slider>().value = (dataSet.def + vitalityWeight) * conditionE/ 120;
				transform.Find(gameObject.name + "_sub/statBar_5").GetComponent<Slider>().value = dataSet.agility * conditionE/ 90;
				
		}
		
		/// <summary>
		/// Builds "label : value" from uiText_txt[uiTextNum], adding " + bonus" from readConStat
		/// only while conditionE is positive.
		/// </summary>
		string ShowStat(int uiTextNum, float svalue)
		{
				string message;
				if (conditionE > 0)
						message= dataSet.uiText_txt [uiTextNum] + " : " +svalue + " + " + dataSet.readConStat(svalue);
				else 
						message= dataSet.uiText_txt [uiTextNum] + " : " +svalue;
	
				return message;
		}
		
		/// <summary>
		/// Opens the confirmation popup for sport i and prepares nowSportNum and sportInfo for
		/// DoIt. It relies on CreateWindow leaving the new popup in roomCenter.nowPanel, since
		/// every lookup below goes through it.
		/// </summary>
		void DoSport(int i)
		{
				nowSportNum = i;
				roomCenter.CreateWindow("sportPopWindow");
				roomCenter.nowPanel.transform.Find("sportPopWindow_sub/button_closeSportPop").GetComponent<ButtonBasic>().targetObj = GameObject.Find ("RoomCenter").gameObject;
				roomCenter.nowPanel.transform.Find("sportPopWindow_sub/sportNameText").GetComponent<Text>().text= dataSet.GetUIText(45+nowSportNum);
				roomCenter.nowPanel.transform.Find("sportPopWindow_sub/sportImage").GetComponent<Image>().sprite = GameObject.Find("sportButton_"+nowSportNum+"/Image").GetComponent<Image>().sprite;
				roomCenter.nowPanel.transform.Find("sportPopWindow_sub/button_doIt").GetComponent<ButtonBasic>().targetObj = gameObject;
		
				// sportInfo holds the nine fields listed after the num filter, in this order:
				// needHp, needMp, needTime, hp, mp, spellPoint, attackPoint, agility, def. A "-"
				// marks a field the sport lacks.
				sportInfo = dataSet.readXML (dataSet.sportsListXML, "num,"+nowSportNum+",needHp,needMp,needTime,hp,mp,spellPoint,attackPoint,agility,def");
		
				string effectText= string.Empty;
				dataSet.sportModeInfoText= string.Empty;

				// Costs are fractions of the maximum, floored: maxHP 120 with needHp 0.25 shows
				// 30, the same amount SetResult later deducts.
				if (sportInfo[0] != "-") effectText = dataSet.GetUIText(55) + " " +Mathf.Floor(dataSet.maxHP *float.Parse(sportInfo[0])) ;
				if (sportInfo[1] != "-") 
				{
				string enter=string.Empty;
				// A line break is added only if an HP line came first, so an MP-only cost starts
				// on the first line.
				if (effectText.Length > 0) enter="\n";
				effectText = effectText +enter+ dataSet.GetUIText(56) + " " + Mathf.Floor(dataSet.maxMP *float.Parse(sportInfo[1])) ;
				}
				if (sportInfo[2] != "-")  effectText = effectText +"\n"+ dataSet.GetUIText(57).Replace("=[]",sportInfo[2]);
				// A blank line always separates the cost and time lines from the gain lines below.
				effectText += "\n";
				if (sportInfo[3] != "-") 
				{
						effectText = effectText +"\n"+ dataSet.GetUIText(58).Replace("=[]",sportInfo[3]);
						// sportModeInfoText starts with this first gain and collects later gains
						// as a comma-separated summary, while effectText lists them one per line.
						dataSet.sportModeInfoText = dataSet.GetUIText(58).Replace("=[]",sportInfo[3]);
				}
				// comma stays empty until sportModeInfoText has content, so the first gain is
				// never preceded by ", "; it is rechecked before each later gain.
				string comma=string.Empty;
				if (dataSet.sportModeInfoText.Length > 0) comma =", ";
				if (sportInfo[4] != "-") 
				{
						effectText = effectText +"\n"+dataSet.GetUIText(59).Replace("=[]",sportInfo[4]);
						dataSet.sportModeInfoText = dataSet.sportModeInfoText+comma+  dataSet.GetUIText(59).Replace("=[]",sportInfo[4]);
				}
				if (dataSet.sportModeInfoText.Length > 0) comma =", ";
				if (sportInfo[5] != "-") 
				{
						effectText = effectText +"\n"+ dataSet.GetUIText(60).Replace("=[]",sportInfo[5]);
						dataSet.sportModeInfoText = dataSet.sportModeInfoText+comma+  dataSet.GetUIText(60).Replace("=[]",sportInfo[5]);
				}
				if (dataSet.sportModeInfoText.Length > 0) comma =", ";
				if (sportInfo[6] != "-") 
				{
						effectText = effectText +"\n"+dataSet.GetUIText(61).Replace("=[]",sportInfo[6]);
						dataSet.sportModeInfoText = dataSet.sportModeInfoText+comma+  dataSet.GetUIText(61).Replace("=[]",sportInfo[6]);
				}
				if (dataSet.sportModeInfoText.Length > 0) comma =", ";
				if (sportInfo[7] != "-")
				{
						effectText = effectText +"\n"+ dataSet.GetUIText(62).Replace("=[]",sportInfo[7]);
						dataSet.sportModeInfoText = dataSet.sportModeInfoText+comma+  dataSet.GetUIText(62).Replace("=[]",sportInfo[7]);
				}
				if (dataSet.sportModeInfoText.Length > 0) comma =", ";
				if (sportInfo[8] != "-")
				{
						effectText = effectText +"\n"+ dataSet.GetUIText(63).Replace("=[]",sportInfo[8]);
						dataSet.sportModeInfoText = dataSet.sportModeInfoText+comma+  dataSet.GetUIText(63).Replace("=[]",sportInfo[8]);
				}

				roomCenter.nowPanel.transform.Find("sportPopWindow_sub/effectText").GetComponent<Text>().text = effectText;
		
		}
		
		void ShowProgressBar()
		{
				if (dataSet.fieldSportMode == false)
				{
						GameObject thirstPanel =  Instantiate(Resources.Load("UIPanel/sportProgressPanel") as GameObject, transform.position, Quaternion.identity) as GameObject;
						thirstPanel.transform.SetParent(GameObject.Find ("Canvas").transform);
						// The scale grows with Screen.height/392; on a 784-pixel-tall screen the
						// panel's scale doubles.
						thirstPanel.GetComponent<RectTransform>().transform.localScale = thirstPanel.GetComponent<RectTransform>().transform.localScale *Screen.height/392;
					
						thirstPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);
						thirstPanel.name="sportProgressPanel" ;
				
						thirstPanel.GetComponent<SportProgressPanel>().maxTimes = maxTime;
						thirstPanel.GetComponent<SportProgressPanel>().sprt = dataSet.sportIcon;

				}

				
		}
		
		/// <summary>
		/// Runs when the player confirms the popup. SetResult has already charged costs and applied
		/// gains before any sport starts. On failure nothing changes, and a sigh talk window shows
		/// for two seconds.
		/// </summary>
		void DoIt()
		{
				if (SetResult() == true)
				{
						roomCenter.CloseWindow();

						// The progress panel is deferred 0.1 s so it runs after this method
						// finishes, once sportIcon, fieldSportMode and maxTime below have been set
						// for this sport.
						Invoke ("ShowProgressBar", 0.1f);
						
						dataSet.sportIcon = GameObject.Find("sportButton_"+nowSportNum+"/Image").GetComponent<Image>().sprite;
						dataSet.sportMode =  nowSportNum;
				

						switch (nowSportNum)
						{
						// Field sports record the sport in sportMode, set fieldSportMode so
						// ShowProgressBar does nothing, and fade to the Field_forest_1 scene.
						case 0:
								dataSet.sportMode = nowSportNum;
								dataSet.fieldSportMode = true;
								roomCenter.OpenBlackPanel("Field_forest_1");
								break;
						case 1:
								// In-room sports play an animation for maxTime and mark RoomCenter
								// as busy through eventing. They close windows now and again 0.2 s
								// later through this panel's CloseWindow.
								roomCenter.FaceToNormal();
								playerObj.GetComponent<Animator>().Play ("pushUp");
								maxTime = 5;
								roomCenter.DoSport(nowSportNum, maxTime);
								roomCenter.eventing = true;
								roomCenter.CloseWindow();
								Invoke ("CloseWindow", 0.2f);
								roomCenter.ShowMiniTalkBox(playerObj, dataSet.fieldEventTalk_txt[2]);
								break;
						case 2:
								dataSet.fieldSportMode = true;
								dataSet.sportMode = nowSportNum;
								roomCenter.OpenBlackPanel("Field_forest_1");
								break;
						case 3:
								dataSet.fieldSportMode = true;
								dataSet.sportMode = nowSportNum;
								roomCenter.OpenBlackPanel("Field_forest_1");
								break;
						case 4:
								dataSet.fieldSportMode = true;
								dataSet.sportMode = nowSportNum;
								roomCenter.OpenBlackPanel("Field_forest_1");
								break;
						case 5:
								playerObj.GetComponent<Animator>().Play ("meditation");
								maxTime = 5;
								roomCenter.DoSport(nowSportNum, maxTime);
								roomCenter.eventing = true;
								roomCenter.CloseWindow();
								Invoke ("CloseWindow", 0.2f);
								roomCenter.SetFace("eyeClose");
								roomCenter.ShowMiniTalkBox(playerObj, dataSet.fieldEventTalk_txt[99]);
								break;
						case 6:
								roomCenter.ShowMiniTalkBox(playerObj, dataSet.fieldEventTalk_txt[138]);
								roomCenter.FaceToNormal();
								playerObj.GetComponent<Animator>().Play ("read");	
								GameObject book = Instantiate(Resources.Load("Effect/bookObj") as GameObject, GameObject.Find ("bookPoint").transform.position, Quaternion.Euler (87f, -139.5f, -180f)) as GameObject;
								book.name = "sportObj_book";
								maxTime = 6;
								roomCenter.DoSport(nowSportNum, maxTime);
								roomCenter.eventing = true;
								roomCenter.CloseWindow();
								Invoke ("CloseWindow", 0.2f);
								break;
						case 7:
								roomCenter.CameraMove(3);
								roomCenter.FaceToNormal();
								roomCenter.ShowMiniTalkBox (GameObject.Find ("head").gameObject, dataSet.fieldEventTalk_txt[53]);
								playerObj.GetComponent<Animator>().Play ("cooking");	
								playerObj.transform.rotation = Quaternion.Euler(new Vector3(0,180f,0));
								// The NavMeshAgent is disabled before the player is placed at
								// potPoint4, so the agent doesn't move the position that is set
								// directly on the transform.
								playerObj.GetComponent<NavMeshAgent>().enabled = false;
								playerObj.transform.position = GameObject.Find ("potPoint4").transform.position;
								maxTime = 7;
								roomCenter.DoSport(nowSportNum, maxTime);
								roomCenter.eventing = true;
								roomCenter.CloseWindow();
								Invoke ("CloseWindow", 0.2f);
								break;
						case 8:
								dataSet.fieldSportMode = true;
								dataSet.sportMode = nowSportNum;
								roomCenter.OpenBlackPanel("Field_forest_1");
								break;
						case 9:
								dataSet.fieldSportMode = true;
								dataSet.sportMode = nowSportNum;
								roomCenter.OpenBlackPanel("Field_forest_1");
								break;
						}		
				}
				else
				{
						roomCenter.ShowTalkWindow(dataSet.fieldEventTalk_txt[30],"heroin_sigh");
						Invoke ("CloseTalkWindow", 2);
				}
		}
		
		/// <summary>
		/// Invoke needs a method on this component, so these wrappers forward the delayed calls to
		/// RoomCenter.
		/// </summary>
		void CloseWindow()
		{
				roomCenter.CloseWindow();
		}
		
		void CloseTalkWindow()
		{
				roomCenter.CloseTalkWindow();
		}
		
		/// <summary>
		/// Checks and charges health, then mana, then applies time and stat gains. If mana is
		/// short, health already taken is given back.
		/// </summary>
		bool SetResult()
		{
				// Precondition: DoSport has filled sportInfo with nine entries. A cost equal to
				// the current value passes (>=): nowHp 30 against a cost of 30 leaves 0.
				bool enough = true;
				if (sportInfo[0] != "-")
				{
						if (dataSet.nowHp >= Mathf.Floor(dataSet.maxHP * float.Parse(sportInfo[0])))
						{
								dataSet.nowHp -= Mathf.Floor(dataSet.maxHP * float.Parse(sportInfo[0]));
						}
						else { enough = false; }
				}
				// MP is checked only if HP passed. If MP falls short, the HP taken above is added
				// back, so a failed attempt leaves both values as they were.
				if (sportInfo[1] != "-" && enough)
				{
						if (dataSet.nowMp >= Mathf.Floor(dataSet.maxMP * float.Parse(sportInfo[1])))
						{
								dataSet.nowMp -= Mathf.Floor(dataSet.maxMP * float.Parse(sportInfo[1]));
						}
						else { enough = false; if (sportInfo[0] != "-") dataSet.nowHp += Mathf.Floor(dataSet.maxHP * float.Parse(sportInfo[0])); }
				}
		
				if (enough == true)
				{
						// Gains apply only on success. needTime advances the world clock, and the
						// other fields add raw values to the maxima and stats; raising maxHP
						// doesn't raise nowHp.
						if (sportInfo[2] != "-") dataSet.AddWorldTime(int.Parse(sportInfo[2]));
						if (sportInfo[3] != "-") dataSet.maxHP += float.Parse(sportInfo[3]);
						if (sportInfo[4] != "-") dataSet.maxMP += float.Parse(sportInfo[4]);
						if (sportInfo[5] != "-") dataSet.spellPoint += float.Parse(sportInfo[5]);
						if (sportInfo[6] != "-") dataSet.attackPoint += float.Parse(sportInfo[6]);
						if (sportInfo[7] != "-") dataSet.agility += float.Parse(sportInfo[7]);
						if (sportInfo[8] != "-") dataSet.def += float.Parse(sportInfo[8]);
				}
				return enough;
		}

}
