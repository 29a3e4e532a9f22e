/*
 * Acts as a static front for the current scene's Dialog. Each call finds the Dialog again with
 * FindObjectOfType, sets its callback first and then forwards the request. The OK form can
 * auto-close by scheduling the Dialog's HideDialog through Invoke, after 2 seconds unless another
 * delay is given.
 */
using UnityEngine;

/// <summary>
/// Shows the current scene's Dialog.
/// </summary>
public static class DialogBox {

	static Dialog dialog {
		get { return Object.FindObjectOfType<Dialog> (); }
	}

	public static void Show (string title, string body, string okText, Dialog.Callback callback, bool autoClose = false, float autoCloseDelay = 2) {
		dialog.callback = callback;
		dialog.Show (title, body, okText, autoClose);
		if (autoClose) {
			dialog.Invoke ("HideDialog", autoCloseDelay);
		}
	}

	public static void Show (string title, string body, string yesText, string noText, Dialog.Callback callback) {
		dialog.callback = callback;
		dialog.Show (title, body, yesText, noText);
	}

	public static void ShowLoadingScreen (string status) {
		dialog.ShowLoading (status);
	}

	public static void HideLoadingScreen () {
		dialog.HideLoading ();
	}
}

public enum DialogType
{
	Ok,
	YesNo,
	Loading
}
