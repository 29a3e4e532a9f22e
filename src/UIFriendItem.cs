/*
 * Represents one friend row. UpdateUser stores the PlayFab id, sets the name, and starts a
 * coroutine that downloads the friend's Facebook profile picture into the sprite. The loader stays
 * visible until that download succeeds. SendCredit gifts credits through the owning panel, which
 * also removes the row.
 */
using UnityEngine;
using System.Collections;

public class UIFriendItem : MonoBehaviour {

	[HideInInspector]
	public string playfabID;
	public GameObject loader;
	
    public UILabel nameLabel;
    public UI2DSprite profilePic;

	[HideInInspector]
	public UIFriendsPanel panel;

    private string pictureURL;

    void OnEnable()
    {        
    }

    // Use this for initialization
    void Start()
    {
       loader.SetActive(true);       
    }  
    
    public void SendCredit()
    {
        // Gifting needs at least 5 credits; with 4, only the "Oops" dialog is shown.
        if (CurrencyManager.instance.Credits >= 5) {
			panel.AddCreditsToOtherPlayer(gameObject, playfabID, 5);
		} else {
			// The panel call destroys this row's GameObject.
			DialogBox.Show("Oops", "You do not have enough credits to gift", "OK", null);
		}	
    }   

	public void UpdateUser(string facebookID, string playfabID, string displayName)
    {
		this.playfabID = playfabID;
		pictureURL = "https://graph.facebook.com/" + facebookID + "/picture?width=100&height=100";
		
        nameLabel.text = displayName;      
        StartCoroutine(FetchProfilePic(pictureURL));
    }
    
    private IEnumerator FetchProfilePic(string url)
    {
        WWW www = new WWW(url);
        yield return www;

        // On a download error the loader stays visible and the picture is left unchanged.
        if (string.IsNullOrEmpty(www.error))
        {
            Texture2D texture = www.texture;
            Rect rect = new Rect(0, 0, texture.width, texture.height);
            // The sprite covers the whole texture, is pivoted at its centre, and uses 200 pixels
            // per unit.
            profilePic.sprite2D = Sprite.Create(texture, rect, new Vector2(.5f, .5f), 200f);
			loader.SetActive(false);
        }
    }
}
