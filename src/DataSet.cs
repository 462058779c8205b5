/*
 * Holds the game's persistent player state (stats, inventory and spell lists, world time, 300
 * story switches, merchant timers, history) in one object that survives scene loads, and keeps
 * only the first such object. Awake loads the XML tables and the per-language text files once, and
 * readXML, GetUIText and readCharacterName look things up in them later. ResetData builds a new
 * game. SaveNow packs every field into one pipe-separated PlayerPrefs string, and LoadSavedData
 * unpacks it by the same field order. Both of these finish by calling WorldEvent.SetEventFile.
 * Sound playback and leaderboard/achievement calls are passed to the AudioSource and the
 * GPGSManager component.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Security.Cryptography;
using System.Text;

public partial class DataSet : MonoBehaviour {
	
	public bool naverMode;
	public bool TStoreMode;
	public bool titleMode;
	/// <summary>
	/// Selects the language suffix of the text files read once in GetXMLData and the explain_ node
	/// read by MakeMagicPlanExplain, so it must be set before Awake runs.
	/// </summary>
	public string language = "kr";
	
	/// <summary>
	/// Filled from Resources/XML in GetXMLData; readXML expects each document to have a Contents
	/// root holding Content elements.
	/// </summary>
	public XmlDocument fieldEventListXML = new XmlDocument();
	public XmlDocument magicPlanListXML = new XmlDocument();
	public XmlDocument itemListXML = new XmlDocument();
	public XmlDocument sportsListXML = new XmlDocument();
	public XmlDocument warriorListXML = new XmlDocument();
	
	/// <summary>
	/// Each array index matches the line number in its source file; blank lines leave a null at
	/// that index.
	/// </summary>
	public string[] uiText_txt;
	public string[] fieldEventTalk_txt;
	public string[] fieldTalk_txt;
	public string[] infoText_txt;
	public string[] talk_blackBird;
	public string[] historyText_txt;
	/// <summary>
	/// Raw "key:name" lines searched by readCharacterName.
	/// </summary>
	private string[] nameList;
	
	/// <summary>
	/// Entries use the form "id_n", where AddItem and AddMagic set n to the count of that id plus
	/// one; most lookups compare only the part before '_'.
	/// </summary>
	public List<string> magicPlanList = new List<string>();
	public List<string> itemList = new List<string>();
	public List<string> bookList = new List<string>();
	/// <summary>
	/// Three spell slots, each a "shape,color,size" triple; ",," is a slot with all three parts
	/// empty.
	/// </summary>
	public List<string> magicSlot = new List<string>();
	public List<string> fieldBag = new List<string>();
	public List<string> checkingFieldBag = new List<string>();
	
	TextAsset textAsset;
	
	private AudioClip bgmSound;
	
	public string nowBGMname;
	
	/// <summary>
	/// Counted in hours: SaveNow takes worldTime % 24 as the hour and AddHistory takes worldTime /
	/// 24 as the day. AddWorldTime caps it at 2400.
	/// </summary>
	public int worldTime;
	
	public float nowHp;
	public float nowMp;
	public int myGold;
	
	public float maxHP = 50;
	public float maxMP = 40;
	public float spellPoint;
	public float attackPoint;
	public float agility;
	public float luck;
	public float condition;
	public float def;
	
	public bool birding;
	
	public int maxBagCount = 5;
	public int sportStep;
	
	public int worldEventPart = 1;
	
	/// <summary>
	/// Story flags indexed by number: ResetData creates 300 of them, and LoadSavedData restores as
	/// many as were saved. When flag 180 is set, AddWorldTime stops advancing time.
	/// </summary>
	public List<bool> switchList = new List<bool>();
	
	public List<string> myAnimals = new List<string>();
	public int maxDiaryCount = 10;
	
	public string nowAnimal;
	public int sportMode = -1;
	
	public float fame;
	public bool loseReturn;
	
	public string warpPoint = string.Empty;
	public float warpAngle;
	public bool scrolling;
	public string sportModeInfoText;
	
	public string instSaveDataName = string.Empty;
	
	public bool dayAlram;
	public bool timeAlram;
	
	public Vector3 tentingPos;
	
	/// <summary>
	/// Countdown timers: a positive value counts down and then jumps to -72, and a negative value
	/// counts back up to 0.
	/// </summary>
	public List<int> merchantTimeList = new List<int>();
	
	/// <summary>
	/// Extra hours added on every AddWorldTime call; it grows by 2 for each newly visited map and
	/// by whatever AddFieldTime adds.
	/// </summary>
	public int addtionalTime;
	
	public bool tentMode_m;
	public bool nowSleeping;
	public bool nowSleepingEvent;
	
	public int battleTimesWithWarrior;
	
	public List<string> touchedMapList = new List<string>();
	public string mapPoint;
	public bool noMapName;
	
	public List<string> equipList = new List<string>();
	
	public List<string> historyList = new List<string>();
	public bool noStick;
	public bool endingMode;
	
	public int battleCountNearHome;
	
	public string instAnimal = string.Empty;
	
	public string[] achievementID;
	public bool fieldSportMode = false;
	public Sprite sportIcon;	
	public string[] scoreList;
	public int nowAchieveNum;
	public bool onlyEndingMode = false;
	
	public float screenRate;
	
	/// <summary>
	/// When non-empty, SaveNow stores it for the slot and then clears it.
	/// </summary>
	public string customSaveName;
	
	public bool panelVanishing;
	
	public bool gpgsOK;
	
	public bool lockingTendAndGoHome;
	
	public bool backButtonTouched;
	
	private void Start () {
		StartCoroutine(CheckVersion());
	}
	
	private void ShowUpdatePop() {
		
	}
	
	/// <summary>
	/// Opens a question panel with the "LoginGPGS" action on whichever of RoomCenter and PlayCenter
	/// is in the scene, or on both if both are present.
	/// </summary>
	public void NeedToLoginGooglePop(){
		if(GameObject.Find("RoomCenter")){
			GameObject.Find("RoomCenter").GetComponent<RoomCenter>().CreateQuestionPanel(gameObject,"LoginGPGS",120);
		}
		if(GameObject.Find("PlayCenter")){
			GameObject.Find("PlayCenter").GetComponent<PlayCenter>().CreateQuestionPanel(gameObject,"LoginGPGS",120);
		}
	}
	
	private void ShowLeaderBoard(){
		GetComponent<GPGSManager>().ShowLeaderboard();
	}
	
	private void ShowAchievement(){
		GetComponent<GPGSManager>().ShowAchievement();
	}
	
	public void LogoutGPGS(){
		GetComponent<GPGSManager>().LogoutGPGS();
	}
	
	public void LoginGPGS(){
		GetComponent<GPGSManager>().LoginGPGS();
	}
	
	/// <summary>
	/// Shows a panel with the "none" action and then destroys the object named button_yes, so the
	/// panel appears without that button.
	/// </summary>
	private void NoGPGS(){
		if(GameObject.Find("RoomCenter")){
			RoomCenter roomCenter = GameObject.Find("RoomCenter").GetComponent<RoomCenter>();
			roomCenter.CreateQuestionPanel(gameObject,"none",182);
			Destroy(GameObject.Find("button_yes").gameObject);
		}
		if(GameObject.Find("PlayCenter")){
			GameObject.Find("PlayCenter").GetComponent<PlayCenter>().CreateQuestionPanel(gameObject,"none",182);
			Destroy(GameObject.Find("button_yes").gameObject);
		}
	}
	
	/// <summary>
	/// Puts every field back to new-game values; SaveNow and LoadSavedData rely on the same fields
	/// being present.
	/// </summary>
	public void ResetData(){		
		magicPlanList.Clear();
		itemList.Clear();
		//tent-n 일회성 텐트
		//tent-u 텐팅 가능한 텐트
		itemList.Add("rock-a");
		itemList.Add("fireDust-a");
		itemList.Add("tent-n");
		
		bookList.Clear();
		bookList.Add("magicBook_1");
		
		magicSlot.Clear();
		// One empty triple for each of the three slots, so that splitting on ',' always yields
		// three parts.
		magicSlot.Add(",,");
		magicSlot.Add(",,");
		magicSlot.Add(",,");
		
		fieldBag.Clear();
		checkingFieldBag.Clear();
		
		worldTime = 15;
		
		nowHp = 50; // 체력
		nowMp = 40; // 마법
		myGold = 0;
		
		maxHP = 50;        //최대체력
		maxMP = 40;        //최대마나
		
		spellPoint = 10;    //마법공격력
		attackPoint = 10;   //공격력
		agility = 5;        //민첩
		luck = 0;           //운
		condition = 0;      //컨디션
		def = 0;            //방어력
		
		birding = false;    //여행중
		maxBagCount = 5;
		sportStep = 1;
		
		worldEventPart = 1;
		
		switchList.Clear();
		
		// Creates the 300 story flags; only flag 0 starts true.
		for(int i=0;i<300;i++){
			switchList.Add(false);
		}
		switchList[0] = true;
		
		myAnimals.Clear();
		nowAnimal = string.Empty;
		
		warpAngle = 0;
		
		// nowEventStep is reset here so that the SetEventFile call at the end sees a fresh step
		// count.
		GetComponent<WorldEvent>().nowEventStep = 0;

		fame = 0; //명성
		
		merchantTimeList.Clear();

		for (int i = 0; i < 3; i++) {
			merchantTimeList.Add(0);
		}
		addtionalTime = 0;
		
		battleTimesWithWarrior = 0;
		touchedMapList.Clear();
		
		equipList.Clear();
		for(int i=0;i<5;i++){
			equipList.Add("none");
		}
		
		historyList.Clear();
		
		battleCountNearHome = 0;
		lockingTendAndGoHome = false;
		
		GetComponent<WorldEvent>().SetEventFile();
	}
	
	/// <summary>
	/// While flag 180 is off, time advances by aTime plus addtionalTime, but the merchant timers
	/// tick by aTime alone. For example, worldTime 15, aTime 3 and addtionalTime 2 give 20. A timer
	/// at 5 ticked by 8 drops to -3 and is set to -72; later ticks of 8 raise it to -64 and so on,
	/// and once it would pass 0 it is held at 0. While flag 180 is on, time is pinned to 12 and the
	/// first timer is cleared, which needs a non-empty list.
	/// </summary>
	public void AddWorldTime(int aTime){
		if(!switchList[180]){
			worldTime += aTime + addtionalTime;

			if(worldTime>2400){
				worldTime=2400;
			}

			for (int i = 0; i < merchantTimeList.Count; i++) {
				if (merchantTimeList[i] > 0) {
					merchantTimeList[i] -= aTime;
					if (merchantTimeList[i] <= 0) {
						merchantTimeList[i] = -72;
					}
				} else if (merchantTimeList[i] < 0) {
					merchantTimeList[i] += aTime;
					if (merchantTimeList[i] > 0) {
						merchantTimeList[i] = 0;
					}
				}
			}
		} else {
			worldTime = 12;
			merchantTimeList[0] = 0;
		}
	}
	
	/// <summary>
	/// Entries are stored as "day,scene&amp;id" and deduplicated on the id after '&amp;'. With
	/// worldTime 50 the integer division gives day 2, producing "2,Field_x&amp;12". The id must
	/// parse as an int that indexes achievementID, because a new entry reports that achievement at
	/// once. Returns false when the id is already listed.
	/// </summary>
	public bool AddHistory(string s){
		bool canAdd = true;
		for(int i=0;i<historyList.Count;i++){
			if(historyList[i].Split('&')[1] == s){
				canAdd =false;
			}
		}
		if(canAdd){
			historyList.Add(Mathf.Floor((worldTime/24)) + "," + Application.loadedLevelName + "&" + s);
			nowAchieveNum = int.Parse(s);
			GetComponent<GPGSManager>().AddAchievement(achievementID[nowAchieveNum]);
		}
		return canAdd;
	}
	
	/// <summary>
	/// canAdd is true when the current scene is already listed. A first visit to any scene other
	/// than Field_forest_1 records it and makes every later AddWorldTime two hours longer.
	/// </summary>
	public void TouchMap(){
		string s = Application.loadedLevelName;
		if(s != "Field_forest_1"){
			bool canAdd = false;
			for(int i=0;i<touchedMapList.Count;i++){
				if(touchedMapList[i] == s){
					canAdd = true;
				}
			}
			if(!canAdd){
				touchedMapList.Add(s);
				addtionalTime += 2;
			}
		}
	}
	
	/// <summary>
	/// Adds aTime to addtionalTime for good and ticks the merchant timers the same way AddWorldTime
	/// does.
	/// </summary>
	public void AddFieldTime(int aTime){
		addtionalTime += aTime;

		for (int i = 0; i < merchantTimeList.Count; i++) {
			if (merchantTimeList[i] > 0) {
				merchantTimeList[i] -= aTime;
				if (merchantTimeList[i] <= 0) {
					merchantTimeList[i] = -72;
				}
			} else if (merchantTimeList[i] < 0) {
				merchantTimeList[i] += aTime;
				if (merchantTimeList[i] > 0) {
					merchantTimeList[i] = 0;
				}
			}
		}
	}
	
	/// <summary>
	/// Reverses MakeListString by splitting on '~'. An empty string gives an empty list rather than
	/// one empty entry. The int, float and bool variants below throw on any token that does not
	/// parse.
	/// </summary>
	private List<string> ReadList_string(string target){
		List<string> temp = new List<string>();
		if(target.Length > 0){
			string[] ss = target.Split ('~');
			for(int i=0;i<ss.Length;i++){
				temp.Add (ss[i]);
			}
		}
		return temp;
	}
	
	private List<int> ReadList_int(string target){
		List<int> temp = new List<int>();
		if (target.Length > 0) {
			string[] ss = target.Split ('~');
			for (int i=0; i<ss.Length; i++) {
				temp.Add (int.Parse (ss[i]));
			}
		}
		return temp;
	}
	
	private List<float> ReadList_float(string target){
		List<float> temp = new List<float>();
		if(target.Length > 0){
			string[] ss = target.Split('~');
			for(int i=0;i<ss.Length;i++){
				temp.Add(float.Parse(ss[i]));
			}
		}
		return temp;
	}
	
	private List<bool> ReadList_bool(string target){
		List<bool> temp = new List<bool>();
		if(target.Length > 0){
			string[] ss = target.Split('~');
			for(int i=0;i<ss.Length;i++){
				temp.Add(bool.Parse(ss[i]));
			}
		}
		return temp;
	}
	
	/// <summary>
	/// Removes every entry whose base id has no Content in the item XML, detected by an empty power
	/// lookup. Indices are collected in ascending order and removed from the last one back, so the
	/// earlier indices stay valid; for toDelete [1,4], index 4 is removed before 1.
	/// </summary>
	public void CheckErrorItemList(){
		List<int> toDelete = new List<int>();
		for(int i=0;i<itemList.Count;i++){
			List<string> temp = readXML(itemListXML,"id," + itemList[i].Split('_')[0] + ",power");
			if(temp.Count == 0){
				toDelete.Add(i);
			}
		}
		int koo = toDelete.Count-1;
		for(int i=0;i<toDelete.Count;i++){
			itemList.RemoveAt(toDelete[koo-i]);
		}
	}
	
	/// <summary>
	/// Index 0 holds the save header, and indexes 1 to 37 follow the order in which SaveNow writes
	/// fields. A missing or malformed field makes the parse throw partway, after some fields have
	/// already been overwritten.
	/// </summary>
	public void LoadSavedData(string sName){
		string[] loadDataSet = PlayerPrefs.GetString(sName).Split('|');
		
		magicPlanList = ReadList_string(loadDataSet[1]);
		
		itemList = ReadList_string(loadDataSet[2]);
		CheckErrorItemList();
		
		bookList = ReadList_string(loadDataSet[3]);
		
		magicSlot = ReadList_string(loadDataSet[4]);
		
		fieldBag = ReadList_string(loadDataSet[5]);

		checkingFieldBag = ReadList_string(loadDataSet[6]);
		
		worldTime = int.Parse(loadDataSet[7]);
		
		nowHp = float.Parse(loadDataSet[8]);		// 체력
		nowMp = float.Parse(loadDataSet[9]);		// 마법
		myGold = int.Parse(loadDataSet[10]);
		maxHP = float.Parse(loadDataSet[11]);       //최대체력
		maxMP = float.Parse(loadDataSet[12]);       //최대마나
		spellPoint = float.Parse(loadDataSet[13]);   //마법공격력
		attackPoint = float.Parse(loadDataSet[14]);   //공격력
		agility = float.Parse(loadDataSet[15]);       //민첩
		luck = float.Parse(loadDataSet[16]);      //운
		condition = float.Parse(loadDataSet[17]);      //컨디션
		def = float.Parse(loadDataSet[18]);           //방어력
		
		birding = bool.Parse(loadDataSet[19]);
		maxBagCount = int.Parse(loadDataSet[20]);
		sportStep = int.Parse(loadDataSet[21]);
		
		worldEventPart = int.Parse(loadDataSet[22]);
		
		switchList = ReadList_bool(loadDataSet[23]);
		
		myAnimals = ReadList_string(loadDataSet[24]);
		nowAnimal = loadDataSet[25];
		
		warpAngle = float.Parse(loadDataSet[26]);
		
		// The tent position is stored as "x,y,z" inside one field, because commas do not collide
		// with the '|' and '~' separators.
		tentingPos = new Vector3(float.Parse(loadDataSet[27].Split(',')[0]),float.Parse(loadDataSet[27].Split(',')[1]),float.Parse(loadDataSet[27].Split(',')[2]));
		
		GetComponent<WorldEvent>().nowEventStep = int.Parse(loadDataSet[28]);

		fame = float.Parse(loadDataSet[29]);
		
		merchantTimeList = ReadList_int(loadDataSet[30]);
		
		addtionalTime = int.Parse(loadDataSet[31]);
		
		battleTimesWithWarrior = int.Parse(loadDataSet[32]);
		
		touchedMapList = ReadList_string(loadDataSet[33]);
		
		equipList = ReadList_string(loadDataSet[34]);
		
		// Fields 35 to 37 are read only when present, so a shorter save leaves these three values
		// as they were in memory.
		if(loadDataSet.Length>35){
			historyList = ReadList_string(loadDataSet[35]);
		}
		if(loadDataSet.Length > 36){
			battleCountNearHome = int.Parse(loadDataSet[36]);
		}
		if(loadDataSet.Length > 37){
			lockingTendAndGoHome = bool.Parse(loadDataSet[37]);
		}
		
		// Any history entry containing "&61" sets flag 169.
		for(int i=0;i<historyList.Count;i++){
			if(historyList[i].Contains("&61")){
				switchList[169] = true;
			}
		}
		
		// Flag 157 stays set only if some history entry contains "&59".
		if(switchList[157]){
			bool keepWaiting = false;
			for (int i=0; i<historyList.Count; i++) {
				if (historyList[i].Contains("&59")) {
					keepWaiting = true;
				}
			}
			if (!keepWaiting) {
				switchList[157] = false;
			}
		}

		// Called after nowEventStep and the switches are restored, so that it sees the loaded
		// state.
		GetComponent<WorldEvent>().SetEventFile();
	}
	
	/// <summary>
	/// Joins the entries with '~'. An empty list gives an empty string, which ReadList_string turns
	/// back into an empty list; entries must not contain '~' or '|'.
	/// </summary>
	string MakeListString(List<string> lists){
		if(lists.Count == 0){
			return string.Empty;
		}
		string ss = lists[0];
		for(int i=1;i<lists.Count;i++){
			ss = ss + "~" + lists[i];
		}
		return ss;
	}
	
	string MakeListString_bool(List<bool> lists){
		if(lists.Count == 0){
			return string.Empty;
		}
		string ss = lists[0].ToString();
		for (int i=1; i<lists.Count; i++) {
			ss = ss + "~" + lists[i].ToString();
		}
		return ss;
	}
	
	string MakeListString_int(List<int> lists){
		if (lists.Count == 0) {
			return string.Empty;
		}
		string ss = lists [0].ToString ();
		for (int i=1; i<lists.Count; i++) {
			ss = ss + "~" + lists[i].ToString();
		}
		return ss;
	}

	/// <summary>
	/// The header is "worldTime,hh,scene"; for example, worldTime 53 gives hour 53 % 24 = 5, padded
	/// to "05". ",customName" is appended when a name is given now or one is already stored for
	/// this slot. The fields that follow must keep the order LoadSavedData reads.
	/// </summary>
	public void SaveNow(int num){

		string saveDataSet = string.Empty;
		
		string hourStr = (worldTime%24).ToString();
		if(hourStr.Length == 1){
			hourStr = "0" + hourStr;
		}
		
		string date = worldTime + "," + hourStr + "," + Application.loadedLevelName;
		if(customSaveName.Length > 0){
			date = worldTime + "," + hourStr + "," + Application.loadedLevelName + ",customName";
			// The custom name is stored under its own key as Base64 of its UTF-8 bytes, apart from
			// the save string.
			PlayerPrefs.SetString("customSaveName_"+num,System.Convert.ToBase64String(UTF8Encoding.UTF8.GetBytes(customSaveName)));
			customSaveName=string.Empty;
		} else if(PlayerPrefs.GetString("customSaveName_"+num).Length > 0){
			date = worldTime + "," + hourStr + "," + Application.loadedLevelName + ",customName";
			customSaveName=string.Empty;
		}
		
		saveDataSet =
			date+"|"+
			//기억술 리스트
			MakeListString(magicPlanList) + "|" +
			//아이템 리스트
			MakeListString(itemList) + "|" +
			//시작의서 리스트
			MakeListString(bookList) + "|" +
			//Slot 1,2,3
			MakeListString(magicSlot) + "|" +
			//소지품리스트
			MakeListString(fieldBag) + "|" +
			//가방에 있던 소지품 리스트
			MakeListString(checkingFieldBag) + "|" +
			worldTime + "|"+
			nowHp + "|"+
			nowMp + "|"+
			myGold + "|"+ 
			maxHP + "|" +       //최대체력
			maxMP + "|" +       //최대마나
			spellPoint + "|" +   //마법공격력
			attackPoint + "|" +   //공격력
			agility + "|" +       //민첩
			luck + "|" +      //운
			condition + "|" +      //컨디션
			def + "|" +
			birding.ToString () + "|" +
			maxBagCount + "|" +
			sportStep + "|" +
			worldEventPart + "|" +
			MakeListString_bool(switchList) + "|" +
			MakeListString(myAnimals) + "|" +
			nowAnimal + "|" +
			warpAngle + "|" +
			tentingPos.x + "," +
			tentingPos.y + "," +
			tentingPos.z + "|" +
			GetComponent<WorldEvent>().nowEventStep + "|" +
			fame + "|" +
			MakeListString_int(merchantTimeList) + "|" + 
			addtionalTime + "|" +
			battleTimesWithWarrior + "|" +
			MakeListString(touchedMapList) + "|" +
			MakeListString(equipList) + "|" +
			MakeListString(historyList) + "|" +
			
			battleCountNearHome + "|" +
			
			lockingTendAndGoHome.ToString();
			
		PlayerPrefs.SetString("saveData_"+num,saveDataSet);
	}
	
	/// <summary>
	/// The seeded lists are replaced later by ResetData or LoadSavedData. If an object named
	/// DataSet already exists, this copy destroys itself and skips loading XML, so only the first
	/// instance stays across scenes.
	/// </summary>
	void Awake () {
		screenRate = (float)Screen.width/Screen.height;
		
		for(int i=0;i<5;i++){
			equipList.Add("none");
		}
		for(int i=0;i<10;i++){
			merchantTimeList.Add(0);
		}
		if(GameObject.Find("DataSet") == null){
			gameObject.name = "DataSet";
			DontDestroyOnLoad(gameObject);
			GetXMLData();
		} else {
			Destroy(gameObject);
		}
	}
	
	public float ReadStat(float targetStat){
		return targetStat;
	}
	
	public void GetGold(int i){
		myGold += i;
	}
	
	/// <summary>
	/// Matches any entry whose text contains the base id, while CountBagItem requires an exact base
	/// id. The i-- keeps the index in place after RemoveAt, and itemCount 0 removes every match.
	/// For example, the bag [a_1,b_1,a_2] with id "a" and count 1 loses only a_1.
	/// </summary>
	public void RemoveBagItem(string id, int itemCount){
		int nowCount = 0;
		for(int i=0; i < fieldBag.Count; i++){
			if(fieldBag[i].Contains (id.Split('_')[0])){
				fieldBag.RemoveAt(i);
				nowCount ++;
				i--;
				if(nowCount >= itemCount && itemCount != 0) {
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Walks from the end of the list, so the copies added last are removed first. After a removal,
	/// i-- together with the smaller Count makes i2 step back by exactly one. For [x_1,y_1,x_2]
	/// with count 1, only x_2 is removed.
	/// </summary>
	public void RemoveItem(string id, int itemCount){
		int nowCount = 0;
		string justID = id.Split('_')[0];
		for(int i=0; i < itemList.Count; i++){
			int i2 = itemList.Count-1-i;
			if(itemList[i2].Split('_')[0] == justID){
				itemList.RemoveAt(i2);
				nowCount ++;
				i--;
				if(nowCount >= itemCount && itemCount != 0) {
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Any suffix on the id is dropped before numbering. With two rock-a entries already present,
	/// the new entry is "rock-a_3"; an empty id adds nothing.
	/// </summary>
	public void AddItem (string id) {
		string newItemID = id.Split('_')[0];
		if (newItemID.Length > 0) {
			int itemCount = CountItem(newItemID);
			itemList.Add(newItemID + "_" + (itemCount+1).ToString());
		}
	}
	
	/// <summary>
	/// Unlike AddItem, the id is used as given, without removing a suffix.
	/// </summary>
	public void AddMagic(string id){
		int itemCount = CountMagic(id);
		magicPlanList.Add(id + "_" + (itemCount+1).ToString());
	}
	
	/// <summary>
	/// s is "shape,color,size". Fields come back as type, power, needMp, spPower, so shapeMp holds
	/// the shape's spPower and shapeSpPower holds its needMp. Example: shape power 10, spPower 0.5,
	/// needMp 4; color power 0.2, needMp 2; size of type saveMp with power 0.25 and needMp 1;
	/// spellPoint 10. Power is (10+10×1.5)×1.2 = 30, and MP is (4+2+1)×0.75 = 5.25, shown as 5.
	/// </summary>
	public string MakeMergedMagicPlanExplain(string s){
		string ss = string.Empty;
		string shape = s.Split(',')[0].Split('_')[0];
		string color = s.Split(',')[1].Split('_')[0];
		string size = s.Split(',')[2].Split('_')[0];
		float shapePower = 0;
		float colorPower = 0;
		float sizePower = 0;
		float shapeMp = 0;
		float sizeMp = 0;
		float shapeSpPower = 0;
		float colorSpPower = 0;
		float saveMp = 0;
		if(shape != string.Empty){
			List<string> temp = readXML(magicPlanListXML,"id,"+shape+",type,power,needMp,spPower");
			shapePower = float.Parse(temp[1]);
			shapeMp = float.Parse(temp[3]);
			shapeSpPower = float.Parse(temp[2]);
			if(color != string.Empty){
				List<string> temp2 = readXML(magicPlanListXML,"id,"+color.Split ('_')[0]+",type,power,needMp,spPower");
				colorPower = float.Parse(temp2[1]);
				colorSpPower = float.Parse(temp2[2]);
			}
			if(size != string.Empty){
				List<string> temp3 = readXML(magicPlanListXML,"id,"+size.Split('_')[0]+",type,power,needMp,spPower");
				sizePower = float.Parse(temp3[1]);
				sizeMp = float.Parse(temp3[2]);
				if(temp3[0] == "saveMp"){
					saveMp = sizePower;
				}
			}
		} else {
			ss = GetUIText(33);
		}
		
		string cond = string.Empty;
		// Shows the fatigue bonus while condition is below 20; at condition 0 that is
		// round(2×1.5×1.2) = "+4".
		if(condition < 20){
			cond = "+" + Mathf.Round(readConStat(spellPoint)*(1+shapeMp)*(1+colorPower));
		}
		
		ss =
			GetUIText(19) + " " + Mathf.Round(
				//스탯     = (shape.power + point*add)*(1+color.power)
				(shapePower + spellPoint*(1+shapeMp))*(1+colorPower)) + cond + "\n" +
			GetUIText(20) + 
				 Mathf.Round(
				//mpDecreAmount = (shapeMp + colorSpPower + sizeSpPower) * (1-saveMp)
					((shapeSpPower+colorSpPower+sizeMp)*(1-(saveMp)))
				);
				
		// A shape power of 0, which includes an empty shape, gives an empty string.
		if(shapePower == 0){
			ss = string.Empty;
		}
			
		return ss;
	}
	
	/// <summary>
	/// Returns round(st × (20 − condition)/100) while condition is below 20, and 0 otherwise. For
	/// example, condition 5 with st 40 gives 6.
	/// </summary>
	public float readConStat(float st){
		float fatigue = (20-condition)*0.01f;
		if(fatigue<0){
			fatigue = 0f;
		}
		if(fatigue>0){
			return Mathf.Round(st*fatigue);
		}
		return 0;
	}
	
	/// <summary>
	/// Returns "pow,mp,type,sprite,sound,shakeTime,putTime,damageTime,circleSize". The shape must
	/// match a Content entry, because all ten fetched fields are indexed. Unlike
	/// MakeMergedMagicPlanExplain, the fatigue bonus is added to spellPoint inside the formula, and
	/// MP is not rounded. With the earlier numbers, (10+12×1.5)×1.2 = 33.6, which rounds to 34.
	/// </summary>
	public string MergedMagicStat(string s){
		string ss = string.Empty;
		string shape = s.Split(',')[0].Split('_')[0];
		string color = s.Split(',')[1].Split('_')[0];
		string size = s.Split(',')[2].Split('_')[0];
		float shapePower = 0;
		float colorPower = 0;
		float sizePower = 0;
		float shapeMp = 0;
		float sizeMp = 0;
		float shapeSpPower = 0;
		float colorSpPower = 0;
		float saveMp = 0;
		List<string> temp = new List<string>();
		if(shape != string.Empty){
			temp = readXML(magicPlanListXML,"id,"+shape+",type,power,needMp,sprite,sound,shakeTime,spPower,putTime,damageTime,circleSize");
			shapePower = float.Parse(temp[1]);
			shapeSpPower = float.Parse(temp[2]);
			shapeMp = float.Parse(temp[6]);
			if(color != string.Empty){
				List<string> temp2 = readXML(magicPlanListXML,"id,"+color.Split ('_')[0]+",type,power,needMp,spPower");
				colorPower = float.Parse(temp2[1]);
				colorSpPower = float.Parse(temp2[2]);
			}
			if(size != string.Empty){
				List<string> temp3 = readXML(magicPlanListXML,"id,"+size.Split('_')[0]+",type,power,needMp,spPower");
				sizePower = float.Parse(temp3[1]);
				sizeMp = float.Parse(temp3[2]);
				if(temp3[0] == "saveMp"){
					saveMp = sizePower;
				}
			}
		} 

		// 갱신할 정보는 컨디션용 pow / spell pow용 raw pow / 맞는 애니메이션 관련한 sprite와 sound / 데미지 텀으로 사용될 putTime / 데미지용 damageTime / 파티클 스폰 구슬 사이즈

		ss =
			//pow
			Mathf.Round(	(shapePower + (spellPoint+readConStat(spellPoint))*(1+shapeMp))
				*(1+colorPower)) + "," +
			//mpDecreAmount
			((shapeSpPower+colorSpPower+sizeMp)*(1-(saveMp))) + "," +
			//type
			temp[0] + "," +
			//sprite
			temp[3] + "," +
			//sound
			temp[4] + "," +
			//shakeTime
			temp[5] + "," +
			//putTime
			temp[7] + "," +
			//damageTime
			temp[8] + "," +
			//circleSize
			temp[9]
		;
			
		return ss;
	}
	
	/// <summary>
	/// Substitutes "#power" with the raw power for types containing dmg or sprit, and with
	/// power×100 plus "%" for amp and saveMp, so 0.25 becomes "25%". Any other type gives an empty
	/// string.
	/// </summary>
	public string MakeMagicPlanExplain(string id){
		string ss = string.Empty;
		List<string> temp = readXML(magicPlanListXML,"id,"+id+",type,power,needMp,explain_"+language);
		if(temp[0].Contains("dmg") || temp[0].Contains ("sprit")){
			ss = temp[3].Replace("#power",temp[1]);
		}
		else if(temp[0] == "amp" || temp[0] == "saveMp"){
			ss = temp[3].Replace("#power",float.Parse(temp[1])*100+"%");
		}
		return ss;
	}
	
	/// <summary>
	/// Compares base ids on both sides, so "rock-a_2" counts every rock-a entry; CountBagItem does
	/// the same for the field bag.
	/// </summary>
	public int CountItem(string targetID){
		targetID = targetID.Split('_')[0];
		int count = 0;
		for(int i=0; i < itemList.Count; i++){
			if(itemList[i].Split('_')[0] == targetID){
				count ++;
			}
		}
		
		return count;
	}
	
	public int CountBagItem(string targetID){
		targetID = targetID.Split('_')[0];
		int count = 0;
		for(int i=0; i < fieldBag.Count; i++){
			if(fieldBag[i].Split('_')[0] == targetID){
				count ++;
			}
		}

		return count;
	}
	
	/// <summary>
	/// targetID is compared as given, so it must already be a base id with no suffix.
	/// </summary>
	public int CountMagic(string targetID){
		int count = 0;
		for(int i=0; i < magicPlanList.Count; i++){
			if(magicPlanList[i].Split('_')[0] == targetID){
				count ++;
			}
		}
		return count;
	}
	
	/// <summary>
	/// nodes is "key,value,field1,...". For each Content whose key child's text equals value, the
	/// texts of the listed fields are appended in order, so several matches run together in one
	/// list. No match gives an empty list, which CheckErrorItemList relies on. A Content lacking a
	/// named child makes SelectSingleNode return null, and the InnerText access then throws.
	/// </summary>
	public List<string> readXML(XmlDocument xmld,string nodes){
		string[] nodeArray = nodes.Split(',');
		List<string> temp = new List<string>();
		foreach(XmlNode xnode in xmld.SelectNodes("Contents/Content")) {
			if(xnode.SelectSingleNode(nodeArray[0]).InnerText == nodeArray[1]){
				for(int i=2;i<nodeArray.Length;i++){
					temp.Add(xnode.SelectSingleNode(nodeArray[i]).InnerText);
				}
			}
		}
		return temp;
	}
	
	/// <summary>
	/// Same as readXML, but only considers Content elements whose enabled child's text is exactly
	/// "true".
	/// </summary>
	public List<string> readXML_enabled(XmlDocument xmld,string nodes){
		string[] nodeArray = nodes.Split(',');
		List<string> temp = new List<string>();
		foreach(XmlNode xnode in xmld.SelectNodes("Contents/Content")) {
			if(xnode.SelectSingleNode("enabled").InnerText == "true" && xnode.SelectSingleNode(nodeArray[0]).InnerText == nodeArray[1].ToString()){
				for(int i=2;i<nodeArray.Length;i++){
					temp.Add(xnode.SelectSingleNode(nodeArray[i]).InnerText);
				}
			}
		}
		return temp;
	}
	
	/// <summary>
	/// Plays the score-up sound after two seconds and posts the sum of scoreList values indexed by
	/// each history id. Every scoreList line used must parse as a float.
	/// </summary>
	public void PlayScoreSound(string key){
		Invoke("PlayScoreUpSound",2);
		float currentScore = 0;
		for(int i=0; i < historyList.Count; i++){
			currentScore += float.Parse(scoreList[int.Parse(historyList[i].Split('&')[1])]);
		}
		GetComponent<GPGSManager>().PostScore(currentScore);
	}
	
	void PlayScoreUpSound(){
		PlaySound("scoreUp");
	}
	
	/// <summary>
	/// An unset soundEffect key reads as 0, so sound effects play by default.
	/// </summary>
	public void PlaySound(string s){
		if(PlayerPrefs.GetInt("soundEffect")==0){
			AudioClip soundSource = Resources.Load("Sounds/"+s) as AudioClip;
			audio.PlayOneShot(soundSource);
		}
	}
	
	public void PlayBGMSound(string s){
		if(PlayerPrefs.GetInt("bgm")==0){
			// Requesting the track that is already current does nothing, so it does not restart.
			if(nowBGMname != s){
				nowBGMname = s;
				StopSound();
				bgmSound = Resources.Load("Sounds/"+s) as AudioClip;
				audio.clip = bgmSound;
				audio.loop=true;
				audio.Play();
			}
		}
	}
	
	/// <summary>
	/// After the five XML tables, each text file line is split, and the part after the first
	/// separator is kept, up to any next separator: '`' for uiText and infoText, '/' for the
	/// others. Text in '/'-separated files therefore cannot contain '/'. achievementID takes the
	/// second comma field with its quotes turned into spaces and then trimmed.
	/// </summary>
	private void GetXMLData() {
		
		textAsset=(TextAsset)Resources.Load("XML/fieldEventList", typeof(TextAsset));
		fieldEventListXML.LoadXml (textAsset.text);
		
		textAsset=(TextAsset)Resources.Load("XML/magicPlanList", typeof(TextAsset));
		magicPlanListXML.LoadXml (textAsset.text);
	
		textAsset=(TextAsset)Resources.Load("XML/itemList", typeof(TextAsset));
		itemListXML.LoadXml(textAsset.text);
		
		textAsset=(TextAsset)Resources.Load("XML/sportsList", typeof(TextAsset));
		sportsListXML.LoadXml(textAsset.text);
		
		textAsset=(TextAsset)Resources.Load("XML/warriorList", typeof(TextAsset));
		warriorListXML.LoadXml(textAsset.text);
		
		
		textAsset=(TextAsset)Resources.Load("XML/uiText_txt_" + language, typeof(TextAsset));
		string[] paragraphs = textAsset.ToString().Split('\n');
		uiText_txt = new string[paragraphs.Length];
		for (int i=0; i<paragraphs.Length; i++) {
			if (paragraphs[i].Length>0) {
				uiText_txt[i] = paragraphs[i].Split('`')[1];
			}
		}
		
		textAsset=(TextAsset)Resources.Load("XML/fieldEventTalk_txt_" + language, typeof(TextAsset));
		paragraphs = textAsset.ToString().Split('\n');
		fieldEventTalk_txt = new string[paragraphs.Length];
		for (int i=0; i<paragraphs.Length; i++) {
			if (paragraphs[i].Length>0) {
				fieldEventTalk_txt[i] = paragraphs[i].Split('/')[1];
			}
		}
		
		textAsset=(TextAsset)Resources.Load("XML/fieldTalk_txt_" + language, typeof(TextAsset));
		paragraphs = textAsset.ToString().Split('\n');
		fieldTalk_txt = new string[paragraphs.Length];
		for (int i=0; i<paragraphs.Length; i++) {
			if (paragraphs[i].Length>0) {
				fieldTalk_txt[i] = paragraphs[i].Split('/')[1];
			}
		}
		
		textAsset=(TextAsset)Resources.Load("XML/progressList_" + language, typeof(TextAsset));
		paragraphs = textAsset.ToString().Split('\n');
		historyText_txt = new string[paragraphs.Length];
		for (int i=0; i<paragraphs.Length; i++) {
			if (paragraphs[i].Length>0) {
				historyText_txt[i] = paragraphs[i].Split('/')[1];
			}
		}
		
		textAsset=(TextAsset)Resources.Load("XML/progressList_id", typeof(TextAsset));
		paragraphs = textAsset.ToString().Split('\n');
		achievementID = new string[paragraphs.Length];
		for (int i=0; i<paragraphs.Length; i++) {
			if (paragraphs[i].Length>0) {
				achievementID[i] = paragraphs[i].Split(',')[1].Replace('"',' ').Trim();
			}
		}
		
		textAsset=(TextAsset)Resources.Load("XML/progressList_score", typeof(TextAsset));
		scoreList = textAsset.ToString().Split('\n');
		
		textAsset=(TextAsset)Resources.Load("XML/infoText_txt_" + language, typeof(TextAsset));
		paragraphs = textAsset.ToString().Split('\n');
		infoText_txt = new string[paragraphs.Length];
		for (int i=0; i<paragraphs.Length; i++) {
			if (paragraphs[i].Length>0) {
				infoText_txt[i] = paragraphs[i].Split('`')[1];
			}
		}
		
		textAsset=(TextAsset)Resources.Load("XML/nameList_" + language, typeof(TextAsset));
		nameList = textAsset.ToString().Split('\n');
		
	}
	
	/// <summary>
	/// Indexes the array directly, so an index past the end throws, and a blank source line yields
	/// null.
	/// </summary>
	public string GetInfoText(int i){
		string ss = infoText_txt[i];
		return ss;
	}
	
	public void StopSound(){
		audio.Stop();
	}
	
	public string GetUIText(int i){
		string ss = uiText_txt[i];
		return ss;
	}
	
	/// <summary>
	/// Returns the text after ':' on the first line whose key equals s, or an empty string when no
	/// line matches.
	/// </summary>
	public string readCharacterName(string s){
		string ss = string.Empty;
		for(int i=0;i<nameList.Length;i++){
			string[] ns = nameList[i].Split(':');
			if(ns[0] == s){
				ss = ns[1];
				break;
			}
		}
		return ss;
	}
}
