/*
 * Pulses a label forever: it starts at scale 1.5, and every 2 seconds it shrinks to 1 over one
 * second, then grows back to 1.5.
 */
using UnityEngine;
using System.Collections;

public class YouWinAnimator : MonoBehaviour {
	// Use this for initialization
	void Start () {
		transform.localScale = new Vector3 (1.5f, 1.5f, 1);
		InvokeRepeating("animateLabel", 0.0f, 2f);
	}
	
	void animateLabel(){
		StartCoroutine(Tweener());
	}

	// Iterator for coroutine method
	IEnumerator Tweener(){
		iTween.ScaleTo(gameObject,new Vector3(1f,1f,1),1);
		yield return new WaitForSeconds(1);
		iTween.ScaleTo(gameObject,new Vector3(1.5f,1.5f,1),1);
	}
	
}
