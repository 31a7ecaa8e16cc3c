/*
 * Clears the Animator bool Play that TapAnimation sets on a tap.
 */
using UnityEngine;

public class StopAnim : MonoBehaviour {

	void Stop_Anim () {
	
		GetComponent<Animator>().SetBool("Play" , false);
	}
	
}
