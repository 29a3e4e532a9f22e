/*
 * Declares audio clips, audio sources, a mute flag and sound on/off sprites for a sound toggle,
 * with no methods acting on them.
 */
using UnityEngine;

public class SoundSystem : MonoBehaviour {

    #region Fields

    private AudioClip[] list;   
    private AudioSource mySource;
    public AudioClip goodBingoSound;    
    public AudioClip winSound;
    public AudioClip buttonClickSound;
    public AudioClip cardsSelectSound;

    private bool isMuted = false;
    public AudioSource refBgAudioSource;
    public UI2DSprite refToSoundSprite;
    public Sprite SoundOnSprite;
    public Sprite SoundOffSprite;

    #endregion    
}
