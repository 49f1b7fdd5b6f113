/*
 * Checks menu behaviour on top of SceneTest's fresh scene: pausing and resuming, the speed toggle,
 * sound persisted in PlayerPrefs, purchases, the Android sign-in screens, button hover cups, the
 * command-line exit and passing hobos. Most tests start the game, change one menu setting and step
 * time to see its effect. PlayerPrefs and the purchase flag outlive a reload, so tests that change
 * them either reset them or rely on the constructor doing so.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using SIS;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests : SceneTest
{
    [Fact]
    public void TheMenuPausesAndResumesTheGame()
    {
        Menu.StartGame();
        Engine.Step(20);
        Menu.ToggleMainMenu();
        // Positions are taken after pausing, so any movement during the next 2 s would show.
        var positions = Customers.Select(c => c.transform.position.x).ToArray();
        Engine.Step(2);
        Assert.True(Menu.MainMenu.activeSelf);
        Assert.False(Menu.GameScreen[0].activeSelf);
        Assert.Equal(positions, Customers.Select(c => c.transform.position.x));
        // Each customer's animator gets the Paused flag, not just the movement.
        Assert.All(Customers, c => Assert.True(c.GetComponent<Animator>().GetBool("Paused")));

        Menu.ToggleMainMenu();
        Engine.Step(2);
        Assert.True(Game.GetGamePauseState());
        Assert.All(Customers, c => Assert.False(c.GetComponent<Animator>().GetBool("Paused")));
        Assert.NotEqual(positions, Customers.Select(c => c.transform.position.x));
    }

    [Fact]
    public void TheSpeedToggleSwitchesTheLaneSpeedAndRestartSetsItBack()
    {
        Menu.StartGame();
        Engine.Step(0.1f);
        var agent = Customers.Single().GetComponent<NavMeshAgent>();
        Menu.ToggleGameSpeed();
        Assert.Equal("Speed_Two", Menu.SpeedIcon.sprite.name);
        // Speed_Two sets the agent speed to 0.5, four times the normal 0.125.
        Assert.Equal(0.5f, agent.speed);
        Menu.ToggleGameSpeed();
        Assert.Equal("Speed_One", Menu.SpeedIcon.sprite.name);
        Assert.Equal(0.125f, agent.speed);

        // Left at double speed before the restart, to show that the restart sets it back to one.
        Menu.ToggleGameSpeed();
        Menu.ToggleMainMenu();
        Menu.RestartGame(false);
        Engine.Step(0.1f);
        Assert.Equal("Speed_One", Menu.SpeedIcon.sprite.name);
        Assert.Equal(0.125f, Customers.Single().GetComponent<NavMeshAgent>().speed);
    }

    [Fact]
    public void SoundTogglesAndIsRememberedAcrossStarts()
    {
        // Clearing prefs and reloading makes sound start at its default of on.
        PlayerPrefs.DeleteAll();
        Scene.Load();
        Assert.True(Game.BackgroundSound.isPlaying);
        Menu.ToggleSound();
        Assert.Equal("SoundIcon_Mute", Menu.SoundImage.sprite.name);
        Assert.False(Game.BackgroundSound.isPlaying);
        // The fallback is 1, so reading 0 proves that 0 was stored; the check after the second
        // toggle uses fallback 0 for the same reason.
        Assert.Equal(0, PlayerPrefs.GetInt("SoundEnabled", 1));
        Menu.ToggleSound();
        Assert.Equal("SoundIcon", Menu.SoundImage.sprite.name);
        Assert.True(Game.BackgroundSound.isPlaying);
        Assert.Equal(1, PlayerPrefs.GetInt("SoundEnabled", 0));

        Menu.ToggleSound();
        // Muting and reloading shows the choice is read back at load.
        Scene.Load();
        Assert.False(Game.SoundEnabled);
        Assert.False(Game.BackgroundSound.isPlaying);
        // Cleared again so later tests see the default.
        PlayerPrefs.DeleteAll();
    }

    [Fact]
    public void RemovingAdsIsNotPaidFor()
    {
        Assert.Contains("no_ads was not completed", Logged(Menu.RemoveAds_Click));
        Assert.False(DBManager.isPurchased("no_ads"));
    }

    [Fact]
    public void OnAndroidThePlayerSignsInAndReachesThePlayGamesScreens()
    {
        Application.platform = RuntimePlatform.Android;
        var restores = Logged(Scene.Load) + Logged(() => Engine.Step(1));
        // Restoring purchases on load and during the first second logs exactly once.
        Assert.Single(Regex.Matches(restores, "no purchases to restore"));
        var icons = Menu.MainMenuIcons.Where(i => i.name is "leaderboard" or "achievements" or "removeads").Concat(Menu.GameOverMenuIcons);
        Assert.All(icons, i => Assert.True(i.activeSelf));
        Assert.Contains("leaderboard High Score shown", Logged(Menu.ToggleLeaderboardUI));
        Assert.Contains("achievements shown", Logged(Menu.ToggleAchievementUI));

        Menu.StartGame();
        Menu.ToggleGameSpeed();
        Assert.True(PlayUntil(Game.GetGameOverState));
        // On Android the message adds the signed-in name, here the system user name.
        Assert.Equal($"Nice job {Environment.UserName}, you made $0.00!", Menu._gameOverMessageText.text);

        DBManager.SetPurchased("no_ads", true);
        Scene.Load();
        // The purchase hides the remove-ads icon once the scene reloads.
        Assert.False(Menu.MainMenuIcons.First(i => i.name == "removeads").activeSelf);
    }

    [Fact]
    public void CupsFlankTheHoveredIconAndHideOnExit()
    {
        Menu.StartScreenButtonEnter("start");
        Assert.True(Menu.MainMenuLeftCup.activeSelf && Menu.MainMenuRightCup.activeSelf);
        Assert.Same(Menu.MainMenuIcons.First(i => i.name == "start").transform, Menu.MainMenuLeftCup.transform.parent);
        // The cups are parented to the hovered icon and sit 81 units either side of it.
        Assert.Equal(-81, Menu.MainMenuLeftCup.transform.localPosition.x);
        Assert.Equal(81, Menu.MainMenuRightCup.transform.localPosition.x);

        Menu.StartScreenButtonExit("start");
        Assert.False(Menu.MainMenuLeftCup.activeSelf || Menu.MainMenuRightCup.activeSelf);
    }

    [Fact]
    public void ClosingTheMessageHidesIt()
    {
        Menu.CloseGeneralMessage_Click();
        Assert.False(Menu.GenericMessage.activeSelf);
    }

    [Fact]
    public void ExitEndsTheStart()
    {
        // The input feeds exit before start; a single output line and a game that never runs show
        // reading stops at exit.
        Console.SetIn(new StringReader("MenuController.ExitGame\nMenuController.StartGame\n"));
        var output = Logged(() => Program.Main(Array.Empty<string>()));
        Assert.Single(output.Split('\n', StringSplitOptions.RemoveEmptyEntries));
        Assert.False(Game.GetGamePauseState());
    }

    [Fact]
    public void HobosWalkPastStandWhilePausedAndAreRemoved()
    {
        Menu.StartGame();
        HoboController hobo = null;
        // A hobo appears within 25 s near x -8.
        Assert.True(PlayUntil(() => (hobo = Object.FindObjectOfType<HoboController>()) != null, 25));
        Assert.Equal(-8, hobo.transform.position.x, 0.1);
        Engine.Step(2);
        Menu.ToggleMainMenu();
        var x = hobo.transform.position.x;
        Engine.Step(1);
        // While paused the hobo stands, with animation speed zero and no movement, having walked
        // to between x -7 and -5.
        Assert.Equal(0, hobo.GetComponent<Animator>().GetFloat("Speed_f"));
        Assert.Equal(x, hobo.transform.position.x);
        Assert.InRange(x, -7, -5);

        Menu.ToggleMainMenu();
        // After resuming it is removed within 20 s, last seen near x 8.
        Assert.True(PlayUntil(() => Object.FindObjectOfType<HoboController>() == null, 20));
        Assert.InRange(hobo.transform.position.x, 7.5f, 8.5f);
    }
}
