/*
 * Sets up the camp panel's tent choices. Its magic, normal and close buttons all target
 * PlayCenter. Each tent button shows how many tent-m or tent-n the player owns; when there are
 * none, the button is made non-interactable and dimmed to 0.4 alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampPanel : MonoBehaviour {
	
	DataSet dataSet;
	
	// Use this for initialization
	void Start () {
		
		GameObject playCenter = GameObject.Find("PlayCenter").gameObject;
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		
		transform.Find("campPanel_sub/button_magic").GetComponent<ButtonBasic>().targetObj = playCenter;
		transform.Find("campPanel_sub/button_normal").GetComponent<ButtonBasic>().targetObj = playCenter;
		transform.Find("campPanel_sub/button_closeTentPanel").GetComponent<ButtonBasic>().targetObj = playCenter;
		
		if ( CountItem("tent-m") > 0 ) {
			transform.Find("campPanel_sub/button_magic/countText").GetComponent<Text>().text = CountItem("tent-m").ToString();
		} else {
			transform.Find("campPanel_sub/button_magic").GetComponent<Button>().interactable = false;
			transform.Find("campPanel_sub/button_magic").GetComponent<CanvasGroup>().alpha = 0.4f;
		}
		if ( CountItem("tent-n") > 0 ) {
			transform.Find("campPanel_sub/button_normal/countText").GetComponent<Text>().text = CountItem("tent-n").ToString();
		} else {
			transform.Find("campPanel_sub/button_normal").GetComponent<Button>().interactable = false;
			transform.Find("campPanel_sub/button_normal").GetComponent<CanvasGroup>().alpha = 0.4f;
		}
		
	}
	
	/// <summary>
	/// Owned count is stored items plus bag items; for example, one stored and two in the bag shows
	/// 3.
	/// </summary>
	int CountItem( string id ){
		
		return dataSet.CountItem(id) + dataSet.CountBagItem(id);
		
	}
	
}
