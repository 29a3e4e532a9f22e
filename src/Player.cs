/*
 * Per-player data on its own object, created by GameManager.CreatePlayerObject.
 */
using UnityEngine;

public class Player : MonoBehaviour {
	public string playFabID;
	public PlayerType type;
	public int totalBingos;
	public int selectedCardsCount;
}
