/*
 * Drives a character-selection screen: enabling it shows the preview window with a preview of the
 * current character, ChangeCharacter swaps that preview for another list entry, and disabling
 * hides the window and destroys the preview. For the character named "daniel", the OK button gives
 * way to a buy button until SaveUtilities reports the unlock. A successful purchase stores the
 * unlock, saves the selection to PlayerPrefs and closes the screen.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CharacterSelection : MonoBehaviour {
	public GameObject previewWindow;
	public CharacterListAsset charList;
	public CharacterAsset selectedChar;
	public GameObject previewObject;
	public GameObject customizeButton;
	public int selectedCharId;
	
	public GameObject titlePMCF;
	public GameObject okButton;
	public GameObject buyButton;
	public Text buyNowText;

	void Start() 
	{
		// Start runs once, so this price text is not refreshed on later enables.
		buyNowText.text = I2.Loc.ScriptLocalization.Get("POPUP_BUY_NOW")	+ " - " + GlobalScript.Instance.inAppPurchaseManager.GetProductInfo("character_special");
	}
	
	void OnEnable() {
		previewWindow.SetActive(true);
		selectedChar = charList.CurrentCharacter;
		selectedCharId = charList.CurrentCharacterId;
		
		previewObject = selectedChar.InstantiatePreview();
		previewObject.transform.SetParent(previewWindow.transform, false);
		customizeButton.SetActive(selectedChar.HasCustomization);
		
		if(selectedChar.internalName == "daniel")
		{
			titlePMCF.SetActive(true);
			if(!SaveUtilities.PMCFUnlocked())
			{
				okButton.SetActive(false);
				buyButton.SetActive(true);
			}
			else
			{
                okButton.SetActive(true);
				buyButton.SetActive(false);
			}
		}
		else
		{
			titlePMCF.SetActive(false);
            okButton.SetActive(true);
			buyButton.SetActive(false);
		}
	}
	
	void OnDisable() {
		previewWindow.SetActive(false);
		if(previewObject != null)
			Destroy(previewObject);
	}
	
	public void ChangeCharacter(int id) {
		// Choosing the id that is already selected does nothing, so the existing preview is kept
		// instead of rebuilt.
		if(id != selectedCharId) {
			selectedChar = charList.charList[id];
			selectedCharId = id;
			if(previewObject != null)
				Destroy (previewObject);
		
			previewObject = selectedChar.InstantiatePreview();
			previewObject.transform.SetParent(previewWindow.transform, false);
			customizeButton.SetActive(selectedChar.HasCustomization);
			
			if(selectedChar.internalName == "daniel")
			{
				titlePMCF.SetActive(true);
				if(!SaveUtilities.PMCFUnlocked())
				{
					okButton.SetActive(false);
					buyButton.SetActive(true);
				}
				else
				{
	                okButton.SetActive(true);
					buyButton.SetActive(false);
				}
			}
			else
			{
				titlePMCF.SetActive(false);
	            okButton.SetActive(true);
				buyButton.SetActive(false);
			}
		}
	}
	
	public void SetCharacter() {
		PlayerPrefsSerializer.SetInt("selectedchar", selectedCharId);
		PlayerPrefsSerializer.Save();
	}
	
	public void Customize() {
		if(selectedChar.HasCustomization) {
			// Only the two Kaito variants have a destination; other customizable characters reach
			// no case and nothing happens.
			switch (selectedChar.internalName) {
			case "kaitoaya":
			case "kaito":
				ScreenFade.Instance.FadeIn(1f, "KaitoAdventure");
				break;
			}
		}
	}
	
	public void UnlockLastChoice() {
        StartCoroutine(TryUnlockLastChoice());
	}
	
	// PMCF Unlock Last Choice	
	void UnlockLastChoiceOK()
	{
		// Store Key
		SaveUtilities.UnlockPMCF();

		SetCharacter();
		// Deactivating this object triggers OnDisable, which hides the preview window and destroys
		// the preview.
		gameObject.SetActive(false);
	}
	
	public IEnumerator TryUnlockLastChoice() 
	{
		// Waits for the purchase coroutine to finish before reading the manager's success flag.
		yield return StartCoroutine(GlobalScript.Instance.inAppPurchaseManager.BuySpecialCharacter( ));
        if (GlobalScript.Instance.inAppPurchaseManager.success)
        {
            UnlockLastChoiceOK();
        }
        else
        {
            AndroidMessage.Create(I2.Loc.ScriptLocalization.GetOrTerm("EDITOR_ERROR", "Error", true), string.Empty);
        }
	}
}
