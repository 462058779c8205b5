/*
 * Fades a full-screen Image in, holds it for times seconds, fades it out and destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class WhiteScreenEffect : MonoBehaviour {
	
	private Image panel;
	private bool vanish;
	private bool open;
	public float openSpeed;
	public float closeSpeed;
	public float times;
	public float mainColor = 1;
	
	//Initialization
	void Start () {
		panel = this.GetComponent<Image>();
		panel.color = new Color(1, 1, 1, 0);
		open = true;
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		if (open) {
			if (panel.color.a < 1) {
				// The RGB is read from mainColor on every step, so a value set after creation
				// still tints the fade.
				panel.color = new Color(mainColor, mainColor, mainColor, panel.color.a+openSpeed);
			} else {
				open = false;
				// A times of 100 or more leaves the panel opaque with no fade-out.
				if (times < 100) {
					Invoke("SetClose", times);
				}
			}
		}
		
		if (vanish) {
			if (panel.color.a > 0) {
				panel.color = new Color(mainColor, mainColor, mainColor, panel.color.a-closeSpeed);
			} else {
				Destroy(gameObject);
			}
		}
	}
	
	
	
	
	void SetClose () {
		vanish = true;
	}
}
