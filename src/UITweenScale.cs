/*
 * Each time the object is enabled, its scale resets to initScale, then after startDelay seconds it
 * tweens to targetScale over duration; disabling resets the scale.
 */
using UnityEngine;
using System.Collections;

public class UITweenScale : MonoBehaviour {
	public Vector3 initScale;
	public Vector3 targetScale;
	public float startDelay;
	public float duration;

	void OnEnable () {
		transform.localScale = initScale;
		Invoke ("Aniamate", startDelay);
	}

	void OnDisable () {
		transform.localScale = initScale;
	}

	void Aniamate () {
		StartCoroutine (Tweener ());
	}

	IEnumerator Tweener () {
		TweenScale.Begin (gameObject, duration, targetScale);
		yield return new WaitForSeconds (1f);
	}


}
