/*
 * Shows effect objects (GAF movie clips or particle systems) on top of UI elements that a separate
 * particle camera renders. Each effect is hidden at Start. ShowClip and TweenClipTo map a UI
 * transform's position through screen space into the particle camera's world space, so the effect
 * appears over that element.
 */
using UnityEngine;

public class ParticleCamera : MonoBehaviour {

	public GameObject star1Clip;
	public GameObject star2Clip;
	public GameObject star3Clip;
	public GameObject cellSelectionParticle;
	public GameObject wildCardParticle;

	[Space(20)]
	public Camera uiCamera;
	public Camera particleCamera;

	public enum ParticleType
	{
		Gaf,
		Particle,
	}

    void Start()
    {
		star1Clip.SetActive(false);
		star2Clip.SetActive(false);
		star3Clip.SetActive(false);

		cellSelectionParticle.SetActive(false);
		wildCardParticle.SetActive(false);
    }

	public void ShowClip(GameObject clip, ParticleType type, Transform trans)
	{
		// The screen point's z is the distance from the UI camera, and ScreenToWorldPoint reuses
		// it as the depth in front of the particle camera.
		Vector3 pos = uiCamera.WorldToScreenPoint(trans.position);
        Vector3 newPos  = particleCamera.ScreenToWorldPoint(pos);
        clip.transform.position = newPos;
		// Moves the clip and all of its children onto the Particles layer.
		ExtensionUtils.SetLayerRecursively(clip, LayerMask.NameToLayer("Particles"));
		
        clip.SetActive(true);
		
		if (type == ParticleType.Gaf) {
			
			// GAF clips are reset to a scale of 0.01 on every show, before playing.
			clip.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
			GAF.Core.GAFMovieClip movieClip = clip.GetComponent<GAF.Core.GAFMovieClip>();
            movieClip.play();

		} else {

			ParticleSystem particleSys = clip.GetComponent<ParticleSystem>();
			particleSys.Play();

		}		
	}

	public void HideClip (GameObject clip)
    {        
		clip.SetActive(false);		
	}

	public void TweenClipTo(GameObject clip, Transform target, float duration)
    {
		Vector3 goalPos = uiCamera.WorldToScreenPoint(target.position);
        Vector3 goalWorldPos = particleCamera.ScreenToWorldPoint(goalPos);
		// The target goes through the same UI-to-particle mapping, so the clip ends over the
		// target element.
		clip.transform.positionTo(duration, goalWorldPos, false);		
	}
}
