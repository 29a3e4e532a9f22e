/*
 * Keeps one Photon helper across scene loads. DisconnectPhoton disconnects at once, or schedules
 * the private Disconnect by name through Invoke after the given delay in seconds.
 */
using UnityEngine;

public class PhotonManager : MonoBehaviour {
	public static PhotonManager instance = null;

	public int maxPlayersPerRoom = 20;

	public bool isMasterClient {
		get { return PhotonNetwork.isMasterClient; }
	}

	void Awake () {
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad (gameObject);
		} else if (instance != this) {
			Destroy (gameObject);
		}
	}

	public void DisconnectPhoton (bool delayed, float delay) {
		if (delayed) {
			Invoke ("Disconnect", delay);
		} else {
			Disconnect ();
		}
	}

	void Disconnect () {
		PhotonNetwork.Disconnect ();
	}
}
