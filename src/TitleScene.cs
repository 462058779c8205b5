/*
 * Sets up the title screen and handles its menu actions. Start spawns and poses the heroine model
 * chosen by the heroinBody preference, resets audio and scales the corner UI panels to screen
 * height. The remaining methods open windows or scenes through RoomCenter. StartGame, OpenDiary
 * and Continue act only when the vChecking preference is nonzero.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitleScene : MonoBehaviour
{
		RoomCenter roomCenter;
		DataSet dataSet;
	
		void Start()
		{
				int selectedBody = PlayerPrefs.GetInt("heroinBody");
				GameObject playerObj = null;
				// heroinBody 0 uses fieldPlayer and any value from 1 up uses fieldPlayer2; value 2
				// also gets the light effects and pink tint below.
				if (selectedBody == 0)
						playerObj = Instantiate(Resources.Load("Play/fieldPlayer") as GameObject, GameObject.Find ("startCharacterPoint").transform.position, Quaternion.Euler(new Vector3(0,180,0))) as GameObject;
				else if (selectedBody >= 1)
						playerObj = Instantiate(Resources.Load("Play/fieldPlayer2") as GameObject, GameObject.Find ("startCharacterPoint").transform.position, Quaternion.Euler(new Vector3(0,180,0))) as GameObject;
		
				// The spawned field character is made static for display: its NavMeshAgent is off,
				// it is scaled sevenfold, and its camera and smog children are destroyed.
				playerObj.GetComponent<NavMeshAgent>().enabled = false;
				playerObj.transform.localScale *= 7;
				playerObj.transform.rotation = Quaternion.Euler(new Vector3(347.5f, 220.5f, 0));
		
				if (selectedBody == 2)
				{
						GameObject.Find ("lightCircle2").GetComponent<ParticleSystem>().Play();
						GameObject.Find ("lightShadow2").GetComponent<Projector>().enabled = true;
						GameObject.Find ("lightSpirit2").GetComponent<ParticleSystem>().Play();
						playerObj.transform.Find("body").renderer.material.color = new Color(1, 0.65f, 0.65f, 1);
						playerObj.transform.Find("robe").renderer.material.color = new Color(1, 0.68f, 0.72f, 1);
						playerObj.transform.Find("head").renderer.material.color = new Color(1, 0.85f, 0.72f, 1);
						playerObj.transform.Find("skirt").renderer.material.color = new Color(1, 0.68f, 0.72f, 1);
						playerObj.transform.Find("hat").renderer.material.color = new Color(1, 0.68f, 0.72f, 1);
						playerObj.transform.Find("hair").renderer.material.color = new Color(1, 0.85f, 0.72f, 1);
				}
				else
				{
						playerObj.transform.Find("body").renderer.material.color = new Color(1, 1, 1, 1);
						playerObj.transform.Find("robe").renderer.material.color = new Color(1, 1, 1, 1);
						playerObj.transform.Find("head").renderer.material.color = new Color(1, 1, 1, 1);
						playerObj.transform.Find("skirt").renderer.material.color = new Color(1, 1, 1, 1);
						playerObj.transform.Find("hat").renderer.material.color = new Color(1, 1, 1, 1);
						playerObj.transform.Find("hair").renderer.material.color = new Color(1, 1, 1, 1);
				}
		
				Destroy(playerObj.transform.Find ("mainCamera").gameObject);
				Destroy(playerObj.transform.Find ("smog").gameObject);
				playerObj.GetComponent<Animator>().Play ("sitting_1");
		
				roomCenter = GameObject.Find ("RoomCenter").GetComponent<RoomCenter>();
				dataSet = GameObject.Find ("DataSet").GetComponent<DataSet>();
				dataSet.audio.volume = 1f;
				dataSet.StopSound();
		
				// Screen.height/392f is float division, so a 1080-pixel-tall screen scales each
				// panel by about 2.76.
				GameObject.Find ("RightDown/Panel").transform.localScale *= Screen.height/392f;
				GameObject.Find ("LeftUp/Panel").transform.localScale *= Screen.height/392f;
				GameObject.Find ("LeftDown/Panel").transform.localScale *= Screen.height/392f;
				GameObject.Find ("RightDown2/Panel").transform.localScale *= Screen.height/392f;
		}
	
		void Update()
		{
				// Escape opens the quit question only when no RoomCenter panel is open, so the
				// question doesn't stack over an open window.
				if (roomCenter.panelList.Count == 0 && Input.GetKeyDown(KeyCode.Escape))
				{
						roomCenter.CreateQuestionPanel(GameObject.Find ("RoomCenter").gameObject, "CloseGame", 92);
				}
		}
		
		void StartGame()
		{
				if (PlayerPrefs.GetInt("vChecking") == 0)
				{
				}
				else roomCenter.OpenBlackPanel("Prologue");
		}

		void OpenDiary()
		{
				if (PlayerPrefs.GetInt("vChecking") == 0)
				{
				}
				else 
				{
						roomCenter.CreateWindow("diaryPanel");
						roomCenter.nowPanel.GetComponent<DiaryPanel>().loading = true;
				}
		}
		/// <summary>
		/// Reuses the diary window, disabling its DiaryPanel and adding an EndingPanel component by
		/// name in its place.
		/// </summary>
		void OpenEndingPanel()
		{
				roomCenter.CreateWindow("diaryPanel");
				roomCenter.nowPanel.GetComponent<DiaryPanel>().enabled = false;
		
				roomCenter.nowPanel.AddComponent("EndingPanel");
		}
		void Continue()
		{
				if (PlayerPrefs.GetInt("vChecking") == 0)
				{
				}
				else 
				{
						// A stored string longer than 10 characters counts as a save. The text
						// before the first '|' is split on ',' and its third field names the scene
						// to open; a header "a,b,Room|..." opens Room.
						string tempLoad = PlayerPrefs.GetString("saveData_657");
						if (tempLoad.Length > 10)
						{
								// titleMode is cleared and instSaveDataName is set before the
								// scene change.
								dataSet.titleMode = false;
								var b = tempLoad.Split ('|')[0].Split(',');
								dataSet.instSaveDataName = "saveData_657";
								roomCenter.OpenBlackPanel(b[2]);
						}
						else
						{
								roomCenter.ShowInfoPopWindow(95);
						}
				}
		}

		void ShowCredit()
		{
				roomCenter.CreateWindow("creditPanel");
				GameObject.Find ("button_closeCreditWindow").GetComponent<ButtonBasic>().targetObj = GameObject.Find ("RoomCenter").gameObject;
		}
		void ShowUpdatePanel()
		{
				// Passes this object and the method name GoToMarcketPage to the question panel, as
				// Update does with RoomCenter and CloseGame.
				roomCenter.CreateQuestionPanel(gameObject, "GoToMarcketPage", 119);
		}
		void GoToMarcketPage()
		{
				// Opens a store page by language. For "kr", one of two pages is chosen by a
				// DataSet flag; otherwise the listing id ends with the language code.
				if (dataSet.language == "kr")
				{
						if (dataSet.naverMode == false)
								Application.OpenURL ("market://details?id=com.selnovia.witchspring");
						else 
								Application.OpenURL ("http://m.nstore.naver.com/appstore/web/detail.nhn?productNo=1889292&sr=ms");
		
				}
				else
						Application.OpenURL ("market://details?id=com.selnovia.witchspring_lan_" + dataSet.language);
		}
}
