/*
 * Sets up PlayerPrefsSerializer at startup and writes the save two seconds after the latest
 * change, restarting that timer on every dirty event.
 */
using UnityEngine;

public class SaveHelperScript : MonoBehaviour {


	
	public PlayerPrefsSerializer.MergePrefsArray[] mergePrefs;
	
	public void Init () {
		PlayerPrefsSerializer.prefs = new PlayerPrefsSerializer.SaveDataMergePreference(mergePrefs);
		PlayerPrefsSerializer.InitData();
		PlayerPrefsSerializer.OnSaveChange += OnSaveChange;
	}
	
	public void OnDestroy(){
		PlayerPrefsSerializer.OnSaveChange -= OnSaveChange;
	}
	
	public void OnSaveChange(bool dirty){
		if (dirty){
			if (IsInvoking("SavePrefs")) CancelInvoke("SavePrefs");
			// Invoke finds SavePrefs by its name as a string, so renaming that method stops the
			// delayed save.
			Invoke("SavePrefs", 2);
			
		}
	}
	
	public void SavePrefs(){
		if (PlayerPrefsSerializer.Dirty){
			PlayerPrefsSerializer.Save();
		}

	}


}
