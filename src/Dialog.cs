/*
 * Drives one modal box that has three modes: a one-button message, a yes/no question and a loading
 * screen. Each Show method first calls HideDialog, so widgets from the previous mode are switched
 * off before the new mode's widgets are switched on. Button clicks are wired in Awake. The box
 * hides itself, then reports true (ok or yes) or false (no) through the shared callback.
 * showingDialogScreen and showingLoadingScreen expose the current state for other code to read.
 */
using UnityEngine;

public class Dialog : MonoBehaviour
{
	/// <summary>
	/// Basic delegate
	/// </summary>
	public delegate void Callback(bool response);

	/// <summary>
	/// Nothing here clears the callback after it fires, so a later dialog calls the same delegate
	/// unless the caller replaces it.
	/// </summary>
	public Callback callback;

	public UILabel title;
	public UILabel body;

	public GameObject okButton;

	public GameObject yesButton;
	public GameObject noButton;

	public GameObject loadingScreen;
	public UILabel loadingText;

	public GameObject dialogPanel;
    public GameObject titleSprite;
    
    private DialogType dialogType;

    private bool showingDialog;
    public bool showingDialogScreen {
        get { return showingDialog; }
    }

    private bool showingLoading;
    public bool showingLoadingScreen {
        get { return showingLoading; }
    }

    void OnEnable()
    {
        titleSprite.SetActive(false);
    }

    void Awake()
    {
        // The ok and yes buttons share one handler, so both report true.
        UIEventListener.Get(okButton).onClick += OnButtonYes;
        UIEventListener.Get(yesButton).onClick += OnButtonYes;
        UIEventListener.Get(noButton).onClick += OnButtonNo;
    }

    void Start()
	{		
	}

	void OnButtonYes(GameObject go)
	{
        SoundManager.instance.PlayOneShot(AudioClips.Button_Tap);

        // The dialog is hidden before the callback runs, so a callback that opens a new dialog is
        // not hidden straight away.
        HideDialog();

        if (callback != null) callback(true);		
	}

	void OnButtonNo(GameObject go)
	{
        SoundManager.instance.PlayOneShot(AudioClips.Button_Tap);

        HideDialog();
		
		if (callback != null) callback(false);
	}

	/// <summary>
	/// Also hides the loading screen but leaves showingLoading unchanged; HideLoading clears that
	/// flag itself.
	/// </summary>
	public void HideDialog()
	{
        showingDialog = false;

        NGUITools.SetActive(dialogPanel, false);
		NGUITools.SetActive(okButton, false);
		NGUITools.SetActive(yesButton, false);
		NGUITools.SetActive(noButton, false);
        NGUITools.SetActive(loadingScreen, false);
	}

    void ShowDialog()
    {
        showingDialog = true;
    }

	/// <summary>
	/// With autoClose the ok button stays hidden and its label is not set, so the message stays up
	/// until HideDialog or another Show is called.
	/// </summary>
	public void Show (string titleText, string bodyText, string okText, bool autoClose = false)
	{
        SoundManager.instance.PlayOneShot(AudioClips.DialogBox);
        
        HideDialog();

        ShowDialog();

        NGUITools.SetActive(dialogPanel, true);

		if (!autoClose)
            NGUITools.SetActive(okButton, true);
		
		title.text = titleText.ToUpper();
		body.text = bodyText;

		if (!autoClose)
            okButton.GetComponentInChildren<UILabel>().text = okText;

        // The selection is set to okButton even when autoClose has left it inactive.
        UICamera.selectedObject = okButton;		
	}

	public void Show (string titleText, string bodyText, string yesText, string noText)
	{
        SoundManager.instance.PlayOneShot(AudioClips.DialogBox);
        
        HideDialog();
        
        ShowDialog();

        NGUITools.SetActive(dialogPanel, true);

        NGUITools.SetActive(yesButton, true);
        NGUITools.SetActive(noButton, true);        

		title.text = titleText.ToUpper();
		body.text = bodyText;

        yesButton.GetComponentInChildren<UILabel>().text = yesText;
        noButton.GetComponentInChildren<UILabel>().text = noText;

        UICamera.selectedObject = yesButton;       
	}

	/// <summary>
	/// The loading screen counts as a showing dialog, but dialogPanel stays hidden and only
	/// loadingScreen is switched on.
	/// </summary>
	public void ShowLoading(string status)
	{
        HideDialog();

        ShowDialog();

        showingLoading = true;

        NGUITools.SetActive(loadingScreen, true);
		loadingText.text = status;		
	}
	
	public void HideLoading()
	{
        HideDialog();

        showingLoading = false;
	}

	/// <summary>
	/// Changes only the label text and does not switch the loading screen on.
	/// </summary>
	public void UpdateLoadingScreenText(string status)
	{
		loadingText.text = status;
	}
}
