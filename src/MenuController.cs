using System;
using System.Linq;
using Assets.Scripts.Debug;
using GooglePlayGames;
using SIS;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controls actions carried out by the UI -Menu under the game
/// </summary>
public class MenuController : MonoBehaviour {

    #region Public Fields

    [Header("AdBuddiz")]
    private bool enableAds = true;
    private bool restoreTransactions = true;

    public Image SoundImage;
    public Image SpeedIcon;
    public GameObject GameOverMenu;
    public GameObject MainMenu;
    public GameObject GenericMessage;

    public GameObject[] GameScreen;

    public GameController GameController;

    public Text _gameOverMessageText;

    public GameObject[] MainMenuIcons;
    public GameObject[] GameOverMenuIcons;

    public GameObject MainMenuLeftCup;
    public GameObject MainMenuRightCup;
    public AudioSource BackgroundSound;

    #endregion

    void Start()
    {
        // Only Android shows the leaderboard and achievement icons. It also clears
        // restoreTransactions so that Update restores purchases once after sign-in. On other
        // platforms the flag stays true and Update never restores.
        if (Application.platform == RuntimePlatform.Android)
        {
            // First() matches icon names case-insensitively and throws if no icon in the array has
            // that name.
            MainMenuIcons.First(x => x.name.ToLower() == "leaderboard").SetActive(true);
            MainMenuIcons.First(x => x.name.ToLower() == "achievements").SetActive(true);

            GameOverMenuIcons.First(x => x.name.ToLower() == "achievements").SetActive(true);
            GameOverMenuIcons.First(x => x.name.ToLower() == "leaderboard").SetActive(true);
            enableAds = true;
            restoreTransactions = false;
        }

        // The inspector value is overwritten, so the menu always controls the GameController's
        // audio source.
        BackgroundSound = GameController.BackgroundSound;
        MainMenu.SetActive(true);
        // This flips every GameScreen object rather than setting it, so in the scene they must
        // start in the opposite of their in-game state.
        ToggleGameControlUI();
    }

    void Update()
    {
        if (GameController.AndroidPlayStoreIntegration.LoggedIn)
        {
            // Update runs every frame, but the flag limits the restore to the first frame after
            // sign-in.
            if (!restoreTransactions)
            {
                restoreTransactions = true;
                IAPManager.RestoreTransactions();

                if (!DBManager.isPurchased("no_ads"))
                {
                    FindObjectOfType<MenuController>().ToggleRemoveAdsButton(true);
                }
            }
        }
    }

    #region Public Methods

    /// <summary>
    /// Hides the left and right cup objects and toggles the main menu if the main menu button is clicked.
    /// Also pauses or resumes the game within the gameController. Nothing happens if the game is over.
    /// </summary>
    public void ToggleMainMenu()
    {
        // The menu, the GameScreen objects and the pause state change together here; changing one
        // without the others leaves them out of step.
        if (!GameController.GetGameOverState())
        {
            MainMenuLeftCup.SetActive(false);
            MainMenuRightCup.SetActive(false);
            // Toggled, not set, so a second call closes the menu again.
            MainMenu.SetActive(!MainMenu.activeSelf);
            ToggleGameControlUI();
            GameController.TogglePauseGame();
        }
    }

    public void ToggleRemoveAdsButton(bool enabled)
    {
        // The button's object must be named "removeads" in any letter case.
        MainMenuIcons.First(x => x.name.ToLower() == "removeads").SetActive(enabled);
    }

    /// <summary>
    /// Toggles the main menu. This is used for the game over, as we don't want the game paused. 
    /// This also hides the left and right cup objects.
    /// </summary>
    public void ToggleMainMenu(bool toggle)
    {
        MainMenuLeftCup.SetActive(false);
        MainMenuRightCup.SetActive(false);
        MainMenu.SetActive(toggle);
    }

