/*
 * Runs the start and exit flow of the main scene. Play starts the train animation and its four
 * wheel animators, hides the start UI and sets isStarted. Update consumes isStarted once to show
 * the main panel and enable MouseRotating on the main camera. Trainplayy restarts a paused train
 * without touching the UI. Escape reloads the scene once play has begun, and before that opens the
 * exit panel, whose Exit and Cancel handlers quit or close it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour {

	public GameObject PlayBtn,TrainPlay,TrainAnimator,Logos;
	
	[HideInInspector]
	public bool isStarted;
	public GameObject xmlCanvas;
	public Animator wheelanimator,wheelanimator1,wheelanimator2,wheelanimator3;
	public GameObject MainScreenPanel;
	public GameObject ExitPanel;
	/// <summary>
	/// True only until Play runs, so Escape offers to quit on the start screen and reloads the
	/// scene afterwards.
	/// </summary>
	bool canExit=true;
	public void Play()
	{
		wheelanimator.enabled=true;
		wheelanimator1.enabled=true;
		wheelanimator2.enabled=true;
		wheelanimator3.enabled=true;
		
		
		// Forcing speed to 1 means Play also restarts a clip whose speed was set to 0.
		TrainAnimator.GetComponent<Animation>()["TrainAnim"].speed = 1;
		TrainAnimator.GetComponent<Animation>().Play();
		
		PlayBtn.SetActive(false);
		Logos.SetActive(false);
		
		isStarted = true;
		xmlCanvas.SetActive(false);
		
		TrainPlay.SetActive(false);
		canExit=false;
	
	
	}
	
	public void Trainplayy()
	{
		wheelanimator.enabled=true;
		wheelanimator1.enabled=true;
		wheelanimator2.enabled=true;
		wheelanimator3.enabled=true;
		
		TrainAnimator.GetComponent<Animation>()["TrainAnim"].speed = 1;
		TrainPlay.SetActive(false);
		
		
	}
	
	// Update is called once per frame
	void Update () {
	
		if(isStarted)
		{
			// Cleared at once so the panel and camera setup run on one frame only, not on every
			// frame.
			isStarted = false;
			MainScreenPanel.SetActive(true);			
			Camera.main.GetComponent<MouseRotating>().enabled = true;
			
			StartCoroutine(PlaySong());
		}
		
		if (Input.GetKeyDown(KeyCode.Escape))
		{			
			
			if(! canExit){
				Back();
			}
			else{
				
			ExitPanel.SetActive(true);
			}
			
		}
	}	
	
	public void Exit()
	{
		Application.Quit();
	}
	
	public void Cancel(){
		ExitPanel.SetActive(false);
	}
	
	IEnumerator PlaySong()
	{
		yield return new WaitForSeconds(1f);
		StopCoroutine(PlaySong());
	}
	
	public void Back()
	{
		// Reloading the active scene rebuilds its objects, which resets isStarted and canExit to
		// their start values.
		SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
	}
}
