/*
 * On each click or tap, casts a ray from the main camera through the pointer, limited to
 * DetectionLayer, and sets the Play bool on the Animator of the object it hits, if it has one.
 */
using UnityEngine;

public class TapAnimation : MonoBehaviour
{
	RaycastHit hit;
    public LayerMask DetectionLayer;
	Ray myray;
	Animation ss;
	public string animname;
	// Update is called once per frame
	void Update () {
		if(Input.GetMouseButtonDown(0))
		{
			myray = Camera.main.ScreenPointToRay(Input.mousePosition);
			if(Physics.Raycast(myray, out hit, float.PositiveInfinity, DetectionLayer))
			{
				if (hit.collider.gameObject.GetComponent<Animator>() != null) {
					hit.collider.gameObject.GetComponent<Animator>().SetBool("Play" , true);		
				}
			}

		}
	}
}
