/*
 * Sets up the pause menu's music, sound effect and scoreboard buttons and handles their clicks.
 * For the bgm key, 0 means music plays: switching it to 1 stops the sound and switching back
 * restarts a track. In TStoreMode the scoreboard button is destroyed and the layout shifts.
 * ShowGooglePlay opens googleplayPanel through RoomCenter when one exists, and through PlayCenter
 * otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class PausePanel : MonoBehaviour {
	Text bgmText;
	Text seText;
	DataSet dataSet;
	
	void Start () {
		dataSet=GameObject.Find("DataSet").GetComponent<DataSet>();
		GameObject buttBgm=transform.Find(gameObject.name +"_sub/" + "button_bgm").gameObject;
		GameObject buttSE=transform.Find(gameObject.name +"_sub/" + "button_soundEffect").gameObject;
		bgmText=transform.Find(gameObject.name +"_sub/" + "button_bgm/Text").GetComponent<Text>();
		seText=transform.Find(gameObject.name +"_sub/" + "button_soundEffect/Text").GetComponent<Text>();
		buttBgm.GetComponent<ButtonBasic>().targetObj=gameObject;
		buttSE.GetComponent<ButtonBasic>().targetObj=gameObject;
		if(dataSet.TStoreMode)
		{
			Destroy(gameObject.transform.Find(gameObject.name +"_sub/" + "button_scoreboard").gameObject);
			// The panel moves down 30 and both toggles move up 60 where the scoreboard button was.
			GetComponent<RectTransform>().anchoredPosition-=new Vector2(0,30);
			buttBgm.GetComponent<RectTransform>().anchoredPosition+=new Vector2(0,60);
			buttSE.GetComponent<RectTransform>().anchoredPosition+=new Vector2(0,60);
			
		}
		else
		{
			GameObject DT=GameObject.Find("DataSet").gameObject;
			gameObject.transform.Find(gameObject.name +"_sub/" + "button_scoreboard").GetComponent<ButtonBasic>().targetObj=gameObject;
		}
		
		// An unset key reads as 0, so labels start in the 0 state.
		if(PlayerPrefs.GetInt("bgm")==0){bgmText.text=dataSet.GetUIText(139);}
		else{bgmText.text=dataSet.GetUIText(140);}
		if(PlayerPrefs.GetInt("soundEffect")==0){seText.text=dataSet.GetUIText(141);}
		else{seText.text=dataSet.GetUIText(142);}
	}
	void ShowGooglePlay()
	{
		if(GameObject.Find("RoomCenter"))
		{
			GameObject.Find("RoomCenter").GetComponent<RoomCenter>().CreateWindow("googleplayPanel");
		}
		else
		{
			GameObject.Find("PlayCenter").GetComponent<PlayCenter>().CreateWindow("googleplayPanel");
		}
	}
	void SetBGM()
	{
		if(PlayerPrefs.GetInt("bgm")==0)
		{
			dataSet.StopSound();
			PlayerPrefs.SetInt("bgm",1);
			bgmText.text=dataSet.GetUIText(140);
		}
		else
		{
			PlayerPrefs.SetInt("bgm",0);
			bgmText.text=dataSet.GetUIText(139);
			// The track is the last BGM name, replaced by the play center's bgm if one exists, or
			// by bg_room in the Room scene. nowBGMname is cleared before playback.
			string tempName=dataSet.nowBGMname;
			dataSet.nowBGMname=string.Empty;
			if(GameObject.Find("PlayCenter")){tempName=GameObject.Find("PlayCenter").GetComponent<PlayCenter>().bgm;}
			if(Application.loadedLevelName=="Room"){tempName="bg_room";}
			dataSet.PlayBGMSound(tempName);
		}
	}
	void SetSoundEffect()
	{
		if(PlayerPrefs.GetInt("soundEffect")==0)
		{
			PlayerPrefs.SetInt("soundEffect",1);
			seText.text=dataSet.GetUIText(142);
		}
		else
		{
			PlayerPrefs.SetInt("soundEffect",0);
			seText.text=dataSet.GetUIText(141);
		}
	}
}
