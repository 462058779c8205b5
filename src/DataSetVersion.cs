using UnityEngine;
using System.Collections;

public partial class DataSet : MonoBehaviour {
	
	// No version server is known to this build, so the running version counts as current.
	IEnumerator CheckVersion() {
		PlayerPrefs.SetInt("vChecking", 1);
		yield break;
	}
}
