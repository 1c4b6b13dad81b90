using UnityEngine;
using System.IO;

public class ScreenshotScript : MonoBehaviour {
	public string screenshotBasename = "Screenshot_";
	[Range(0,10)]
	public int screenshotSizeFactor = 1;
	private int startNumber = 0;
	void Update() {
		if(Input.GetKeyDown(KeyCode.F12)) {
			// Skips numbers whose files exist and uses the first free one.
			while(File.Exists(screenshotBasename + startNumber.ToString("d3") + ".png")) {
				++startNumber;
			}
			Application.CaptureScreenshot(screenshotBasename + (startNumber++).ToString("d3") + ".png", screenshotSizeFactor);
		}
	}
}
