/*
 * Fills the magic list window with three slots from dataSet.magicSlot, each a comma-separated list
 * of three plan ids, and casts the chosen slot through the FieldEvent on mother. Start caches each
 * usable slot's merged stats in parallel arrays indexed by slot. UseMagic checks MP, copies those
 * values into the FieldEvent and sends it Magic, then closes the window.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class MagicListWindow : MonoBehaviour {
	
	DataSet dataSet;
	
	/// <summary>
	/// Not assigned here; it must be set before UseMagic runs.
	/// </summary>
	public GameObject mother;
	Player_play player;
	
	float[] powers;
	float[] needMp;
	string[] sprites;
	string[] types;
	string[] sounds;
	string[] shakeTimes;
	string[] putTimes;
	string[] damageTimes;
	string[] circleSizes;
	
	PlayCenter playCenter;
	
	/// <summary>
	/// Set after a successful cast, so CloseWindow leaves the character info button disabled.
	/// </summary>
	bool useOK;
	
	void Start () {
		
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playCenter.cInfoButton.interactable = false;
		
		player = GameObject.Find("player").GetComponent<Player_play>();
		
		powers = new float[3];
		needMp = new float[3];
		types = new string[3];
		sprites = new string[3];
		sounds = new string[3];
		shakeTimes = new string[3];
		putTimes = new string[3];
		damageTimes = new string[3];
		circleSizes = new string[3];
		
		for ( int i=0 ; i < 3 ; i++ ) {
			
			for ( int j=0 ; j < 3 ; j++ ) {
				
				// Position j of slot i, cut at the first underscore, names the circle sprite; an
				// empty position shows the basic plan image for that position.
				string spriteS = dataSet.magicSlot[i].Split(',')[j].Split('_')[0];
				
				
				if ( spriteS != string.Empty ) {

					// Only the first position decides whether the slot is usable; its stats come
					// from MergedMagicStat over the whole slot.
					if ( j == 0 ) {
						
						string[] tempS = dataSet.MergedMagicStat( dataSet.magicSlot[i] ).Split(',');
						// Power adds the converted value of spellPoint plus the player's
						// animalUpSpellPoint to the merged base power.
						powers[i] = float.Parse(tempS[0]) + dataSet.readConStat(dataSet.spellPoint + player.animalUpSpellPoint);
						needMp[i] = float.Parse(tempS[1]);
						types[i] = tempS[2];
						
						sprites[i] = tempS[3];
						sounds[i] = tempS[4];
						shakeTimes[i] = tempS[5];
						putTimes[i] = tempS[6];
						damageTimes[i] = tempS[7];
						circleSizes[i] = tempS[8];
						
					}
					
					transform.Find("magicListWindow_sub/button_slot_"+i+"/pos_"+j).GetComponent<Image>().sprite = Resources.Load("Magic/magicCircle_"+spriteS, typeof(Sprite)) as Sprite;
					
				} else {
					
					if (j==0) {
						// An empty first position disables the slot button and dims it to 0.4
						// alpha, leaving that slot's array entries unset.
						transform.Find("magicListWindow_sub/button_slot_"+i).GetComponent<Button>().enabled = false;
						transform.Find("magicListWindow_sub/button_slot_"+i).GetComponent<Image>().color = new Color(1,1,1,0.4f);
					}
					
					transform.Find("magicListWindow_sub/button_slot_"+i+"/pos_"+j).GetComponent<Image>().sprite = Resources.Load("Magic/magicPlan_basic_"+j, typeof(Sprite)) as Sprite;
				}
				
			}
			transform.Find("magicListWindow_sub/infoText_"+i).GetComponent<Text>().text = dataSet.MakeMergedMagicPlanExplain( dataSet.magicSlot[i] );
			
		}
		
	}
	
	void UseMagic ( int magicNum ) {


		// With too little MP, nothing is sent to mother and popup 3 is shown through the
		// FieldEvent's PlayCenter.
		if ( dataSet.nowMp >= needMp[magicNum] ) {
			


			mother.GetComponent<FieldEvent>().nowMagicPower = powers[magicNum];
			mother.GetComponent<FieldEvent>().nowNeedMp = needMp[magicNum];
			// Power and MP cost are set before the Magic message is sent; the other cast details
			// are set after it.
			mother.SendMessage("Magic",magicNum);
			
			mother.GetComponent<FieldEvent>().nowMagicType = types[magicNum];
			mother.GetComponent<FieldEvent>().magicSpriteName = sprites[magicNum];
			mother.GetComponent<FieldEvent>().magicSound = sounds[magicNum];
			mother.GetComponent<FieldEvent>().magicShakeTime = float.Parse(shakeTimes[magicNum]);
			mother.GetComponent<FieldEvent>().magicPutTime = float.Parse(putTimes[magicNum]);
			mother.GetComponent<FieldEvent>().magicDamageTime = float.Parse(damageTimes[magicNum]);
			mother.GetComponent<FieldEvent>().circleSize = float.Parse(circleSizes[magicNum]);
			
			useOK = true;
			
			CloseWindow();
		} else {
			mother.GetComponent<FieldEvent>().playCenter.ShowInfoPopWindow(3);
		}
	}
	
	void CloseWindow () {
		if (useOK == false) {
			playCenter.cInfoButton.interactable = true;
		}
		
		transform.Find("magicListWindow_sub").GetComponent<Animator>().Play ("getItemWindow_close");
		playCenter.CloseListWindow ();
	}
	
}
