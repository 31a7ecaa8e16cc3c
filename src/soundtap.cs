/*
 * Plays this object's AudioSource when a click or tap ray from the main camera hits this object's
 * own collider. A clip that is still playing is not restarted. The ray has no layer mask, so the
 * nearest collider on any layer blocks it.
 */
using UnityEngine;

public class soundtap : MonoBehaviour 
{
	RaycastHit hit;
	Ray myray;
	Animation ss;
	// Update is called once per frame
	void Update () {
		if(Input.GetMouseButtonDown(0))
		{
			myray = Camera.main.ScreenPointToRay(Input.mousePosition);
			if(Physics.Raycast(myray, out hit))
			{
				// Only the first collider along the ray counts, so a collider in front of this one
				// stops the sound.
				if (hit.collider.gameObject == this.gameObject) {
					playAudio();

					Debug.Log("SoundSoundSoundSoundSoundSoundSoundSoundSoundSoundSoundSound    "+ gameObject.name);
				}
			}
			
		}
	}

	void playAudio(){
		if (GetComponent<AudioSource> () && !GetComponent<AudioSource>().isPlaying) {
			GetComponent<AudioSource>().Play ();		
		}
	}

	void stopAudio(){
		if (GetComponent<AudioSource> () && GetComponent<AudioSource>().isPlaying) {
			GetComponent<AudioSource>().Stop();		
		}
	}
}
