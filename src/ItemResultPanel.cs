/*
 * Shows the result of receiving an item or magic circle and, unless onlyConfirm is set, grants it.
 * ShowItemInfo fills the sub-panel's image, name and explanation text, and adds the item through
 * DataSet or RoomCenter. Close then closes the window and, again only when onlyConfirm is false,
 * opens magicWorkSelectionPanel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ItemResultPanel : MonoBehaviour {
	List<string> itemInfo = new List<string>();
	DataSet dataSet;
	public bool onlyConfirm;
	//---------------------------------------//
	//                 Setting              //
	//---------------------------------------//
	public void ShowItemInfo(string id,string itemName,string itemExplain)//結果のアイテム情報表示
	{
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();

		// Ids whose text before the first '#' is "m" take this branch; for example "m#x" loads the
		// sprite Magic/magicCircle_m#x.
		if (id.Split ('#') [0] == "m") {//魔法陣の場合
			transform.Find ("itemResultPanel_sub/resultImage").GetComponent<Image> ().sprite = Resources.Load ("Magic/magicCircle_" + id, typeof(Sprite))as Sprite;
			if (onlyConfirm == false) {
				dataSet.AddMagic (id);
			}
			transform.Find ("itemResultPanel_sub/itemTargetExplainText").GetComponent<Text> ().text = itemExplain;
		} else {//通常のアイテムの場合
			// Only itemInfo[0], the power value, is used below, where it replaces "#power" in the
			// explanation.
			itemInfo = dataSet.readXML (dataSet.itemListXML, "id," + id + ",power,area");
			if (onlyConfirm == false) {
				if (id.Contains ("pat")) {
					// The second and third '_'-separated parts of the id are passed on, so such
					// ids need at least three parts.
					GameObject.Find ("RoomCenter").SendMessage ("AddNewPat", id.Split ('_') [1] + "_" + id.Split ('_') [2]);
				} else {
					dataSet.AddItem (id);
				}
			}
			if (id.Contains ("pat")) {
				transform.Find ("itemResultPanel_sub/resultImage").GetComponent<Image> ().sprite = Resources.Load ("Illust/" + id, typeof(Sprite))as Sprite;
			} else {
				transform.Find ("itemResultPanel_sub/resultImage").GetComponent<Image> ().sprite = Resources.Load ("Item/itemSprite_" + id, typeof(Sprite))as Sprite;
			}
			transform.Find ("itemResultPanel_sub/itemTargetExplainText").GetComponent<Text> ().text = itemExplain.Replace ("#power", itemInfo [0]);
		}
		transform.Find ("itemResultPanel_sub/itemTargetNameText").GetComponent<Text> ().text = itemName;
	}
	void Close()
	{
		GameObject.Find ("RoomCenter").SendMessage ("CloseWindow");
		if (onlyConfirm == false) {
			GameObject.Find ("RoomCenter").SendMessage ("CreateWindow", "magicWorkSelectionPanel");
		}
	}
}
