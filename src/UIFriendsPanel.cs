/*
 * Fills a table with friend rows from PlayFab's friends list. Init requests the list only while
 * logged in and only until one successful fetch sets gotFriendsList. The event handler clones an
 * inactive row template once per friend, then destroys the template. An empty list or a failed
 * request hides the panel through GameManager. Gifting credits removes a row, and the panel hides
 * once no rows remain.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayFab.ClientModels;

public class UIFriendsPanel : MonoBehaviour {

	public GameObject friendItemPrefab;
	public GameObject panelLoader;
	public UITable table;
    private List<UIFriendItem> friends = new List<UIFriendItem>();
	private bool gotFriendsList;

    void Awake()
    {
		// The template stays inactive so it is never shown as a row itself; clones are activated
		// one by one.
		friendItemPrefab.SetActive(false);
    }
    
    void OnEnable()
    {
		PlayFabManager.OnGetFriensList += OnGetFriensListEvent;
    }

    void OnDisable()
    {
		PlayFabManager.OnGetFriensList -= OnGetFriensListEvent;
    }
	
	public void Init()
	{
		if (!gotFriendsList && PlayFabManager.instance.loggedInToCurrentSession) {
			PlayFabManager.instance.GetFriendsList();
			panelLoader.SetActive(true);
		} else {
			panelLoader.SetActive(false);
		}
	}

	public void AddCreditsToOtherPlayer(GameObject item, string otherPlayerPlayfabID, int amount)
    {
		PlayFabManager.instance.AddCreditsToOtherPlayer(otherPlayerPlayfabID, amount);
		// DestroyImmediate removes the row at once, so the child count checked below already
		// excludes it.
		DestroyImmediate(item);
		table.Reposition();
		
        if (table.GetChildList().Count == 0) {
            GameManager.instance.HideFriendsPanel();
        }
    }
	
	private void OnGetFriensListEvent(bool success, List<FriendInfo> friendsList)
	{
		Debug.Log("OnGetFriensListEvent " + success);
		panelLoader.SetActive(false);
		
		// Unsubscribing after the first response keeps a later broadcast from adding duplicate
		// rows while the panel stays enabled.
		PlayFabManager.OnGetFriensList -= OnGetFriensListEvent;

		if (success) {
			
			if (friendsList.Count == 0) {
                GameManager.instance.HideFriendsPanel();
                return;
			}

			for (int i = 0; i < friendsList.Count; i++) {
				GameObject newChild = NGUITools.AddChild(table.gameObject, friendItemPrefab);
				newChild.transform.parent = table.transform;
				
				friends.Add(newChild.GetComponent<UIFriendItem>());
				newChild.SetActive(true);
				newChild.GetComponent<UIFriendItem>().panel = this;
				// The FacebookId and FullName values from each FriendInfo are passed to the row.
				friends[i].UpdateUser(friendsList[i].FacebookInfo.FacebookId, friendsList[i].FriendPlayFabId, friendsList[i].FacebookInfo.FullName);
			}	

			// The template is destroyed once every row is built, so this handler can only build
			// rows one time.
			Destroy(friendItemPrefab);
			table.Reposition();
			gotFriendsList = true;

		} else {
			GameManager.instance.HideFriendsPanel();
		}
	}
}
