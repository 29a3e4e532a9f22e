/*
 * Cycles the sprites array through the UI2DSprite's nextSprite, one frame every animationDelay
 * seconds, looping forever while enabled.
 */
using UnityEngine;
using System.Collections;

public class BingoGIFPlayer : MonoBehaviour {

    public UI2DSprite gif;
    public Sprite[]sprites;
    public float animationDelay;
    private void OnEnable()
    {     
        // The first frame is shown at once so nothing blank appears before the coroutine's
        // end-of-frame wait finishes.
        gif.nextSprite = sprites[0];      
       StartCoroutine(Play());
    }
    private IEnumerator Play()
    {
        yield return new WaitForEndOfFrame();
        for (int i = 0; i < sprites.Length; i++)
        {           
           gif.nextSprite = sprites[i];
            yield return new WaitForSeconds(animationDelay);
        }
        // Restarting after the last frame makes the animation loop.
        StartCoroutine(Play());       
    }
}
