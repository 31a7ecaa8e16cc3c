using UnityEngine;

public class train_anim_stop : MonoBehaviour {

public GameObject trainbtnplay;
public AudioSource sounds;
public AudioClip[] clip;
public Animator wheelanimator,wheelanimator1,wheelanimator2,wheelanimator3;
private int stopIndex;

string[] stopNames = {"","Apple","Banana","Grapes","Kiwi","Orange","Pear","Papaya","Plum","Pineapple","Cherry","Strawberry","Watermelon","Cabbage","Carrot","Onion","Garlic","Turnip","Tomato","Potato","Capsicum","Chilli","Corn","Eggplant"};

// Use this for initialization
void Start () {
		
	}
	
	/// <summary>
	/// At each stop, speed 0 freezes the train without ending the clip, and the play button is
	/// shown so Trainplayy can resume it. Then the next name sound plays.
	/// </summary>
	void train_stop()
	{
		wheelanimator.enabled=false;
		wheelanimator1.enabled=false;
		wheelanimator2.enabled=false;
		wheelanimator3.enabled=false;
		
		GetComponent<Animation>()["TrainAnim"].speed = 0;
		trainbtnplay.SetActive (true);
		
		
		sounds.clip = clip [stopIndex];
		sounds.Play ();
		
		// stopIndex cycles from 0 to stopNames.Length - 1 (0 to 23), so clip must have at least 24
		// entries, one per position.
		if (stopIndex == stopNames.Length-1) {	
			stopIndex=0;
		} else {
			stopIndex++;
		}
	}
	
	void Update () {

	
	}
}
