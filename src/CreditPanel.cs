/*
 * Drives the options panel. On start it wires four child buttons to this object, removes the
 * Google Play Games button in TStore mode, and labels the sound toggles from PlayerPrefs. The
 * toggle handlers flip the "bgm" and "soundEffect" flags and relabel, where 0 means on and 1 means
 * off. The login handler signs in or out through DataSet, and ToSaver switches scenes.
 */
using UnityEngine;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class CreditPanel : MonoBehaviour {
	Text bgmText,seText;
	DataSet dataSet;
	GPGSManager GPGS;
	void Start () {
		dataSet= GameObject.Find ("DataSet").GetComponent <DataSet>();
		GPGS = GameObject.Find ("DataSet").GetComponent <GPGSManager>();
		bgmText=transform.Find("creditPanel_sub/button_bgm/Text").GetComponent <Text>();
		seText=transform.Find("creditPanel_sub/button_soundEffect/Text").GetComponent <Text>();
		transform.Find("creditPanel_sub/button_bgm").GetComponent <ButtonBasic>().targetObj = gameObject;
		transform.Find("creditPanel_sub/button_soundEffect").GetComponent <ButtonBasic>().targetObj = gameObject;
		transform.Find("creditPanel_sub/button_saver").GetComponent <ButtonBasic>().targetObj = gameObject;
		transform.Find("creditPanel_sub/button_gpgs").GetComponent <ButtonBasic>().targetObj = gameObject;

		if(dataSet.TStoreMode){
			Destroy(GameObject.Find("button_gpgs").gameObject);
		}
		if(GPGS.bLogin){
			transform.Find("creditPanel_sub/button_gpgs/Text").GetComponent <Text>().text="Logout";
		}
		if(PlayerPrefs.GetInt ("bgm")==0){
			bgmText.text = dataSet.GetUIText(139);
		}else{
			bgmText.text = dataSet.GetUIText(140);
		}

		if(PlayerPrefs.GetInt ("soundEffect")==0){
			seText.text = dataSet.GetUIText(141);
		}else{
			seText.text = dataSet.GetUIText(142);
		}
	}

	void GoogleLogin(){
		if(GPGS.bLogin){
			dataSet.LogoutGPGS();
			transform.Find("creditPanel_sub/button_gpgs/Text").GetComponent <Text>().text="Login";
		}else{
			dataSet.LoginGPGS();
			transform.Find("creditPanel_sub/button_gpgs/Text").GetComponent <Text>().text="Logout";
		}
	}

	void SetBGM(){
		// Flag 0 means music is on, so turning it off stops sound and stores 1; turning it back on
		// stores 0 and restarts the title track.
		if(PlayerPrefs.GetInt ("bgm")==0){
			dataSet.StopSound();
			PlayerPrefs.SetInt ("bgm",1);
			bgmText.text = dataSet.GetUIText(140);
		}else{
			PlayerPrefs.SetInt ("bgm",0);
			bgmText.text = dataSet.GetUIText(139);
			dataSet.nowBGMname = string.Empty;
			dataSet.PlayBGMSound("bg_title");
		}
	}

	void SetSoundEffect(){
		if(PlayerPrefs.GetInt ("soundEffect")==0){
			PlayerPrefs.SetInt ("soundEffect",1);
			seText.text = dataSet.GetUIText(142);
		}else{
			PlayerPrefs.SetInt ("soundEffect",0);
			seText.text = dataSet.GetUIText(141);
		}
	}


	void ToSaver(){
		Application.LoadLevel("SaveTestScene");
	}
}
