/*
 * Drives one magic-plan pattern button in the magic panel, using its magicInfo row for position,
 * type, power and MP cost. Selecting it shows its name and explanation and updates the shared put
 * button. SetPattern writes the plan into its position in the panel and saves, and RemoveMyPlan
 * clears it from the DataSet slot string. Use state is found by searching the three magicSlot
 * strings for myID. Start and ShowInfo both initialise under the startOption guard, so either may
 * run first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MagicPlanButton : MonoBehaviour {
	public string myID;
	/// <summary>
	/// The part of myID before the first '_'. It is set in ShowInfo and used by SetPattern for the
	/// sprite.
	/// </summary>
	string oriID;
	/// <summary>
	/// Indexes used: 1 position, 2 type, 3 power, 4 needMp, 7 name.
	/// </summary>
	public List<string> magicInfo;
	public MagicPanel magicPanel;
	public DataSet dataSet;
	string type;
	int mySlotNum;
	public int myPosNum;
	bool nowUsing,startOption;

	void Start () {
		if(!startOption){
			dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
			type = magicInfo[2];
			myPosNum = int.Parse(magicInfo[1]);
			CheckButtonColor_noNowButton();
			startOption = true;
		}
	}

	void ShowInfo () {
		// Clicking the button that is already selected does nothing.
		if (magicPanel.nowInfoButton != this.gameObject) {
			oriID = myID.Split ('_') [0];
			if(!startOption){
				dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
				type = magicInfo[2];
				myPosNum = int.Parse(magicInfo[1]);
			}
			startOption = true;
			GameObject.Find ("patternInfoText_name").GetComponent<Text> ().text = magicInfo [7];
			GameObject.Find ("patternInfoText_body").GetComponent<Text> ().text  = dataSet.MakeMagicPlanExplain (oriID);
			if (magicPanel.nowInfoButton) {
				magicPanel.nowInfoButton.SendMessage ("CheckButtonColor_noNowButton");
			}
			magicPanel.nowInfoButton = this.gameObject;
			CheckPutButton ();
		}
	}

	void SetPattern () {
		if (!nowUsing) {
			dataSet.PlaySound ("put_1");
			magicPanel.ids [myPosNum] = myID;
			magicPanel.plans [myPosNum].GetComponent<Image> ().sprite = (Sprite)Resources.Load ("Magic/magicCircle_" + oriID, typeof(Sprite));
			magicPanel.powers [myPosNum] = float.Parse (magicInfo [3]);
			magicPanel.needMps [myPosNum] = float.Parse (magicInfo [4]);
			// A saveMp plan's power becomes the panel's saveMpRate, and RemoveMyPlan resets it to
			// 0.
			if (type == "saveMp") {
				magicPanel.saveMpRate = magicPanel.powers [myPosNum];
			}
			magicPanel.SetNowPlanInfoText ();
			magicPanel.SaveSlot ();
			magicPanel.ShowSlot (magicPanel.nowSlotNum);
			mySlotNum = magicPanel.nowSlotNum;
			SetPutButtonDisabled ();
			nowUsing = true;
		}
	}

	void SetReady () {
		nowUsing = true;
		CheckButtonColor_noNowButton ();
	}

	void RemoveMyPlan () {
		// Each slot string holds three positions. For example, "a,b,c" with myPosNum 1 becomes
		// "a,,c".
		string[] ids = dataSet.magicSlot [mySlotNum].Split (',');
		if (type == "saveMp") {
			magicPanel.saveMpRate = 0;
		}
		ids [myPosNum] = string.Empty;
		dataSet.magicSlot [mySlotNum] = ids [0] + "," + ids [1] + "," + ids [2];
		magicPanel.ids [myPosNum] = string.Empty;
		magicPanel.ShowSlot (magicPanel.nowSlotNum);
		CheckPutButton ();
		nowUsing = false;
	}

	void CheckButtonColor_noNowButton () {
		bool usingOption = false;
		string[] ids = (dataSet.magicSlot [0] + "," + dataSet.magicSlot [1] + "," + dataSet.magicSlot [2]).Split (',');
		for (int i = 0; i < ids.Length; i++) {
			if (ids [i] == myID) {
				// The three slots are joined into nine ids, and i / 3 gives the slot. For example,
				// index 7 is slot 2.
				mySlotNum = int.Parse (Mathf.Floor (i / 3).ToString ());
				usingOption = true;
			}
		}
		if (!usingOption) {
			GetComponent<Image> ().color = new Color (1, 1, 1, 1);
		} else {
			GetComponent<Image> ().color = new Color (1, 0.6f, 0.8f, 1);
		}
	}

	void CheckPutButton () {
		bool usingOption = false;
		string[] ids = (dataSet.magicSlot [0] + "," + dataSet.magicSlot [1] + "," + dataSet.magicSlot [2]).Split (',');
		for (int i = 0; i < ids.Length; i++) {
			if (ids [i] == myID) {
				mySlotNum = int.Parse (Mathf.Floor (i / 3).ToString ());
				usingOption = true;
			}
		}
		// When the plan is unused and selected, the button turns cyan and the put button is
		// enabled.
		if (!usingOption) {
			if (magicPanel.nowInfoButton == this.gameObject) {
				GetComponent<Image> ().color = new Color (0.4f, 1, 1, 1);
				magicPanel.usingInfoText.text = string.Empty;
				magicPanel.putButton.GetComponent<Image> ().color = new Color (1, 1, 1, 1);
				magicPanel.putButton.GetComponent<Button> ().enabled = true;
			} else {
				GetComponent<Image> ().color = new Color (1, 1, 1, 1);
			}
		} else {
			SetPutButtonDisabled ();
		}
	}

	void SetPutButtonDisabled () {
        GetComponent<Image> ().color = new Color (1, 0.4f, 0.6f, 1);
        // Shows UI text 22, then the 1-based slot number and ")", and greys out and disables the
        // put button.
        magicPanel.usingInfoText.text = dataSet.GetUIText (22) + (mySlotNum + 1) + ")";
		magicPanel.putButton.GetComponent<Image> ().color = new Color (1, 1, 1, 0.4f);
		magicPanel.putButton.GetComponent<Button> ().enabled = false;
	}
}
