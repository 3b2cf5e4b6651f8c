/*
 * Loads a Facebook-connect popup from Resources, slides it in with a position tween and removes it
 * again. ShoweFBUsOnScrean instantiates and anchors the panel, and StartOpening hooks the back
 * button and plays the tween after three frames. HideFBConnect reverses the tween, and
 * CloseFBConnect destroys the popup only after a hide was requested. A successful login grants
 * 1500 gold and hides the popup.
 */
using UnityEngine;
using System.Collections;

public class ConnectToFBGUI : MonoBehaviour {	
	
	public static GameObject connectToFB;
	private static ConnectToFBGUI connectFBGui;
	public  TweenPosition moveFB;
	private bool hideFB = false;
	private bool fbIsConnected = false;

	void Start () {
	
	}
	
	void Update () {
	
	}
	
	public static void OpenConnectToFB(){
		// Shown only on banner island 6 and only to a player who is not logged in.
		if (HQ.center.islandNumberOnTheBanner == 6 && !HQ.center.socialNetwork.IsLoggedIn){			
			ShoweFBUsOnScrean();	
		} 
	}
	
	public static void ShoweFBUsOnScrean(){
		GameObject fbConnectPrefab = Resources.Load("Prefabs/ConnectToFB") as GameObject;
		
		connectToFB = (GameObject)GameObject.Instantiate(fbConnectPrefab);
		connectToFB.name = "ConnectToFB";
		
		//Moving the Connect To FB UI to right parent and adjust its scale.
		connectToFB.transform.parent = RealMoneyShop.GetUIRootNGUI();
		connectToFB.transform.localScale = RealMoneyShop.GetUIRootNGUI().localScale;
		connectToFB.transform.localPosition = new Vector3(0, -660, 0);
		
		UIPanel panel = connectToFB.GetComponent<UIPanel>();
		
		GameObject root = GameObject.Find("UI Root (2D)");
		// Anchors all four sides to the 2D UI root at fixed relative fractions, so the panel
		// scales with the screen.
		panel.SetAnchor(root);
		panel.rightAnchor.target = root.transform;			
		panel.rightAnchor.relative = 0.7780405f;
		panel.leftAnchor.target = root.transform;		
		panel.leftAnchor.relative = 0.2222973f;
		panel.topAnchor.target = root.transform;
		panel.topAnchor.relative = 0.6388889f;
		panel.bottomAnchor.target = root.transform;
		panel.bottomAnchor.relative = 0.3611111f;
		panel.UpdateAnchors();	
		
		connectFBGui = connectToFB.GetComponent<ConnectToFBGUI>();
		connectFBGui.StartOpening();
	}
		
	private void StartOpening(){
		EventManager.manager.onBackButtonClick+=HideFBConnect;
		StartCoroutine(WaitFramesToOpenConnectToFB());
	}
	
	/// <summary>
	/// Waits for three end-of-frame points before sliding in.
	/// </summary>
	IEnumerator WaitFramesToOpenConnectToFB()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		moveFB.PlayForward();
	}
		
	public void HideFBConnect() {
		hideFB = true;
		moveFB.PlayReverse();
	
		// A close is reported only when the popup is dismissed without a successful connect.
		if (!fbIsConnected){
			SendGAEvents.instanc.FbPopUp("closed");
		}
		
	}
	
	public void CloseFBConnect() {
		// Only a close that follows HideFBConnect destroys the popup; the back button and login
		// listeners are unhooked first.
		if (hideFB) {
			EventManager.manager.onBackButtonClick-=HideFBConnect;
			HQ.center.socialSyncCompletedSignal.RemoveListener(OnFBConnectAuthenticate);
			hideFB = false;
			Destroy(connectToFB);
		}
	}
	
	
	public void LogInToFB() {
		AudioController.Play("button");
		HQ.center.socialSyncCompletedSignal.AddListener(OnFBConnectAuthenticate);
		HQ.center.socialNetwork.Login();
	}
		
	void OnFBConnectAuthenticate () {
		
		// The handler acts only when the login actually succeeded; otherwise the popup and its
		// listener stay in place.
		if (HQ.center.socialNetwork.IsLoggedIn) {
			//If we come back to game and we are loged in we need to remove this wait for el so the buttons does not Exit but instead Log out.
			EventManager.manager.onBackButtonClick-=HideFBConnect;
			HQ.center.currency.gold += 1500;	
			HQ.center.socialSyncCompletedSignal.RemoveListener(OnFBConnectAuthenticate);
			SendGAEvents.instanc.FbPopUp("connected");
			fbIsConnected = true;
			HideFBConnect();
		}
	}	
}
