/*
 * Builds the history panel's text from dataSet.historyList and sizes the scroll content to fit it.
 * Each entry has the form "day,character&index", and its header is UI text 80 with #day replaced,
 * followed by the character's name and then the history text at that index.
 */
using UnityEngine;
using UnityEngine.UI;

public class HistoryPanel : MonoBehaviour {

	private DataSet dataSet;
	private GameObject historyText;
	private GameObject rectPanel;
	private string historyString = string.Empty;
	
	// Use this for initialization
	void Start () {
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		historyText = transform.Find("historyPanel_sub/historyText").gameObject;
		rectPanel = transform.Find("historyPanel_sub/contentsPanel/rectPanel").gameObject;
		GameObject.Find("button_history/historyNewText").GetComponent<Text>().enabled = false;
		for(int i = 0 ; i < dataSet.historyList.Count ; i++){
			string[] parse = dataSet.historyList[i].Split('&');//区分子定義
			// Each later entry is prepended with a blank line, so the newest shows first; entries
			// for day 3 then day 4 display day 4 above day 3.
			if(historyString.Length>0){
				historyString = dataSet.GetUIText(80).Replace("#day",parse[0].Split(',')[0])
					+ " " + dataSet.readCharacterName(parse[0].Split(',')[1]) 
						+ '\n' + GetHistoryText(int.Parse(parse[1]))
							+ '\n'
								+ '\n' + historyString;
			}else{
				historyString = dataSet.GetUIText(80).Replace("#day",parse[0].Split(',')[0])
					+ " " + dataSet.readCharacterName(parse[0].Split(',')[1]) 
						+ '\n' + GetHistoryText(int.Parse(parse[1]));
			}
		}
		if(dataSet.historyList.Count == 0){//绘制数据
			historyText.GetComponent<Text>().text = dataSet.GetUIText(135);
		}else{
			historyText.GetComponent<Text>().text = historyString;
			float textHSize = historyText.GetComponent<Text>().preferredHeight;
			// The text gets a fixed width of 600 and its preferred height; the content panel is
			// sized to half that height plus 50 and moved down by half the height.
			historyText.GetComponent<RectTransform>().sizeDelta = new Vector2(600, textHSize);
			historyText.transform.SetParent(transform.Find("historyPanel_sub/contentsPanel/rectPanel"));
			historyText.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
			rectPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(200, textHSize * 0.5f + 50);
			rectPanel.GetComponent<RectTransform>().anchoredPosition -= new Vector2(0, textHSize * 0.5f );
		}

		transform.Find("historyPanel_sub/button_closeHistoryPanel").GetComponent<ButtonBasic>().targetObj = gameObject;
	}
	
	void CloseWindow(){
		// Closing goes through PlayCenter when it is present, otherwise through RoomCenter.
		if(GameObject.Find("PlayCenter")){
			GameObject.Find("PlayCenter").GetComponent<PlayCenter>().CloseWindow();
		}else{
			GameObject.Find("RoomCenter").GetComponent<RoomCenter>().CloseWindow();
		}
	}
	
	string GetHistoryText(int num){
		return dataSet.historyText_txt[num];
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
