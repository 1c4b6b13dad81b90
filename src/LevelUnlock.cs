/*
 * One LevelButton per story level; each button shows its completion and all-orbs marks by
 * activating the normal or hard object its flag picks, and these methods never hide them.
 */
using UnityEngine;

public class LevelUnlock : MonoBehaviour {
	/// <summary>
	/// Story level n is at n-1.
	/// </summary>
	public LevelButton[] levels;
}

public class LevelButton : MonoBehaviour {
	public GameObject normalComplete;
	public GameObject hardComplete;
	public GameObject normalAllOrbs;
	public GameObject hardAllOrbs;

	public void SetLevelComplete(bool normal) {
		(normal ? normalComplete : hardComplete).SetActive(true);
	}

	public void SetStarsComplete(bool normal) {
		(normal ? normalAllOrbs : hardAllOrbs).SetActive(true);
	}
}
