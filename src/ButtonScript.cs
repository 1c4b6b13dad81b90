/*
 * Serves as a target for UI button events: it plays the "Pressed" animation on an assigned
 * Animator, forwards valid and cancel sounds to the MenuSounds singleton only when one exists, and
 * opens web pages, the platform store page or the Everyplay view.
 */
using UnityEngine;

public class ButtonScript : MonoBehaviour {
	public Animator controller;
	
	public void Press() {
		controller.Play("Pressed");
	}
	
	public void ValidSound() {
		if(MenuSounds.Instance != null)
			MenuSounds.Instance.ValidSound();
	}
	public void CancelSound() {
		if(MenuSounds.Instance != null)
			MenuSounds.Instance.CancelSound();
	}
	
	public void OpenWebPage(string url) {
		Application.OpenURL(url);
	}

	public void OpenWebPageLoc(string loc_url) 
	{
		// Resolves loc_url through the localization system, passing a fixed default address,
		// before opening the result.
		string url = I2.Loc.ScriptLocalization.GetOrTerm(loc_url, "http://www.game-site.example", false);
		OpenWebPage(url);
	}
	
	public void PMCFApp() {
		// On any other platform this does nothing.
		if(Application.platform == RuntimePlatform.Android) {
			Application.OpenURL("https://play.google.com/store/apps/details?id=YOUR_ANDROID_APP_ID");
		} else if(Application.platform == RuntimePlatform.IPhonePlayer) {
			IOSNativeUtility.RedirectToAppStoreRatingPage("YOUR_IOS_APP_ID");
		}
	}
	
	public void ShowEveryPlay() {
		Everyplay.Show();
	}
}
