/*
 * Counts a loading percent up on a fixed clock, not tied to real load progress, and keeps it in
 * the static loadingCounter for the next scene.
 */
using UnityEngine;
using System;

public class LoadingCounterInit : MonoBehaviour {

	public TextMesh loadingCounterText;
	public TextMesh loadingCounterShadow;
	public TextMesh loadingTip;
	public TextMesh loadingTipShadow;
	public GameObject bigLoadingLabel; //inactive when counter is asigned

	private float incrementTime = 0.2f;
	private float incrementBy = 1f;
	private double time;
	private string counterText = string.Empty;

	public static int loadingCounter = 0;
	
	public string[] tips;
	
	
	void Start () {
		DontDestroyOnLoad(gameObject);

	}

	void Update () {
		time += Time.deltaTime;
		// The loop adds one per 0.2 s and catches up on long frames: a 0.5 s frame makes two steps
		// and carries about 0.1 s over.
		while(time > incrementTime){
			time -= incrementTime;
			// The first step swaps the big label for the counter and tip without writing text.
			if(loadingCounter == 0){
				
				bigLoadingLabel.SetActive(false);
				loadingCounterText.gameObject.SetActive(true);
				loadingTip.gameObject.SetActive(true);
				loadingCounter += (int) incrementBy;				
			}else{
				
				loadingCounter += (int) incrementBy;
				
				counterText = loadingCounter.ToString() + "%";
				loadingCounterText.text = counterText;
				loadingCounterShadow.text = counterText;
				
				if(loadingCounter % 7 == 0){
				  int rnd = UnityEngine.Random.Range(0, tips.Length);
				  string tip = tips[rnd];
				  loadingTip.text = tip;
			      loadingTipShadow.text = tip;
				}
			}
		}
	}
}
