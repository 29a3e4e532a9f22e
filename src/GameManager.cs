/*
 * Runs the game scene's round. Awake always overwrites instance, and the object is not kept across
 * loads. Start sets the state to GameScene and creates the local player named after the PlayFab
 * id, so PlayFabManager.instance must already exist. Each Player is a child object of the manager,
 * added to players. ShareCreatedAICardsToAll sends the AI players' ids to the room through Photon
 * as a string array under aiPlayers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum InGameState
{
	GameScene,
	ResultScreen
}

/// <summary>
/// The game scene's manager: the players of the round and the scene's panels.
/// </summary>
public class GameManager : MonoBehaviour {
	public static GameManager instance = null;

	// Photon event that carries the AI players' ids to the room.
	public const byte AIPlayersEventCode = 1;

	public InGameState currentGameState;
	public GameObject wildCardObjectsParentRoot;
	public UISprite wildCardLoader;
	public GameObject friendsPanel;
	public bool onlineMultiplayerEnabled;

	[HideInInspector]
	public Player localPlayer;
	[HideInInspector]
	public bool didSelectCards;
	[HideInInspector]
	public bool canUpdateWildCards;

	public List<Player> players = new List<Player> ();

	void Awake () {
		instance = this;
	}

	void Start () {
		currentGameState = InGameState.GameScene;
		localPlayer = CreatePlayerObject (PlayFabManager.instance.playFabID, PlayerType.Local);
	}

	public void HideFriendsPanel () {
		friendsPanel.SetActive (false);
	}

	public Player CreatePlayerObject (string playFabID, PlayerType type) {
		GameObject playerObject = new GameObject (playFabID);
		playerObject.transform.parent = transform;
		Player player = playerObject.AddComponent<Player> ();
		player.playFabID = playFabID;
		player.type = type;
		players.Add (player);
		return player;
	}

	public void ShareCreatedAICardsToAll () {
		var content = new ExitGames.Client.Photon.Hashtable ();
		content["aiPlayers"] = players.Where (p => p.type == PlayerType.AI).Select (p => p.playFabID).ToArray ();
		PhotonNetwork.RaiseEvent (AIPlayersEventCode, content, true);
	}
}
