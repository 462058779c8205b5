/*
 * Shows one button per save slot in a scrollable list, and saves, loads or deletes those slots
 * through question panels. Start finds the shared DataSet and whichever of RoomCenter or
 * PlayCenter exists in the scene. ShowIt then builds the buttons from the PlayerPrefs keys
 * saveData_N and customSaveName_N. Choosing a slot goes to SaveNow or DeleteSave, which store the
 * index in a field and open a confirmation panel. That panel's callback, SaveItFinal or
 * DeleteSaveFinal, reads the field back. The loading flag picks save or load behaviour throughout,
 * and ShowList rebuilds the list after any change.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class DiaryPanel : MonoBehaviour
{

	DataSet dataSet;

	/// <summary>
	/// Position of the top slot; each later slot sits 40 units lower.
	/// </summary>
	Vector2 iniPos;
	GameObject contentsPanel;

	/// <summary>
	/// Start sets only one of these two, depending on whether a RoomCenter object exists, and every
	/// later branch repeats that same check.
	/// </summary>
	RoomCenter roomCenter;
	PlayCenter playCenter;

	List<GameObject> buttonList = new List<GameObject>();

	/// <summary>
	/// True means choosing a slot loads it; false means the game is saved into it.
	/// </summary>
	public bool loading;
	
	private Text infoText;
	private Image backImage;
	
	/// <summary>
	/// Slot chosen in SaveNow, read back by SaveItFinal once the player confirms.
	/// </summary>
	private int nowLine;
	
	private bool setting;
	
	/// <summary>
	/// Slot chosen in DeleteSave and kept until DeleteSaveFinal runs.
	/// </summary>
	private int deleteTargetNum;
	
	private int plusCount;

	// Use this for initialization
	void Start ()
	{
		this.dataSet = GameObject.Find ("DataSet").GetComponent<DataSet> ();
		
		this.contentsPanel = GameObject.Find ("rectPanel").gameObject;
		
		if (GameObject.Find ("RoomCenter")) {
			this.roomCenter = GameObject.Find ("RoomCenter").GetComponent<RoomCenter> ();
			GameObject.Find ("button_closeDiaryPanel").GetComponent<ButtonBasic> ().targetObj = GameObject.Find ("RoomCenter").gameObject;
		} else {
			this.playCenter = GameObject.Find ("PlayCenter").GetComponent<PlayCenter> ();
			GameObject.Find ("button_closeDiaryPanel").GetComponent<ButtonBasic> ().targetObj = GameObject.Find ("PlayCenter").gameObject;
		}
		
		// Centres the column of slots: with maxDiaryCount 10 this is 10 * 45 * 0.5 - 35 = 190, so
		// slot i lands at y = 190 - 40i.
		this.iniPos = new Vector2 (0, this.dataSet.maxDiaryCount * 45 * 0.5f - 35f);
		
		this.infoText = GameObject.Find ("infoText_diary").GetComponent<Text> ();
		
		this.backImage = GameObject.Find ("diaryBackImage").GetComponent<Image> ();
		
		GameObject.Find ("Image_diaryPaper").GetComponent <ButtonBasic> ().targetObj = this.gameObject;
		
		// CheckMode writes to infoText and backImage, so it must run after both are found.
		this.CheckMode ();
		
		this.ShowIt ();
	
	}
	
	void LateUpdate ()
	{
		if (!this.setting) {
			this.setting = true;
		}
	}
	
	void ShowList ()
	{
		// ShowIt appends without clearing, so the old buttons must be destroyed and the list
		// emptied first, or every slot would appear twice.
		for (int i=0; i<this.buttonList.Count; i++) {
			Destroy (this.buttonList [i]);
		}
		
		this.buttonList.Clear ();
		
		this.ShowIt ();
	}
	
	void CountPlus ()
	{
		this.plusCount++;
		
		// Takes more than 12 calls, and the scene load is skipped when an EndingPanel is on the
		// same object.
		if (this.plusCount > 12) {
			if (this.gameObject.GetComponent<EndingPanel> () == null) {
				Application.LoadLevel ("SaveTestScene");
			}
		}
	}
	
	void ShowIt ()
	{
		for (int i=0; i<this.dataSet.maxDiaryCount; i++) {
			GameObject newButton = (GameObject)Instantiate (Resources.Load ("UIPanel/Buttons/button_diary") as GameObject, this.iniPos, Quaternion.identity);
			
			newButton.GetComponent<ButtonBasic> ().targetObj = this.gameObject;
			
			// The slot index, the same number that SaveNow and DeleteSave take.
			newButton.GetComponent<ButtonBasic> ().intMessage = i;
			
			newButton.GetComponent<ButtonBasic> ().multiValues = true;
			
			// Scales with screen height: at a height of 784 the factor is 784 * 0.93 / 392 = 1.86.
			newButton.transform.localScale *= Screen.height * 0.93f / 392f;
			
			newButton.transform.SetParent (this.contentsPanel.transform);
			
			this.buttonList.Add (newButton);
			
			// HasKey alone is not enough, because DeleteSaveFinal leaves an empty string under the
			// key, and this length test treats that as an empty slot.
			if (PlayerPrefs.HasKey ("saveData_" + i) && PlayerPrefs.GetString ("saveData_" + i).Length > 0) {
				
				// Only the part before the first '|' is used, split into comma-separated fields.
				string[] tempString = PlayerPrefs.GetString ("saveData_" + i).Split ('|') [0].Split (new char[]{','});
			
				// With fewer than three fields the prefab's own text stays, but the delete button
				// is still wired.
				if (tempString.Length > 2) {
					if (tempString.Length < 4) {
						// With three fields, field 0 counts hours, so 50 shows day 2. Field 1 is
						// shown as the hour, and readCharacterName turns field 2 into a name.
						newButton.transform.Find ("Text").GetComponent<Text> ().text = "[" + (i + 1) + "] " + this.dataSet.uiText_txt [80].Replace ("#day", Mathf.Floor (int.Parse (tempString [0]) / 24).ToString ()) + "/" + tempString [1] + ":00" + "/" + this.dataSet.readCharacterName (tempString [2]);
					} else {
						// Four or more fields mark a custom-named save. The name is Base64-encoded
						// UTF-8 text stored under customSaveName_N, and a closing color tag ends
						// the line.
						newButton.transform.Find ("Text").GetComponent<Text> ().text = this.dataSet.GetUIText (174) + "[" + (i + 1) + "] " + this.dataSet.uiText_txt [80].Replace ("#day", Mathf.Floor (int.Parse (tempString [0]) / 24).ToString ()) + "/" + tempString [1] + ":00" + "/" + System.Text.Encoding.UTF8.GetString (System.Convert.FromBase64String (PlayerPrefs.GetString ("customSaveName_" + i))) + "</color>";
					}
				}
				
				newButton.transform.Find ("button_delete").GetComponent<ButtonBasic> ().targetObj = this.gameObject;
				
				newButton.transform.Find ("button_delete").GetComponent<ButtonBasic> ().intMessage = i;		
			} else {
				newButton.transform.Find ("Text").GetComponent<Text> ().text = this.dataSet.uiText_txt [79];
				
				// An empty slot has nothing to delete, so its delete button is disabled.
				newButton.transform.Find ("button_delete").GetComponent<Button> ().interactable = false;
			}
			
			newButton.GetComponent<RectTransform> ().anchoredPosition = iniPos + new Vector2 (0f, -40f * i);
			
			newButton.name = "diaryButton_" + i;
			
		}
		
		// Content height is 45 per slot while buttons step by 40. Shifting down by half the height
		// starts the view at the top; with 10 slots that is a height of 450 and an offset of -225.
		this.contentsPanel.GetComponent<RectTransform> ().sizeDelta = new Vector2 (0, this.dataSet.maxDiaryCount * 45);
		
		this.contentsPanel.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, - this.contentsPanel.GetComponent<RectTransform> ().sizeDelta.y * 0.5f);
	
	}
	
	void DeleteSave (int num)
	{
		this.dataSet.PlaySound ("pop_0");
		
		this.deleteTargetNum = num;
		
		if (GameObject.Find ("RoomCenter")) {
			this.roomCenter.CreateQuestionPanel (this.gameObject, "DeleteSaveFinal", 100);
		} else {
			this.playCenter.CreateQuestionPanel (this.gameObject, "DeleteSaveFinal", 100);
			// A response type of -1 makes QuestionPanel ask PlayCenter to close the window.
			GameObject.Find ("questionPanel").GetComponent<QuestionPanel> ().playCenterResponseType = -1;
		}
		
		// The question text holds a #num placeholder shown 1-based, so slot 0 appears as 1.
		GameObject.Find ("questionPanel_sub/questionText").GetComponent<Text> ().text = GameObject.Find ("questionPanel_sub/questionText").GetComponent<Text> ().text.Replace ("#num", (this.deleteTargetNum + 1).ToString ());
		
	}
	
	void DeleteSaveFinal ()
	{
		// The keys are emptied, not removed; ShowIt and SaveNow treat an empty string as no save.
		PlayerPrefs.SetString ("saveData_" + this.deleteTargetNum, string.Empty);
		
		PlayerPrefs.SetString ("customSaveName_" + this.deleteTargetNum, string.Empty);
		
		if (GameObject.Find ("RoomCenter")) {
			this.roomCenter.ShowInfoPopWindow (99);
		} else {
			this.playCenter.ShowInfoPopWindow (99);
		}
		
		this.ShowList ();
	}
	
	void SaveNow (int num)
	{
		this.nowLine = num;
		
		// Saving always asks for confirmation, even when the slot is empty.
		if (!this.loading) {
			if (GameObject.Find ("RoomCenter")) {
				this.roomCenter.CreateQuestionPanel (this.gameObject, "SaveItFinal", 35);
			} else {
				this.playCenter.CreateQuestionPanel (this.gameObject, "SaveItFinal", 35);
				GameObject.Find ("questionPanel").GetComponent<QuestionPanel> ().playCenterResponseType = -1;
			}
			GameObject.Find ("questionPanel_sub/questionText").GetComponent<Text> ().text = GameObject.Find ("questionPanel_sub/questionText").GetComponent<Text> ().text.Replace ("#num", (this.nowLine + 1).ToString ());
		} else {
			if (PlayerPrefs.HasKey ("saveData_" + this.nowLine) && PlayerPrefs.GetString ("saveData_" + this.nowLine).Length > 0) {
				if (GameObject.Find ("RoomCenter")) {
					// In title mode the RoomCenter path uses a different question text.
					if (!this.dataSet.titleMode) {
						this.roomCenter.CreateQuestionPanel (this.gameObject, "SaveItFinal", 36);
					} else {
						this.roomCenter.CreateQuestionPanel (this.gameObject, "SaveItFinal", 49);
					}
				} else {
					this.playCenter.CreateQuestionPanel (this.gameObject, "SaveItFinal", 36);
					GameObject.Find ("questionPanel").GetComponent<QuestionPanel> ().playCenterResponseType = -1;
				}
				// The title input is removed in load mode; the load branch of SaveItFinal does not
				// read it.
				Destroy (GameObject.Find ("diaryTitleText").gameObject);
				GameObject.Find ("questionPanel_sub/questionText").GetComponent<Text> ().text = GameObject.Find ("questionPanel_sub/questionText").GetComponent<Text> ().text.Replace ("#num", (this.nowLine + 1).ToString ());
			} else {
				// Trying to load an empty or missing slot only shows an info pop.
				if (GameObject.Find ("RoomCenter")) {
					this.roomCenter.ShowInfoPopWindow (50);
				} else {
					this.playCenter.ShowInfoPopWindow (50);
				}
			}
		}
	}
	
	void SaveItFinal ()
	{
		if (!this.loading) {
			
			// Reads the typed title; an empty title clears customSaveName so no custom name is
			// kept.
			string tempString = GameObject.Find ("diaryTitleText").transform.Find ("Text").GetComponent<Text> ().text;
			
			if (tempString.Length > 0) {
				this.dataSet.customSaveName = tempString;
			} else {
				this.dataSet.customSaveName = string.Empty;
			}
			
			// DataSet.SaveNow writes the slot before ShowList rereads PlayerPrefs, so the new
			// entry shows at once.
			this.dataSet.SaveNow (this.nowLine);
			
			this.ShowList ();
			
			if (GameObject.Find ("RoomCenter")) {
				this.roomCenter.ShowInfoPopWindow (33);
			} else {
				this.playCenter.ShowInfoPopWindow (33);
			}
			
			// ShowInfoPopWindow runs first so that infoPopText exists to receive the slot number.
			GameObject.Find ("infoPopText").GetComponent<Text> ().text = GameObject.Find ("infoPopText").GetComponent<Text> ().text.Replace ("#num", (this.nowLine + 1).ToString ());
		} else {
			if (GameObject.Find ("RoomCenter")) {
				// Title mode is left only on the RoomCenter path.
				this.dataSet.titleMode = false;
				this.roomCenter.ShowInfoPopWindow (34);
			} else {
				this.playCenter.ShowInfoPopWindow (34);
			}
			GameObject.Find ("infoPopText").GetComponent<Text> ().text = GameObject.Find ("infoPopText").GetComponent<Text> ().text.Replace ("#num", (this.nowLine + 1).ToString ());
			
			string[] tempString = PlayerPrefs.GetString ("saveData_" + this.nowLine).Split ('|') [0].Split (new char[]{','});
			
			// Records which save key is being loaded before the scene changes.
			this.dataSet.instSaveDataName = "saveData_" + this.nowLine;
			
			// tempString[2] names the scene to open.
			if (GameObject.Find ("RoomCenter")) {
				this.roomCenter.OpenBlackPanel (tempString [2]);
			} else {
				this.playCenter.MoveToScene (tempString [2]);
			}
		}
	
	}
	
	void ChangeMode ()
	{
		// Switching to save mode shows pop 34 and switching to load mode shows pop 33; CheckMode
		// then updates the label and tint.
		if (this.loading) {
			this.loading = false;
			if (GameObject.Find ("RoomCenter")) {
				this.roomCenter.ShowInfoPopWindow (34);
			} else {
				this.playCenter.ShowInfoPopWindow (34);
			}
		} else {
			this.loading = true;
			if (GameObject.Find ("RoomCenter")) {
				this.roomCenter.ShowInfoPopWindow (33);
			} else {
				this.playCenter.ShowInfoPopWindow (33);
			}
		}
		
		this.CheckMode ();
	}
	
	void CheckMode ()
	{
		// Load mode uses a plain white background, and save mode a light blue tint.
		if (this.loading) {
			this.infoText.text = this.dataSet.GetUIText (78);
			
			this.backImage.color = new Color (1f, 1f, 1f, 1f);
		} else {
			this.infoText.text = this.dataSet.GetUIText (77);
			
			this.backImage.color = new Color (0.7f, 0.9f, 1f, 1f);
		}
	}
}
