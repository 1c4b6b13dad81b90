using UnityEngine;

public class GlobalScript : MonoBehaviour {
	public static GlobalScript Instance;

	public InAppPurchaseManager inAppPurchaseManager;
	public LevelUnlock levelUnlock;
	public NotificationScheduler notificationScheduler;
	public SaveHelperScript saveHelper;

	void Awake() {
		Instance = this;
		// Nothing else starts the save store: its merge preferences, the load and the autosave.
		saveHelper.Init();
	}

	public void ShareScreenshot(string title, string message) {
		Application.CaptureScreenshot("share.png", 1);
		ShareSheet.Show(title, message, Application.persistentDataPath + "/share.png");
	}

	public static void NotConnected() {
		AndroidMessage.Create(I2.Loc.ScriptLocalization.GetOrTerm("SOCIAL_NOT_CONNECTED"), string.Empty);
	}
}
