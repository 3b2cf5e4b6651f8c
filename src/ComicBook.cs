/*
 * Shows a full-screen comic that moves ahead one page per tap or click. After the last page, or on
 * the back button, it marks the comic as seen, unhooks the back button and loads the map. Each
 * frame it also hides the HQ UI manager.
 */
using UnityEngine;
using System.Collections.Generic;

public class ComicBook : MonoBehaviour {
	
	int comicBookPage;
	public List<GameObject> pages = new List<GameObject>();
	
	// Use this for initialization
	void Start () {
		EventManager.manager.onBackButtonClick+=backButtonTap;
	}
	
	// Update is called once per frame
	void Update () {
		WaitForInput();
	}
	
	void backButtonTap() {
		exitComic();
	}
	
	void exitComic() {
		HQ.center.comicBookShown=true;
		EventManager.manager.onBackButtonClick-=backButtonTap;
		LevelLoader.LoadMap(true,false);
	}
	
	public void comicBookTap() {
		// With three pages, the first two taps show pages 1 and 2, and the third tap reaches 3 and
		// exits.
		comicBookPage++;
		if (comicBookPage < pages.Count) {
			for (int i = 0; i < pages.Count; i++) {
				pages[i].SetActive(i == comicBookPage);
			}
		} else {
			exitComic();
		}
	}
	
	private void WaitForInput() {
        if (HQ.center.uiManager != null)
            HQ.center.uiManager.gameObject.SetActive(false);

		bool touchedScreen = false;
		// In the editor a left mouse press counts as a tap; on a device, a touch that began this
		// frame does.
		if (Application.isEditor) {
			if (Input.GetMouseButtonDown(0))
				touchedScreen = true;
		}
		else {
			if (Input.touchCount > 0) {
				foreach (Touch touch in Input.touches) {
					if (touch.phase == TouchPhase.Began) {
						touchedScreen = true;
						break;
					}
				}
			}
		}
		
		if (touchedScreen) {
			comicBookTap();
		}
	}
}
