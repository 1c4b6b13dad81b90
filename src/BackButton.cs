using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Back handlers run newest first on Escape; a handler returning true stops the older ones from
/// running.
/// </summary>
public class BackButton : MonoBehaviour
{
	private List<Func<bool>> backAction;
	void Start() {
		backAction = new List<Func<bool>>();	
	}
	
	void Update() {
		if(Input.GetKeyDown(KeyCode.Escape) && backAction.Count > 0) {
			// Find the highest priority menu
			for(int i = backAction.Count-1; i >= 0; i--) {
				if(backAction[i]()) {
					// If this menu overrides lower ones (a dialog, maybe?),
					// we're done here
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Order of adding sets priority: the last added is asked first.
	/// </summary>
	public void Add(Func<bool> func) {
		backAction.Add (func);
	}
	
	public bool Remove(Func<bool> func) {
		return backAction.Remove (func);
	}
	
	public void Clear() {
		backAction.Clear();
	}
}
