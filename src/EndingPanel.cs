/*
 * Lists nine ending buttons, lets the player replay unlocked endings, and runs a quiz that can
 * unlock a locked one. ShowIt builds the buttons from the ending_N PlayerPrefs flags and decides
 * which ones get a quest button. A quest button calls ShowQuestion. The first time ever, this
 * plays an intro talk from event_endingPanel, which Update advances one line per click. After that
 * it goes straight to DoQuestionForEnding, which shows three questions in turn. CheckQuestion
 * gathers the answers and compares them with the stored key. endingPanelEventStep, rightNum,
 * okEndingCheck and questionPanelOpening carry this state between frames and callbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class EndingPanel : MonoBehaviour
{

	DataSet dataSet;
	Vector2 iniPos;
	GameObject contentsPanel;

	RoomCenter roomCenter;
	PlayCenter playCenter;

	List<GameObject> buttonList = new List<GameObject>();

	List<string> endingList = new List<string>();

	public bool loading;

	/// <summary>
	/// Sets both the number of buttons and the list geometry.
	/// </summary>
	private int maxCount = 9;
	private int nowLine;
	
	private bool setting;

	/// <summary>
	/// Intro talk lines, one per click.
	/// </summary>
	private string[] talkList;

	private TextAsset textAsset;

	private int endingPanelEventStep;

	private string[] nowQuestionList;

	/// <summary>
	/// Ending number under the quiz; 0 means no quiz is running and Update does nothing.
	/// </summary>
	private int nowEventQuestionNum;

	/// <summary>
	/// Chosen answer indexes joined by commas, such as "2,0,3".
	/// </summary>
	private string rightNum = string.Empty;

	/// <summary>
	/// Set once a result message is shown, so the next click ends the quiz instead of starting it
	/// again.
	/// </summary>
	private bool okEndingCheck;

	/// <summary>
	/// Blocks the click handling in Update while answer buttons are on screen.
	/// </summary>
	private bool questionPanelOpening;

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

		GameObject.Find ("infoText_diary").GetComponent<Text> ().text = this.dataSet.GetUIText (171);
		
		// With maxCount 9: 9 * 45 * 0.5 - 35 = 167.5.
		this.iniPos = new Vector2 (0, this.maxCount * 45 * 0.5f - 35f);

		this.textAsset = (TextAsset)Resources.Load ("XML/event_endingPanel", typeof(TextAsset));

		this.talkList = this.textAsset.ToString ().Split (new char[]{ '\n' });

		GameObject.Find ("Image_diaryPaper").GetComponent <ButtonBasic> ().targetObj = this.gameObject;

		this.ShowIt ();

	}

	void LateUpdate ()
	{
		if (!this.setting) {
			this.setting = true;
		}
	}

	public void OpenBlackPanel (string sname)
	{
		GameObject newButton = (GameObject)Instantiate (Resources.Load ("UIPanel/blackPanel") as GameObject, this.transform.position, Quaternion.identity);
		
		newButton.transform.SetParent (GameObject.Find ("Canvas").transform);
		
		// Scales by playCenter's multiRatio, unlike LoadEnding, which uses roomCenter's.
		newButton.transform.localScale = newButton.transform.localScale * this.playCenter.multiRatio * 2;
		
		newButton.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0f, 0f);
		
		newButton.GetComponent<BlackScreenPanel> ().sceneName = sname;
		
		newButton.GetComponent<BlackScreenPanel> ().loadTime = 2;
	}
	
	void ShowList ()
	{
		for (int i=0; i<this.buttonList.Count; i++) {
			Destroy (this.buttonList [i]);
		}
		
		this.buttonList.Clear ();
		
		this.ShowIt ();
	}

	void CheckEndingList ()
	{
	}

	void ShowIt ()
	{
		this.CheckEndingList ();

		int count = 0;

		bool showQuestMark = true;

		// Any existing save-slot key, even an emptied one, means the player is not new.
		for (int i=0; i<this.dataSet.maxDiaryCount; i++) {
			if (PlayerPrefs.HasKey ("saveData_" + i)) {
				showQuestMark = false;
			}
		}

		if (showQuestMark) {
			PlayerPrefs.SetInt ("newStarter", 1);
		}

		// Once the quiz is opened by CountPlus, quest buttons are allowed and newStarter is
		// cleared.
		if (PlayerPrefs.GetInt ("openQuiz") == 1) {
			showQuestMark = false;
			PlayerPrefs.SetInt ("newStarter", 0);
		}
			
		for (int i=1; i<this.maxCount+1; i++) {

			GameObject newButton = (GameObject)Instantiate (Resources.Load ("UIPanel/Buttons/button_ending") as GameObject, iniPos, Quaternion.identity);
			
			newButton.GetComponent<ButtonBasic> ().targetObj = this.gameObject;
			
			newButton.GetComponent<ButtonBasic> ().intMessage = i;
			
			newButton.GetComponent<ButtonBasic> ().multiValues = true;
			
			newButton.transform.localScale *= Screen.height * 0.93f / 392f;

			newButton.GetComponent<ButtonBasic> ().functionName = "LoadEnding";
			
			newButton.transform.SetParent (this.contentsPanel.transform);
			
			this.buttonList.Add (newButton);

			newButton.transform.Find ("Text").GetComponent<Text> ().text = this.dataSet.GetUIText (150 + i);

			// Uses i - 1 because endings are numbered from 1, so ending 1 sits at iniPos.
			newButton.GetComponent<RectTransform> ().anchoredPosition = iniPos + new Vector2 (0f, -40f * (i - 1));
			
			newButton.name = "endingButton_" + i;

			// The quest button is removed for new players, for endings already unlocked, and while
			// newStarter is set. Otherwise it passes the ending number to ShowQuestion.
			if (showQuestMark) {
				Destroy (newButton.transform.Find ("button_quest").gameObject);
			} else {
				if (PlayerPrefs.GetInt ("ending_" + i) == 1 || PlayerPrefs.GetInt ("newStarter") == 1) {
					Destroy (newButton.transform.Find ("button_quest").gameObject);
				} else {
					newButton.transform.Find ("button_quest").GetComponent<ButtonBasic> ().targetObj = this.gameObject;
					newButton.transform.Find ("button_quest").GetComponent<ButtonBasic> ().intMessage = i;
				}
			}

			// A locked ending's button cannot be pressed and its text is drawn at 70% opacity.
			if (PlayerPrefs.GetInt ("ending_" + i) == 0) {
				
				newButton.GetComponent<Button> ().interactable = false;
				
				newButton.transform.Find ("Text").GetComponent<Text> ().color = new Color (0f, 0f, 0f, 0.7f);
				
			} else {
				count++;
			}
			
		}

		// With no ending unlocked, an info pop is shown through roomCenter.
		if (count == 0) {
			this.roomCenter.ShowInfoPopWindow (97);
		}
		
		this.contentsPanel.GetComponent<RectTransform> ().sizeDelta = new Vector2 (0, this.maxCount * 45);
		
		// Shifts by the full content height, not half as in the diary list.
		this.contentsPanel.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, - this.contentsPanel.GetComponent<RectTransform> ().sizeDelta.y);

	}

	void CountPlus ()
	{
		this.plusCount++;
		
		// Reached on the tenth call, and it takes effect only once, while openQuiz is still 0.
		if (this.plusCount > 9) {
			if (PlayerPrefs.GetInt ("openQuiz") == 0) {
				this.dataSet.PlaySound ("getSomething_1");
				PlayerPrefs.SetInt ("newStarter", 0);
				PlayerPrefs.SetInt ("openQuiz", 1);
			}
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if (this.nowEventQuestionNum != 0) {

			if (!this.questionPanelOpening) {

				if (Input.GetMouseButtonDown (0)) {

					this.dataSet.PlaySound ("clicked_1");

					this.roomCenter.CloseTalkWindow ();

					// Each click first plays the remaining intro lines. After the last line it
					// opens the quiz, or, once a result has been shown, resets the quiz state so
					// the next click does nothing.
					if (this.endingPanelEventStep < this.talkList.Length && !this.okEndingCheck) {
						this.DoEndingPanelEventTalk ();
					} else {
						this.endingPanelEventStep = 0;
						if (!this.okEndingCheck) {
							this.questionPanelOpening = true;
							this.DoQuestionForEnding ();
						} else {
							this.rightNum = string.Empty;
							this.nowEventQuestionNum = 0;
							this.okEndingCheck = false;
						}
					}
				}
			}
		}
	}

	void DoQuestionForEnding ()
	{
		this.roomCenter.CreateWindow ("questionPanel_multi");

		GameObject.Find ("button_closeQuestionListPanel").GetComponent<ButtonBasic> ().targetObj = this.gameObject;
		GameObject.Find ("button_closeQuestionListPanel").GetComponent<ButtonBasic> ().functionName = "CloseQuestionList";

		// The text, the first-answer point and the background, grown by 132 units (twice 66), are
		// all moved so that four answer buttons fit.
		GameObject.Find ("questionText").GetComponent<RectTransform> ().anchoredPosition += new Vector2 (0, 66);

		Destroy (GameObject.Find ("button_closeQuestionListPanel").gameObject);

		GameObject tempIni = GameObject.Find ("iniQListPoint");
		tempIni.GetComponent<RectTransform> ().anchoredPosition += new Vector2 (0, 66);

		GameObject nowPanel = this.roomCenter.nowPanel;
		nowPanel.transform.Find ("questionPanel_multi_sub/Image").GetComponent<RectTransform> ().sizeDelta += new Vector2 (0, 132);

		this.textAsset = (TextAsset)Resources.Load ("XML/question_ending_" + this.nowEventQuestionNum, typeof(TextAsset));
		this.nowQuestionList = this.textAsset.ToString ().Split (new char[]{ '\n' });

		// "nn" in the file marks a line break in the question.
		GameObject.Find ("questionText").GetComponent<Text> ().text = this.nowQuestionList [this.endingPanelEventStep].Replace ("nn", "\n");

		// Four answers spaced 44 apart; each button's index goes to CheckQuestion.
		for (int i=0; i<4; i++) {
			GameObject newButton = (GameObject)Instantiate (Resources.Load ("UIPanel/Buttons/button_question_multi") as GameObject, tempIni.transform.position, Quaternion.identity);
			
			newButton.transform.SetParent (nowPanel.transform.Find ("questionPanel_multi_sub"));
			
			newButton.transform.localScale = newButton.transform.localScale * this.roomCenter.multiRatio;

			newButton.GetComponent<RectTransform> ().anchoredPosition = tempIni.GetComponent<RectTransform> ().anchoredPosition + new Vector2 (0, -44 * i);
			
			newButton.name = "questionButton_" + i;
			
			newButton.GetComponent<ButtonBasic> ().targetObj = this.gameObject;
			
			newButton.GetComponent<ButtonBasic> ().intMessage = i;
			
			newButton.GetComponent<ButtonBasic> ().functionName = "CheckQuestion";

			// The line after the question holds the four answers separated by '/'.
			newButton.transform.Find ("Text").GetComponent<Text> ().text = this.nowQuestionList [this.endingPanelEventStep + 1].Split ('/') [i];
		}
	}

	void CloseQuestionList ()
	{
		this.roomCenter.CloseWindow ();
	}

	void CheckQuestion (int num)
	{
		if (this.rightNum.Length == 0) {
			this.rightNum = num.ToString ();
		} else {
			this.rightNum = this.rightNum + "," + num.ToString ();
		}

		// Steps 0 and 2 move on to the next question; step 4 is the last of the three.
		if (this.endingPanelEventStep < 4) {

			this.endingPanelEventStep += 2;

			// Drops the panel and the last entry of panelList together so RoomCenter's state stays
			// in step.
			Destroy (this.roomCenter.nowPanel);

			this.roomCenter.nowPanel = null;

			GameObject roomPanel = this.roomCenter.panelList [this.roomCenter.panelList.Count - 1];

			this.roomCenter.panelList.Remove (roomPanel);

			// Destroy takes effect at the end of the frame, so the short delay keeps the next
			// build's GameObject.Find calls from reaching the old panel.
			this.Invoke ("DoQuestionForEnding", 0.1f);

		} else {

			this.endingPanelEventStep = 0;

			Destroy (this.roomCenter.nowPanel);
			this.roomCenter.nowPanel = null;

			GameObject roomPanel = this.roomCenter.panelList [this.roomCenter.panelList.Count - 1];
			this.roomCenter.panelList.Remove (roomPanel);

			if (this.rightNum.ToString ().Trim () == nowQuestionList [6].ToString ().Trim ()) {
				GameObject.Find ("endingButton_" + this.nowEventQuestionNum).GetComponent<Button> ().interactable = true;
				GameObject.Find ("endingButton_" + this.nowEventQuestionNum + "/Text").GetComponent<Text> ().color = new Color (0f, 0f, 0f, 1f);
				Destroy (GameObject.Find ("endingButton_" + this.nowEventQuestionNum + "/button_quest").gameObject);
				this.roomCenter.ShowTalkWindow (this.nowQuestionList [8], "blackBird_normal");
				this.dataSet.PlaySound ("getSomething_2");
				PlayerPrefs.SetInt ("ending_" + this.nowEventQuestionNum, 1);
			} else {
				this.roomCenter.ShowTalkWindow (this.nowQuestionList [7], "blackBird_normal");
			}

			this.questionPanelOpening = false;

			this.okEndingCheck = true;

		}
	}

	void DoEndingPanelEventTalk ()
	{
		this.roomCenter.ShowTalkWindow (this.talkList [this.endingPanelEventStep], "blackBird_normal");
		this.endingPanelEventStep++;
	}

	void ShowQuestion (int num)
	{
		this.nowEventQuestionNum = num;

		// The intro talk is played once per install; after that, the quiz opens straight away.
		if (PlayerPrefs.GetInt ("questionForEndingTalk") == 0) {
			this.roomCenter.eventing = true;
			this.DoEndingPanelEventTalk ();
			PlayerPrefs.SetInt ("questionForEndingTalk", 1);
		} else {
			this.questionPanelOpening = true;
			this.endingPanelEventStep = 0;
			this.roomCenter.eventing = true;
			this.DoQuestionForEnding ();
		}
	}

	void LoadEnding (int num)
	{
		// Records which ending to play, and the Ending scene is loaded behind the black panel.
		PlayerPrefs.SetString ("fastEnding", "end_" + num);

		GameObject newButton = (GameObject)Instantiate (Resources.Load ("UIPanel/blackPanel") as GameObject, this.transform.position, Quaternion.identity);
		
		newButton.transform.SetParent (GameObject.Find ("Canvas").transform);
		
		newButton.transform.localScale = newButton.transform.localScale * this.roomCenter.multiRatio * 2;
		
		newButton.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0f, 0f);
		
		newButton.GetComponent<BlackScreenPanel> ().sceneName = "Ending";
		
		newButton.GetComponent<BlackScreenPanel> ().loadTime = 2;
		
		// Marks the Ending scene as run from this list and clears the current BGM name.
		this.dataSet.onlyEndingMode = true;

		this.dataSet.nowBGMname = string.Empty;
	}
}
