/*
 * Drives the game scene through its public controls and checks what a player would see. SceneTest
 * resets the static settings, reloads the scene before every test, and offers lookups, a frame
 * loop and a log capture. Each GameTests case starts the game, advances time with Engine.Step or
 * PlayUntil, and asserts on menus, customers, score and game over. Properties are looked up again
 * on every access, so they always reflect the scene loaded last.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Assets.Scripts.NPC;
using Assets.Scripts.UI;
using SIS;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in is static: one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads the start's scene afresh for each test and plays it as the player would.
/// </summary>
public abstract class SceneTest
{
    protected SceneTest()
    {
        // Fixing the culture keeps currency text such as "$2.50" and "$0.00" the same on any
        // machine.
        CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");
        // Each test starts on a non-Android platform, so a test that needs the Android path must
        // set it and reload the scene itself.
        Application.platform = RuntimePlatform.LinuxPlayer;
        // These settings are static and would carry over from the previous test, so they are reset
        // before Scene.Load, which must come last so that the new scene starts with them.
        Application.quitRequested = false;
        DBManager.SetPurchased("no_ads", false);
        Scene.Load();
    }

    /// <summary>
    /// Each lookup runs a fresh search, so after a reload or restart it finds the new objects
    /// rather than stale ones.
    /// </summary>
    protected static GameController Game => Object.FindObjectOfType<GameController>();
    protected static MenuController Menu => Object.FindObjectOfType<MenuController>();
    protected static CustomerController[] Customers => Object.FindObjectsOfType<CustomerController>();
    /// <summary>
    /// Reads the text of the "Score" child of the first game screen, so it shows the score as
    /// displayed rather than the stored number.
    /// </summary>
    protected static string Score => Menu.GameScreen[0].transform.FindChild("Score").GetComponent<Text>().text;
    protected static readonly string[] Foods = { "Cake", "Coffee", "Breakfast", "Donut" };

    /// <summary>Plays frames until the condition holds; false if it never does within the time.</summary>
    protected static bool PlayUntil(Func<bool> condition, float seconds = 120)
    {
        // The frame budget is the time divided by the frame length, and the condition is tested
        // before each step, so a condition that already holds returns without advancing time.
        for (var frame = 0; frame < seconds / Engine.FrameTime; frame++)
        {
            if (condition())
            {
                return true;
            }
            Engine.Step(Engine.FrameTime);
        }
        // One last check after the final step, so a condition met on the very last frame still
        // counts.
        return condition();
    }

    /// <summary>What the action logs (Debug.Log writes to the console).</summary>
    protected static string Logged(Action action)
    {
        var output = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        action();
        Console.SetOut(output);
        return log.ToString();
    }
}

public class GameTests : SceneTest
{
    [Fact]
    public void StartingShowsTheGameScreenAndSendsTheFirstCustomer()
    {
        // GetGamePauseState is false before the start and true once play runs, and every test here
        // reads true as running.
        Assert.False(Game.GetGamePauseState());
        Menu.StartGame();
        Engine.Step(Engine.FrameTime);
        Assert.True(Game.GetGamePauseState());
        Assert.False(Menu.MainMenu.activeSelf);
        Assert.True(Menu.GameScreen[0].activeSelf);
        // After starting, the start icon hides while resume and restart show.
        Assert.Equal(new[] { false, true, true }, new[] { "start", "resume", "restart" }.Select(n => Menu.MainMenuIcons.First(i => i.name == n).activeSelf));
        Assert.Single(Customers);
    }

    [Fact]
    public void CustomersComeThroughTheDoorToTheirLaneStartAndAlongIt()
    {
        var door = Object.FindObjectOfType<DoorController>().GetComponent<Animator>();
        // Several customers, so that the outer lanes are walked too.
        Game.CustomerSpawnInterval = 2;
        Menu.StartGame();
        Engine.Step(15);
        Assert.True(door.GetBool("isOpen"));
        Game.CustomerSpawnInterval = 1000;
        var customers = Customers;
        // Lane starts sit at x 0 with z = 2 - 2 × channel, so channel 0 gives z 2, channel 1 gives
        // z 0 and channel 2 gives z -2.
        Func<CustomerController, Vector3> laneStart = c => new Vector3(0, 0, 2 - 2 * c.GetCustomerChannel());
        // The closest approach is tracked every frame because customers only pass through the lane
        // start between frames.
        var nearest = customers.ToDictionary(c => c, c => float.MaxValue);
        Assert.True(PlayUntil(() =>
        {
            foreach (var c in customers)
            {
                nearest[c] = Math.Min(nearest[c], Vector3.Distance(c.transform.position, laneStart(c)));
            }
            // Stops once every customer is past x 1, that is, walking down its lane.
            return customers.All(c => c.transform.position.x > 1);
        }));
        Assert.All(customers, c => Assert.InRange(nearest[c], 0, 0.25f));
        Assert.All(customers, c => Assert.Equal(laneStart(c).z, c.transform.position.z, 0.2));
        Assert.False(door.GetBool("isOpen"));
    }

    [Fact]
    public void CustomersOrderInTheOrderZoneWithABubble()
    {
        Menu.StartGame();
        CustomerController customer = null;
        // The assignment inside the lambda captures the first customer whose desire is set; a
        // negative desire means it has not ordered yet.
        Assert.True(PlayUntil(() => (customer = Customers.FirstOrDefault(c => c.GetFoodDesire() >= 0)) != null));
        var bubble = customer.transform.FindChild("mesh_Base/ThoughtBubble");
        Assert.InRange(customer.transform.position.x, 0.3f, 4.5f);
        // The bubble must show the very sprite the zone holds at the desired index.
        Assert.Same(Object.FindObjectOfType<ThoughtBubbleController>()._foodImages[customer.GetFoodDesire()], bubble.FindChild("BubbleImages/Food").GetComponent<Image>().sprite);
        Assert.True(bubble.GetComponent<Animator>().GetBool("Spawn"));
    }

    [Fact]
    public void EveryFoodCanBeWanted()
    {
        var zone = Object.FindObjectOfType<ThoughtBubbleController>();
        // The query is lazy, so the 60 customers are only spawned when the assertion enumerates
        // it; calling OnTriggerEnter directly skips the walk to the zone.
        var wishes = Enumerable.Range(0, 60).Select(_ =>
        {
            var customer = Object.Instantiate(Game.CustomerPrefab);
            zone.OnTriggerEnter(customer.GetComponent<Collider>());
            return customer.GetComponent<CustomerController>().GetFoodDesire();
        });
        Assert.Equal(new[] { 0, 1, 2, 3 }, wishes.Distinct().OrderBy(w => w));
    }

    [Fact]
    public void TheWantedFoodServesAndScoresAndOtherFoodServesNoOne()
    {
        // One customer, so that nobody else reaches the counter while it walks out.
        Game.CustomerSpawnInterval = 1000;
        Menu.StartGame();
        Engine.Step(Engine.FrameTime);
        var customer = Customers.Single();
        // Stepping one frame first makes the single customer exist before Single is called.
        Assert.True(PlayUntil(() => customer.GetFoodDesire() >= 0));
        var wanted = Foods[customer.GetFoodDesire()];
        // The next food round the list is always a different one: desire 3 gives (3 + 1) % 4 = 0,
        // so "Donut" leads to "Cake".
        var unwanted = Foods[(customer.GetFoodDesire() + 1) % 4];
        var server = Object.FindObjectOfType<ServerActions>();

        server.DispenseItem(unwanted);
        Engine.Step(Engine.FrameTime);
        Assert.False(customer.Served);
        Assert.Equal("$0", Score);
        // A wrong item serves no one, scores nothing and is gone after a frame.
        Assert.Null(GameObject.Find(unwanted));

        server.DispenseItem(wanted);
        // Serving takes effect at once, with no frame step in between.
        Assert.True(customer.Served);
        Assert.Equal("$2.50", Score);
        Assert.NotNull(customer.transform.FindChild(wanted));
        Assert.True(customer.transform.FindChild("mesh_Base/ThoughtBubble").GetComponent<Animator>().GetBool("Despawn"));
        Assert.True(customer.GetComponent<Animator>().GetBool("Smoke"));
        // A served customer walks out and is removed without ending the game.
        Assert.True(PlayUntil(() => Customers.Length == 0));
        Assert.False(Game.GetGameOverState());
    }

    [Fact]
    public void AnUnservedCustomerPastTheCounterEndsTheGame()
    {
        Menu.StartGame();
        // With no serving, a customer reaches the end and the game stops. The final message
        // formats $0 as "$0.00", while the score label shows "$0".
        Assert.True(PlayUntil(Game.GetGameOverState));
        var positions = Customers.Select(c => c.transform.position.x).ToArray();
        Assert.True(Menu.GameOverMenu.activeSelf);
        Assert.Equal("You made $0.00!", Menu._gameOverMessageText.text);

        // After game over the menu toggle neither opens the menu nor restarts movement, so the
        // positions stay frozen.
        Menu.ToggleMainMenu();
        Engine.Step(5);
        Assert.False(Menu.MainMenu.activeSelf);
        Assert.True(Game.GetGameOverState());
        Assert.Equal(positions, Customers.Select(c => c.transform.position.x));
    }

    [Fact]
    public void RestartingClearsTheGameAndRunsAgain()
    {
        Menu.StartGame();
        // Double speed reaches game over sooner.
        Menu.ToggleGameSpeed();
        CustomerController customer = null;
        Assert.True(PlayUntil(() => (customer = Customers.FirstOrDefault(c => c.GetFoodDesire() >= 0)) != null));
        Object.FindObjectOfType<ServerActions>().DispenseItem(Foods[customer.GetFoodDesire()]);
        Assert.True(PlayUntil(Game.GetGameOverState));
        Assert.Equal("You made $2.50!", Menu._gameOverMessageText.text);
        var before = Customers;

        // Passing false restarts without an ad.
        Menu.RestartGame(false);
        Engine.Step(Engine.FrameTime);
        Assert.True(Game.GetGamePauseState());
        Assert.Equal("$0", Score);
        Assert.Equal(0, Game.PlayerScore.GetScore());
        Assert.Equal(1, Game.GetCurrentGameSpeed());
        Assert.False(Menu.GameOverMenu.activeSelf);
        // None of the customers from before the restart remain.
        Assert.DoesNotContain(Customers, before.Contains);
    }

    [Fact]
    public void RestartWithAnAdShowsAnAdUnlessAdsAreRemoved()
    {
        Menu.StartGame();
        Menu.ToggleGameSpeed();
        Assert.True(PlayUntil(Game.GetGameOverState));
        // A restart with an ad logs the ad and leaves the game at game over.
        Assert.Contains("AdBuddiz: ad shown", Logged(() => Menu.RestartGame(true)));
        Assert.True(Game.GetGameOverState());

        DBManager.SetPurchased("no_ads", true);
        // Once ads are bought off, the same call restarts straight away and logs nothing about
        // ads.
        Assert.DoesNotContain("AdBuddiz", Logged(() => Menu.RestartGame(true)));
        Assert.True(Game.GetGamePauseState());
    }
}
