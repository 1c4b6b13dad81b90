/*
 * Parses a string into an AN_PlusShareResult and passes it to the one attached callback, a no-op
 * until set.
 */
using UnityEngine;


public class AN_PlusShareListener : MonoBehaviour {

	
	public delegate void PlusShareCallback (AN_PlusShareResult result);
	
	private PlusShareCallback builderCallback = delegate(AN_PlusShareResult res) {};
	
	
	public void AttachBuilderCallback(PlusShareCallback callback) {
		builderCallback = callback;
	}
	
	
	
	private void OnPlusShareCallback(string res) {
		
		// Non-boolean text throws FormatException.
		bool code =  bool.Parse(res);
		AN_PlusShareResult result = new AN_PlusShareResult(code);
		builderCallback(result);
	}
	
	
}
