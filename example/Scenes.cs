// The engine's part of the start: builds the game's two scenes as the Unity editor would have saved them.
using System;
using UnityEngine;
using GAF.Core;

/// <summary>
/// Each Build method creates one scene's objects and fills the serialized fields its components
/// read. Object names matter, since commands and PathOf address objects by name.
/// </summary>
public static class Scenes
{
    public const string TitleId = "BINGO1";

    /// <summary>Registers the scenes and the project's layers with the engine stand-in.</summary>
    public static void Register()
    {
        EngineHost.layerNames[8] = "Particles";
        // Login is added first. The game scene is registered under Game.gameSceneName, so that
        // name leads to BuildGame.
        EngineHost.AddScene("Login", BuildLogin);
        EngineHost.AddScene(Game.gameSceneName, BuildGame);
    }

    static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // A child created active under an inactive parent stays active itself but inactive in its
        // hierarchy until the parent is shown, as with the buttons inside dialogPanel.
        if (parent != null) go.transform.parent = parent.transform;
        if (!active) go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Each component gets its own new object, named by the name argument that Find, PathOf and
    /// Convert match on.
    /// </summary>
    static T Add<T>(string name, GameObject parent = null, bool active = true) where T : Component => Make(name, parent, active).AddComponent<T>();

    static UILabel Label(string name, GameObject parent, string text = "")
    {
        var label = Add<UILabel>(name, parent);
        label.text = text;
        return label;
    }

