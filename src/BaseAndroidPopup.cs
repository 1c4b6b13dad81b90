/*
 * Holds popup text and reports results through ActionComplete; dismissal reports CLOSED, then
 * destroys the popup's GameObject.
 */
using UnityEngine;

public class BaseAndroidPopup : MonoBehaviour {

	public string title;
	public string message;

	public event System.Action<AndroidDialogResult> ActionComplete = delegate {}; 


	public void onDismissed(string data) {
		ActionComplete(AndroidDialogResult.CLOSED);
		Destroy(gameObject);
	
	}
	
	protected void DispatchAction(AndroidDialogResult res) {
		ActionComplete(res);
	}
	
}
