/*
 * Shows a full-screen illustration panel that fades in when created, swaps its sprite with a short
 * cross-fade, and fades out and destroys itself on request. The private methods only set flags,
 * and Update advances each active fade a little every frame. Sprites are loaded by name from the
 * Resources "Illust/" folder.
 */
using UnityEngine;

public class BlackImagePanel : MonoBehaviour {

	private
	CanvasGroup
	cg;
	
	private 
	UnityEngine.UI.Image
	mainImage;
	
	private 
	string
	nowImageName = string.Empty;
	
	private 
	bool
	fadeIn = true;
	
	private
	bool
	imageFadeIn;
	
	private
	bool
	imageFadeOut;
	
	private
	bool
	fadeOut;
	
	private
	bool
	reset;

	void Start () {
		cg = GetComponent<CanvasGroup> ();
		cg.alpha = 0;
		this.mainImage = transform.Find ("mainImage").GetComponent<UnityEngine.UI.Image> ();
	}

	void Update () {
	
		if (fadeIn) {

			// The group alpha rises by 0.3 per second, so a full fade from 0 takes about 3.3
			// seconds.
			if (cg.alpha < 1.0f) {
				cg.alpha += 0.3f*Time.deltaTime;
			} else {
				fadeIn = false;
			}
		}
		
		if (fadeOut) {
			if (cg.alpha > 0.0f) {
				cg.alpha -= 0.3f*Time.deltaTime;
			} else {
				Destroy (this.gameObject);
			}
		}
		
		if (imageFadeOut) {
			if (this.mainImage.color.a > 0.0f) {
				// The image alpha changes by 3.0 per second, about a third of a second for a full
				// fade, and the colour stays white so only transparency changes.
				this.mainImage.color = new Color (1.0f, 1.0f, 1.0f, this.mainImage.color.a-3.0f*Time.deltaTime);
			} else {
				imageFadeOut = false;
			}
		}

		if (this.imageFadeIn) {
			if (this.mainImage.color.a < 1.0f) {
				this.mainImage.color = new Color (1.0f, 1.0f, 1.0f, this.mainImage.color.a+3.0f*Time.deltaTime);
			} else {
				imageFadeIn = false;
			}
		}
		
		// The reset step fades the current sprite out, loads nowImageName only once it is
		// transparent, then hands over to imageFadeIn, which gives the cross-fade.
		if (this.reset) {
			if (this.mainImage.color.a > 0.0f) {
				this.mainImage.color = new Color (1.0f, 1.0f, 1.0f, this.mainImage.color.a-3.0f*Time.deltaTime);
			} else {
				this.mainImage.sprite = (Sprite)Resources.Load ("Illust/"+nowImageName, typeof(Sprite));
				this.imageFadeIn = true;
				this.reset = false;
			}
		}
	
	}

	private void ImageFadeOut() {
		this.imageFadeOut = true;
	}
	
	private void ImageFadeIn() {
		this.imageFadeIn = true;
	}
		
	private void SetImage(string imageName) {
		// SetImage can be called before Start has looked up the child image.
		if (this.mainImage == null) {
			this.mainImage = transform.Find ("mainImage").GetComponent<UnityEngine.UI.Image> ();
		}

		// The first image is shown at once without a fade, and every later image goes through the
		// reset path.
		if (this.nowImageName.Length == 0) {
			this.mainImage.sprite = (Sprite)Resources.Load ("Illust/"+imageName, typeof(Sprite));
			this.nowImageName = imageName;
		} else {
			this.nowImageName = imageName;
			this.imageFadeIn = false;
			this.reset = true;
		}
	}

	private void CloseWindow() {
		fadeOut = true;
	}
}