    /// <summary>
    /// Builds a 1-by-1 texture carrying the given name and wraps it in a sprite; Picture assigns
    /// these to UI2DSprite.
    /// </summary>
    static Sprite Blank(string name) => Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f), 100);

    static UI2DSprite Picture(string name, GameObject parent, string sprite, bool active = true)
    {
        var picture = Add<UI2DSprite>(name, parent, active);
        picture.sprite2D = Blank(sprite);
        return picture;
    }

    /// <summary>
    /// The caption is a child label called UILabel, so PrintScreen shows
    /// Dialog/dialogPanel/okButton/UILabel: OK, while click takes the button's own name.
    /// </summary>
    static GameObject Button(string name, GameObject parent, string text)
    {
        var button = Make(name, parent);
        Label("UILabel", button, text);
        return button;
    }

    /// <summary>
    /// AdsManager, CurrencyManager, FacebookManager, PhotonManager and SoundManager keep their
    /// first instance across scene loads and destroy later copies in Awake, so creating them here
    /// serves both scenes.
    /// </summary>
    static void BuildLogin()
    {
        var playFab = Add<PlayFabManager>("PlayFabManager");
        playFab.playFabTitleID = TitleId;

        var facebook = Add<FacebookManager>("FacebookManager");
        facebook.appName = "Bingo";
        facebook.appLink = "https://bingo.example.com/play";

        var twitter = Add<TwitterManager>("TwitterManager");
        twitter.gameName = "Bingo";
        twitter.hashTag = "Bingo";
        twitter.appStoreBitlyLink = "https://bit.ly/bingo-game";

        Add<IOSManager>("IOSManager").appURL = "itms-apps://itunes.apple.com/app/id1000000000";
        Add<CurrencyManager>("CurrencyManager");

        var sound = Add<SoundManager>("SoundManager");
        sound.audioSource = sound.gameObject.AddComponent<AudioSource>();
        // Built from the enum's names, so the array stays in step with AudioClips: clip i is named
        // after value i, the index SoundManager.PlayOneShot uses.
        sound.clips = Array.ConvertAll(Enum.GetNames(typeof(AudioClips)), n => new AudioClip { name = n });

        Add<AdsManager>("AdsManager");
        Add<PhotonManager>("PhotonManager").maxPlayersPerRoom = 20;
        // DialogBox finds the Dialog with FindObjectOfType on every call, so each scene builds its
        // own Dialog rather than carrying one across loads.
        BuildDialog();
    }

    static void BuildDialog()
    {
        var dialog = Add<Dialog>("Dialog");
        // Both this panel and loadingScreen start inactive; their children are active themselves
        // and appear once the parent is activated.
        var panel = Make("dialogPanel", dialog.gameObject, false);
        dialog.dialogPanel = panel;
        dialog.titleSprite = Make("titleSprite", panel);
        dialog.title = Label("title", panel);
        dialog.body = Label("body", panel);
        dialog.okButton = Button("okButton", panel, "OK");
        dialog.yesButton = Button("yesButton", panel, "Yes");
        dialog.noButton = Button("noButton", panel, "No");
        dialog.loadingScreen = Make("loadingScreen", dialog.gameObject, false);
        dialog.loadingText = Label("loadingText", dialog.loadingScreen);
    }

    /// <summary>
    /// GameManager.Start reads PlayFabManager.instance, which this scene doesn't create, so the
    /// game scene relies on Login having been loaded before it.
    /// </summary>
    static void BuildGame()
    {
        var manager = Add<GameManager>("GameManager");
        manager.wildCardObjectsParentRoot = Make("wildCardObjectsParentRoot");
        manager.wildCardLoader = Add<UISprite>("wildCardLoader", manager.wildCardObjectsParentRoot);
        manager.wildCardLoader.transform.localPosition = new Vector3(0.5f, -0.5f, 0);
        BuildDialog();
        BuildStore();
        BuildGameOverScreen();
        // Built inactive and handed to GameManager, whose HideFriendsPanel deactivates it.
        manager.friendsPanel = BuildFriendsPanel();
        BuildTournament();
        BuildParticleCamera();

        var gif = Add<BingoGIFPlayer>("BingoGIFPlayer");
        gif.gif = Add<UI2DSprite>("gif", gif.gameObject);
        gif.sprites = new[] { Blank("bingo_0"), Blank("bingo_1"), Blank("bingo_2") };
        gif.animationDelay = 0.5f;
    }

    static void BuildStore()
    {
        // The store starts hidden. Inside it, the coins tab, its glow and its label are active,
        // while the boosters and credits tabs and their glows start inactive.
        var store = Add<UIStore>("UIStore", null, false);
        var root = store.gameObject;
        store.tabDefaultColor = new Color(0.5f, 0.5f, 0.5f);
        store.tabSelectedColor = Color.white;
        store.coinsTabGlow = Make("coinsTabGlow", root);
        store.boostersTabGlow = Make("boostersTabGlow", root, false);
        store.creditsTabGlow = Make("creditsTabGlow", root, false);
        store.coinsTabLabel = Label("coinsTabLabel", root, "COINS");
        store.boostersTabLabel = Label("boostersTabLabel", root, "BOOSTERS");
        store.creditsTabLabel = Label("creditsTabLabel", root, "CREDITS");
        store.coinsTab = Make("coinsTab", root);
        store.boostersTab = Make("boostersTab", root, false);
        store.creditsTab = Make("creditsTab", root, false);
        // Inactive itself and placed inside the inactive credits tab, so it shows only once both
        // are activated.
        store.watchVideoDisabledSprite = Picture("watchVideoDisabledSprite", store.creditsTab, "watch_video_disabled", false).gameObject;
        store.coinsRewardCountLabel = Label("coinsRewardCountLabel", store.boostersTab);
        store.singleDaubRewardCountLabel = Label("singleDaubRewardCountLabel", store.boostersTab);
        store.doubleDaubRewardCountLabel = Label("doubleDaubRewardCountLabel", store.boostersTab);
        store.doubleCoinsRewardCountLabel = Label("doubleCoinsRewardCountLabel", store.boostersTab);
        store.instaWinRewardCountLabel = Label("instaWinRewardCountLabel", store.boostersTab);
    }

    static void BuildGameOverScreen()
    {
        var screen = Add<UIGameOverScreen>("UIGameOverScreen");
        // The component's own object stays active while its gameOverScreen panel starts hidden.
        // wonObject and lostObject are both active inside the panel, so showing the panel alone
        // would display both captions.
        var panel = screen.gameOverScreen = Make("gameOverScreen", screen.gameObject, false);
        screen.wonObject = Make("wonObject", panel);
        Label("UILabel", screen.wonObject, "YOU WIN!");
        screen.wonObject.AddComponent<YouWinAnimator>();
        var tween = screen.wonObject.AddComponent<UITweenScale>();
        tween.initScale = new Vector3(0.5f, 0.5f, 1);
        tween.targetScale = Vector3.one;
        tween.duration = 0.5f;
        screen.lostObject = Make("lostObject", panel);
        Label("UILabel", screen.lostObject, "BETTER LUCK NEXT TIME");
        screen.twitterButton = Button("twitterButton", panel, "Tweet");
        screen.standingLabel = Label("standingLabel", panel);
        screen.standingOrdinalLabel = Label("standingOrdinalLabel", panel);
        screen.cardsPlayedLabel = Label("cardsPlayedLabel", panel);
        screen.coinsEarnedLabel = Label("coinsEarnedLabel", panel);
        screen.creditsEarnedLabel = Label("creditsEarnedLabel", panel);
        screen.xpLabel = Label("xpLabel", panel);
        screen.twoXCoinRewardIcon = Picture("twoXCoinRewardIcon", panel, "2x").gameObject;
        screen.twoXCreditRewardIcon = Picture("twoXCreditRewardIcon", panel, "2x").gameObject;
    }

    static GameObject BuildFriendsPanel()
    {
        var panel = Add<UIFriendsPanel>("friendsPanel", null, false);
        // The item prefab is a child of the inactive panel, so it never shows on its own;
        // panel.friendItemPrefab points at its object.
        var prefab = Add<UIFriendItem>("friendItemPrefab", panel.gameObject);
        prefab.loader = Picture("loader", prefab.gameObject, "spinner").gameObject;
        prefab.nameLabel = Label("nameLabel", prefab.gameObject);
        prefab.profilePic = Add<UI2DSprite>("profilePic", prefab.gameObject);
        panel.friendItemPrefab = prefab.gameObject;
        panel.panelLoader = Picture("panelLoader", panel.gameObject, "spinner").gameObject;
        panel.table = Add<UITable>("table", panel.gameObject);
        return panel.gameObject;
    }

    static void BuildTournament()
    {
        // Follows the friends panel's layout: an inactive board, an item prefab child with loader,
        // labels and picture, plus the table and a reset-time label.
        var board = Add<UITournamentLeaderboard>("UITournamentLeaderboard", null, false);
        var prefab = Add<UITournamentLeaderboardItem>("leaderboardItemPrefab", board.gameObject);
        prefab.loader = Picture("loader", prefab.gameObject, "spinner").gameObject;
        prefab.standingLabel = Label("standingLabel", prefab.gameObject);
        prefab.nameLabel = Label("nameLabel", prefab.gameObject);
        prefab.ScoreLabel = Label("ScoreLabel", prefab.gameObject);
        prefab.profilePic = Add<UI2DSprite>("profilePic", prefab.gameObject);
        prefab.localPlayerColor = new Color(1, 0.8f, 0);
        board.leaderboardItemPrefab = prefab.gameObject;
        board.panelLoader = Picture("panelLoader", board.gameObject, "spinner").gameObject;
        board.table = Add<UITable>("table", board.gameObject);
        board.nextResetTimeLable = Label("nextResetTimeLable", board.gameObject);
    }

    static void BuildParticleCamera()
    {
        var effects = Add<ParticleCamera>("ParticleCamera");
        var root = effects.gameObject;
        effects.uiCamera = Add<Camera>("uiCamera", root);
        effects.particleCamera = Add<Camera>("particleCamera", root);
        // The particle camera sits at x 100, apart from the UI camera. The effect objects are
        // plain children of the ParticleCamera object.
        effects.particleCamera.transform.position = new Vector3(100, 0, -10);
        effects.particleCamera.orthographicSize = 5;
        effects.star1Clip = Add<GAFMovieClip>("star1Clip", root).gameObject;
        effects.star2Clip = Add<GAFMovieClip>("star2Clip", root).gameObject;
        effects.star3Clip = Add<GAFMovieClip>("star3Clip", root).gameObject;
        effects.cellSelectionParticle = Add<ParticleSystem>("cellSelectionParticle", root).gameObject;
        effects.wildCardParticle = Add<ParticleSystem>("wildCardParticle", root).gameObject;
        // Spark is kept in no field; it can be reached only through the hierarchy under
        // cellSelectionParticle.
        Make("Spark", effects.cellSelectionParticle);
    }
}
