/*
 * Wraps Google Play Games sign-in, leaderboard and achievement calls through Unity's Social API.
 * Start disables the component in TStore mode; otherwise it activates the Play Games platform and
 * begins sign-in, and LoginCallBackGPGS stores the result in bLogin. Each achievement key is
 * reported until a report succeeds, which PlayerPrefs then remembers.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;


public class GPGSManager : MonoBehaviour
{
	private static GPGSManager gs; 
	
	/// <summary>
	/// Resolves a single instance lazily: the cached one, else any instance in the scene, else a
	/// new component added to the DataSet object.
	/// </summary>
	public static GPGSManager GetInstance{
		get{
			if(gs == null)
			{
				gs = FindObjectOfType<GPGSManager>();
				if(gs == null)
				{
					gs = GameObject.Find("DataSet").AddComponent<GPGSManager>();
				}
			}
			
			return gs;
		}
	}
	
	private string progress = "ready";
	
	void Start(){
		if(GameObject.Find("DataSet").GetComponent<DataSet>().TStoreMode){
			GetComponent<GPGSManager>().enabled=false;
		}
		
		if(!GameObject.Find ("DataSet").GetComponent<DataSet>().TStoreMode){
			init ();
		}
	}


	public bool bLogin
	{
		get;
		set;
	}
	
	public void LogoutGPGS(){
		if (Social.localUser.authenticated) {
			((GooglePlayGames.PlayGamesPlatform)Social.Active).SignOut();
			bLogin = false;	
		}
	}
	
	public void LoginGPGS(){
		if (!Social.localUser.authenticated) {
			Social.localUser.Authenticate(LoginCallBackGPGS);
		}
	}
	
	
	//GPGS 플러그인을 통한 로그인 부분
	private void init() 
	{
		bLogin=false;
		GooglePlayGames.PlayGamesPlatform.Activate();
		
		if (!Social.localUser.authenticated) {
			Social.localUser.Authenticate(LoginCallBackGPGS);
		}
	}
	
	public void LoginCallBackGPGS(bool result)
	{   
		bLogin = result;
	}
	
	public void PostScore(float time){
		// The score is the time in hundredths, truncated, so 12.345 becomes 1234. The callback
		// only records success or failure in progress.
		Social.ReportScore((long)(time * 100), "LEADERBOARD_ID_PLACEHOLDER", (bool success) => {
			// handle success or failure
			if(success){
				progress="success";
			}else{
				progress="fail";
			}
		});
	}
	
	public void AddAchievement(string aID){
		postAchievement(aID);
	}
	
	public void ProgessiveAchievement(AchievementType type, int value){
		if(type == AchievementType.ClearScenario1){
		}
		
		if(type == AchievementType.PlayTime){
		}
	}
	
	public void ShowLeaderboard(){
		if(!Social.localUser.authenticated){
			GetComponent <DataSet>().NeedToLoginGooglePop();
		}else{
			Social.ShowLeaderboardUI();
		}
	}
	
	public void ShowAchievement(){
		Social.ShowAchievementsUI();
	}
	
	void postAchievement(string key){
		// A stored 1 means this key was already reported successfully, so nothing is sent and no
		// sound plays.
		if(PlayerPrefs.GetInt(key)==1)return;
		
		Social.ReportProgress(key, 100.0, (bool success) => {
			if(success){
				PlayerPrefs.SetInt(key,1);
			}              
		});
		
		DataSet ds = GameObject.Find ("DataSet").GetComponent <DataSet>();
		ds.PlayScoreSound(key);
	}
	
}
