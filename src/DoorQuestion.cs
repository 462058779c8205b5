/*
 * Fills a door confirmation panel with preview rows of the field bag, the magic slots and the
 * current pet, all built once in Start. The item and magic buttons are clones made non-interactive
 * purely for display. Each row is centred by shifting its content panel by half its width. Each
 * list is destroyed and rebuilt when shown, and the placeholder "none" texts are removed when a
 * row has entries. The Show*Panel methods open the full sub-windows, and CloseDoorPanel closes the
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DoorQuestion : MonoBehaviour
{
    /// <summary>
    /// Keep the spawned preview buttons so a rebuild can destroy the previous set.
    /// </summary>
    private List<GameObject> bagButtonList = new List<GameObject>();
	private List<GameObject> magicButtonList = new List<GameObject>();
	private Vector2 iniPos3;
	private GameObject contentsPanel3;
	private Vector2 iniSizeDelta3;
	private Vector2 iniPos6;
	private GameObject contentsPanel6;
	private DataSet dataSet;
	private RoomCenter roomCenter;

    // Use this for initialization
    void Start()
    {
		dataSet=GameObject.Find("DataSet").GetComponent<DataSet> ();
		iniPos3=GameObject.Find("iniPos3").GetComponent<RectTransform>().anchoredPosition;
		contentsPanel3=GameObject.Find("rectPanel3").gameObject;
		iniSizeDelta3=contentsPanel3.GetComponent<RectTransform>().sizeDelta;
		iniPos6=GameObject.Find("iniPos6").GetComponent<RectTransform>().anchoredPosition;
		contentsPanel6=GameObject.Find("rectPanel6").gameObject;
		roomCenter = GameObject.Find("RoomCenter").GetComponent<RoomCenter>();
		ShowBagList ();
		ShowMagicList ();
		CheckPat ();
    }

	void ShowPatPanel(){
		// Cleared before opening a sub-window; CloseDoorPanel sets it back to true.
		roomCenter.cameraToIniPos = false;
		roomCenter.CreateWindow ("patListPanel");
	}

	void ShowBagPanel(){
		roomCenter.cameraToIniPos = false;
		roomCenter.CreateWindow ("myBagPanel");
	}
	void ShowMagicPanel(){
		// With no magic plans, info pop-up 52 is shown instead of the magic window.
		if (dataSet.magicPlanList.Count == 0) {
			roomCenter.ShowInfoPopWindow (52);
		} else {
			roomCenter.cameraToIniPos = false;
			roomCenter.CreateWindow ("magicPanel");
		}
	}

	void ShowBagList(){
		for(int i =0; i < bagButtonList.Count; i++){
			Destroy(bagButtonList[i]);
		}
		bagButtonList.Clear ();
		for(int i=0;i<dataSet.fieldBag.Count;i++){
			string s=dataSet.fieldBag[i];
			GameObject mPre =(GameObject)Instantiate (Resources.Load("UIPanel/Buttons/itemListButton") as GameObject,transform.position,Quaternion.identity)as GameObject;
			// Behaviour scripts and Button interaction are turned off so the clone only displays
			// an icon.
			mPre.GetComponent<ButtonBasic> ().enabled = false;
			mPre.GetComponent<ItemListButton> ().enabled = false;
			mPre.GetComponent<Button> ().interactable = false;
			mPre.transform.Find("Image").GetComponent<Image> ().sprite = Resources.Load("Item/itemSprite_"+s, typeof(Sprite)) as Sprite;
			bagButtonList.Add (mPre);	
			mPre.transform.SetParent (contentsPanel3.transform);
			// Items are 50 units apart. Past three, the row shifts left 25 per extra item and the
			// panel widens 50 per extra item. With five items, offsets run -50 to 150 and the
			// panel grows by 100.
			if (dataSet.fieldBag.Count > 3) {
				mPre.GetComponent<RectTransform> ().anchoredPosition = iniPos3+new Vector2 (50 * i - 25 * (dataSet.fieldBag.Count - 3), 0);
			} else {
				mPre.GetComponent<RectTransform> ().anchoredPosition = iniPos3+new Vector2 (50 * i , 0);
			}
			mPre.name ="bagButton_confirming_" + i;
			mPre.transform.localScale=mPre.transform.localScale*roomCenter.multiRatio*0.6f;
		}
		if(bagButtonList.Count>3){
			contentsPanel3.GetComponent<RectTransform> ().sizeDelta = iniSizeDelta3+new Vector2(50 * (dataSet.fieldBag.Count-3),0);
		}
		// Puts the content panel's x at half its width, after any widening.
		contentsPanel3.GetComponent<RectTransform> ().anchoredPosition = 
			new Vector2(contentsPanel3.GetComponent<RectTransform>().rect.width/2f,contentsPanel3.GetComponent<RectTransform> ().anchoredPosition.y);
		if (bagButtonList.Count>0 &&GameObject.Find ("nonetext_bag")) {
			Destroy (GameObject.Find ("nonetext_bag").gameObject);
		}
	}
    void CloseDoorPanel()
    {
		roomCenter.cameraToIniPos = true;
		roomCenter.CloseWindow ();

    }

	void ShowMagicList(){
		for (int i = 0; i < magicButtonList.Count; i++) {
			Destroy (magicButtonList [i]);
		}
		magicButtonList.Clear ();
		for (int i = 0; i <dataSet.magicSlot.Count; i++) {
			// Slots of length 3 or less are skipped, but positions still use the slot index, so
			// skipped slots leave gaps. Used entries need at least three comma-separated fields.
			if (dataSet.magicSlot [i].Length > 3) {
				string[] s = dataSet.magicSlot [i].Split (',');
				GameObject mPre = (GameObject)Instantiate (Resources.Load ("UIPanel/Buttons/magicPlanButton2") as GameObject, transform.position, Quaternion.identity)as GameObject;
				mPre.GetComponent<ButtonBasic> ().enabled = false;
				mPre.GetComponent<MagicPlanButton> ().enabled = false;
				mPre.GetComponent<Button> ().interactable = false;
				for (int mi = 0; mi < 3; mi++) {
					if (s [mi].Length > 0) {
						// The part before the first '_' names the magic circle sprite; empty
						// fields keep the default image.
						mPre.transform.Find ("mImage_" + mi).GetComponent<Image> ().sprite = Resources.Load ("Magic/magicCircle_" + s [mi].Split ('_') [0], typeof(Sprite)) as Sprite;
					}
				}
				magicButtonList.Add (mPre);	
				mPre.transform.SetParent (contentsPanel6.transform);
				mPre.GetComponent<RectTransform> ().anchoredPosition = 
					iniPos6+new Vector2 (50 * i, 0);
				mPre.name = "magicButton_confirming_" +i;
				mPre.transform.localScale=mPre.transform.localScale*roomCenter.multiRatio*0.6f;
			}
		}
		contentsPanel6.GetComponent<RectTransform> ().anchoredPosition = 
			new Vector2(contentsPanel6.GetComponent<RectTransform>().rect.width/2f,contentsPanel6.GetComponent<RectTransform> ().anchoredPosition.y);
		if (magicButtonList.Count>0 &&GameObject.Find ("nonetext_magic")) {
			Destroy (GameObject.Find ("nonetext_magic").gameObject);
		}
	
	}
	void CheckPat(){
		// A non-empty nowAnimal shows its illustration and removes the placeholder; otherwise the
		// image is hidden.
		if (dataSet.nowAnimal.Length > 0) {
			if (GameObject.Find ("nonetext_pat")) {
				Destroy (GameObject.Find ("nonetext_pat").gameObject);
			}
			transform.Find("doorPanel_sub/patImage").GetComponent<Image>().enabled=true;
			transform.Find("doorPanel_sub/patImage").GetComponent<Image>().sprite =
					Resources.Load("Illust/pat_"+dataSet.nowAnimal, typeof(Sprite)) as Sprite;
		}else{
			transform.Find("doorPanel_sub/patImage").GetComponent<Image>().enabled=false;
		}
	}



}
