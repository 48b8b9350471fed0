/*
 * Steps through tutorial pages one click at a time, sending each page index as an analytics event,
 * and once the last page is passed it hides the window and sets the static canContinue flag.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TutorialWindow : MonoBehaviour
{
	public List <GameObject> pages;
	public int currentPage;
	public static bool canContinue = false;
	
	public void NextPage() {
	
		//Analytics.
		string LevelName = "tutorial";
		Dictionary<string,object> dict = new Dictionary<string,object>{ {"pageID", currentPage }};
		UnityEngine.Analytics.Analytics.CustomEvent (LevelName, dict);


		pages [currentPage].SetActive (false);
		currentPage++;

		// With three pages, the third click raises currentPage to 3, so no page is activated and
		// the window closes.
		if (currentPage == pages.Count) {
			canContinue = true;
			gameObject.SetActive (false);
			return;
		}

		pages [currentPage].SetActive (true);
	
	}

	void OnMouseDown() {
		NextPage ();
	}
}