    /// <summary>
    /// Toggles the sound background loop when the sound button is clicked.
    /// </summary>
    public void ToggleSound()
    {
        if (!GameController.SoundEnabled)
        {
            GameController.SoundEnabled = true;
            // The choice is stored as 1 or 0 under "SoundEnabled". Save writes it out at once so
            // it survives a quit.
            PlayerPrefs.SetInt("SoundEnabled", 1);
            SoundImage.sprite = Resources.Load<Sprite>("Menu/SoundIcon");
            BackgroundSound.Play();
        }
        else if (GameController.SoundEnabled)
        {
            GameController.SoundEnabled = false;
            PlayerPrefs.SetInt("SoundEnabled", 0);
            SoundImage.sprite = Resources.Load<Sprite>("Menu/SoundIcon_Mute");
            BackgroundSound.Stop();
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Sets the speed icon back to the 1 multiplier.
    /// </summary>
    public void ResetGameSpeed()
    {
        SpeedIcon.sprite = Resources.Load<Sprite>("Menu/Speed_One");
    }

    /// <summary>
    /// Increases the speed of the game and updates the speed icon in the UI.
    /// </summary>
    public void ToggleGameSpeed()
    {
        // The icon is picked from the speed after this step. From 1 it shows Speed_Two, and from 2
        // it shows Speed_One. Any other current speed leaves the icon unchanged.
        switch (GameController.GetCurrentGameSpeed() + 1)
        {
            case 2:
                SpeedIcon.sprite = Resources.Load<Sprite>("Menu/Speed_Two");
                break;
            case 3:
                SpeedIcon.sprite = Resources.Load<Sprite>("Menu/Speed_One");
                break;
        }
        // This must stay after the switch, which reads the speed before it changes.
        GameController.AdjustGameSpeed();
    }

    /// <summary>
    /// Toggles the game over screen and sets the game over message. Also identifies if
    /// the user is logged into the Play Store or not.
    /// </summary>
    public void ToggleGameOver(string reason)
    {
        DebugHandler.Instance.Log("Toggle Game over started.");

        if (Application.platform == RuntimePlatform.Android)
        {
            if (GameController.AndroidPlayStoreIntegration.LoggedIn)
            {
                // C2 formats the score as currency with two decimals in the current culture; under
                // en-US a score of 12.5 reads "$12.50".
                _gameOverMessageText.text = string.Format("Nice job {0}, you made {1:C2}!", PlayGamesPlatform.Instance.GetUserDisplayName(), GameController.PlayerScore.GetScore());
            }
            else
            {
                _gameOverMessageText.text = string.Format("You made {0:C2}!", GameController.PlayerScore.GetScore());
            }
        }
        else
        {
            _gameOverMessageText.text = string.Format("You made {0:C2}!", GameController.PlayerScore.GetScore());
        }

        // Toggled, so the same call hides the screen again. The GameScreen flip below keeps the
        // in-game UI opposite to it.
        GameOverMenu.SetActive(!GameOverMenu.activeSelf);
        ToggleGameControlUI();
        DebugHandler.Instance.Log("Toggle Game over Finished.");
    }

    /// <summary>
    /// Restarts the game, or shows an ad instead if requested and ads have not been removed.
    /// </summary>
    public void RestartGame(bool showAd)
    {
        if (showAd)
        {
            // This branch only shows the ad and does not restart the game.
            if (!DBManager.isPurchased("no_ads"))
            {
                DebugHandler.Instance.Log("Restart Method: Show ad called.");
                AdBuddizBinding.ShowAd();
            }
            else
            {
                // With "no_ads" bought, the restart happens directly without an ad.
                RestartGame(false); //Restart game without ad
            }
        }
        else
        {
            DebugHandler.Instance.Log("Restart Method: Restart Game Mechanics called");

            GameController.RestartGame();
            // Order matters: the GameScreen flip assumes those objects were hidden by
            // ToggleGameOver.
            ToggleMainMenu(false);
            GameOverMenu.SetActive(false);
            ToggleGameControlUI();
            // The score label must carry the "ScoreText" tag; its reset text is a fixed "$0"
            // rather than culture-formatted.
            GameObject.FindGameObjectWithTag("ScoreText").GetComponent<Text>().text = "$0";
        }
    }

    /// <summary>
    /// Each object is inverted rather than set, so calls must come in pairs to get back to the same
    /// state.
    /// </summary>
    private void ToggleGameControlUI()
    {
        foreach (GameObject gameObj in GameScreen)
        {
            gameObj.SetActive(!gameObj.activeSelf);
        }
    }

    /// <summary>
    /// Starts the game, it will start the game controller external methods for starting the game.
    /// This sets the main menu icons to their in-game states.
    /// </summary>
    public void StartGame()
    {
        GameController.StartScreenVisible = false;
        ToggleMainMenu(false);

        // Set explicitly here so starting does not depend on what earlier toggles left behind.
        foreach (GameObject gameObj in GameScreen)
        {
            gameObj.SetActive(true);
        }

        GameController.StartGame();

        // After the first start, "start" gives way to "resume" and "restart".
        MainMenuIcons.First(x => x.name.ToLower() == "start").SetActive(false);
        MainMenuIcons.First(x => x.name.ToLower() == "resume").SetActive(true);
        MainMenuIcons.First(x => x.name.ToLower() == "restart").SetActive(true);
    }

    public void ToggleLeaderboardUI()
    {
        // "High Score" is passed as the leaderboard name.
        GameController.AndroidPlayStoreIntegration.ShowLeaderboardUI("High Score");
    }

    #region Menu Exit

    /// <summary>
    /// Exits the game.
    /// </summary>
    public void ExitGame()
    {
        Application.Quit();
    }

    public void ToggleAchievementUI()
    {
        GameController.AndroidPlayStoreIntegration.ShowAchievementsUI();
    }


    #endregion

    #endregion

    #region Start Screen Buttons

    public void StartScreenButtonEnter(string menuItem)
    {
        // Throws if menuItem names no icon.
        var menuObj = MainMenuIcons.First(x => x.name.ToLower() == menuItem.ToLower());

        // The cups are reparented onto the hovered button, so the local offsets below are measured
        // from that button's centre. For example, ±81 brackets "start".
        MainMenuLeftCup.transform.SetParent(menuObj.transform);
        MainMenuRightCup.transform.SetParent(menuObj.transform);

        // An item not listed keeps the cups' previous local offsets, now under the new parent.
        switch (menuItem.ToLower())
        {
            case "start":
                MainMenuLeftCup.transform.localPosition = new Vector3(-81, 0, 0);
                MainMenuRightCup.transform.localPosition = new Vector3(81, 0, 0);
                break;
            case "tutorial":
                MainMenuLeftCup.transform.localPosition = new Vector3(-109, 0, 0);
                MainMenuRightCup.transform.localPosition = new Vector3(109, 0, 0);
                break;
            case "about":
                MainMenuLeftCup.transform.localPosition = new Vector3(-95, 0, 0);
                MainMenuRightCup.transform.localPosition = new Vector3(95, 0, 0);
                break;
            case "resume":
                MainMenuLeftCup.transform.localPosition = new Vector3(-109, 0, 0);
                MainMenuRightCup.transform.localPosition = new Vector3(109, 0, 0);
                break;
            case "restart":
                MainMenuLeftCup.transform.localPosition = new Vector3(-109, 0, 0);
                MainMenuRightCup.transform.localPosition = new Vector3(109, 0, 0);
                break;
            case "exit":
                MainMenuLeftCup.transform.localPosition = new Vector3(-63, 0, 0);
                MainMenuRightCup.transform.localPosition = new Vector3(62, 0, 0);
                break;
            case "removeads":
                MainMenuLeftCup.transform.localPosition = new Vector3(-154, 0, 0);
                MainMenuRightCup.transform.localPosition = new Vector3(156, 0, 0);
                break;
        }

        MainMenuLeftCup.SetActive(true);
        MainMenuRightCup.SetActive(true);
    }

    public void StartScreenButtonExit(string menuItem)
    {
        // Both cups hide whichever button was left; menuItem is not used.
        MainMenuLeftCup.SetActive(false);
        MainMenuRightCup.SetActive(false);
    }

    public void RemoveAds_Click()
    {
        // The product id must match the "no_ads" id checked in Update and RestartGame.
        IAPManager.PurchaseNonconsumableProduct("no_ads");
    }

    public void CloseGeneralMessage_Click()
    {
        GenericMessage.SetActive(false);
    }

    #endregion
}
