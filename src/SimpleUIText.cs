/*
 * Fills the attached Text at Start with DataSet.GetUIText(num), turning each "nn" into a line
 * break.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleUIText : MonoBehaviour {

  public int num;
  // Use this for initialization
  void Start () {
    GetComponent<Text>().text = GameObject.Find("DataSet").GetComponent<DataSet>().GetUIText(num).Replace("nn", "\n");
  }
}
