using UnityEngine;

public class CharacterListAsset : ScriptableObject {
	public CharacterAsset[] charList;

	/// <summary>
	/// The choice CharacterSelection.SetCharacter saves.
	/// </summary>
	public int CurrentCharacterId {
		get { return PlayerPrefsSerializer.GetInt("selectedchar"); }
	}

	public CharacterAsset CurrentCharacter {
		get { return charList[CurrentCharacterId]; }
	}
}

public class CharacterAsset : ScriptableObject {
	public string internalName;
	public bool HasCustomization;

	/// <summary>
	/// The character's art is missing: a blank placeholder named after the character stands in.
	/// </summary>
	public GameObject InstantiatePreview() {
		return new GameObject(internalName);
	}
}
