/*
 * Builds the scene graph under three roots, GamePositions, Main Camera and Canvas, then plays one
 * frame so that their components start. GameController finds the named points again through
 * GamePositions and FindChild, so their names matter. Customer, Hobo, ThoughtBubble and the four
 * foods are taken out of the scene as prefabs, and they only come alive as copies made by
 * Instantiate. ServerActions takes the foods from FoodItems by index, so FoodItems is filled
 * first.
 */
using System.Linq;
using Assets.Scripts.NPC;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the objects that the game's scene holds, as Unity loads them, and plays its first frame.
/// </summary>
public static class Scene
{
    public static void Load()
    {
        // Clears the previous scene's roots, coroutines and touching pairs and sets Time.time back
        // to 0.
        Engine.Reset();

        #region Game Positions

        var positions = new GameObject("GamePositions");
        Place("CustomerSpawnPoint", positions, -4, 0);
        var door = Place("Door", positions, -4, 0);
        door.AddComponent<Animator>();
        // Customers appear at this same spot, so their 0.5 collider is within 1 + 0.5 of the door
        // from the start.
        door.AddComponent<Collider>().radius = 1;
        door.AddComponent<DoorController>();
        string[] lanes = { "Top", "Middle", "Bottom" };
        for (var lane = 0; lane < 3; lane++)
        {
            // Lanes run from x 0 to 6 at z = 2 - 2 * lane, giving z values of 2, 0 and -2.
            Place("CustomerChannel" + lanes[lane] + "_Start", positions, 0, 2 - 2 * lane);
            Place("CustomerChannel" + lanes[lane] + "_End", positions, 6, 2 - 2 * lane);
        }
        Place("CustomerDestroyPoint", positions, -6, 0);
        Place("ServedLookAt", positions, -6, 0);
        Place("ServedExitFocus", positions, -6, 0);
        Place("ServerPosition", positions, 5, 0);
        Place("HoboStart", positions, -8, -5);
        Place("HoboEnd", positions, 8, -5);

        var orderZone = Place("OrderZone", positions, 3.5f, 0);
        // A customer's 0.5 collider meets this zone within 3.2 of it. On the middle lane that
        // covers x 0.3 to 6.7. On the outer lanes it covers only about x 1.0 to 6.0, so their ends
        // at x 6 lie just outside, at about 3.20.
        orderZone.AddComponent<Collider>().radius = 2.7f;
        var thoughts = orderZone.AddComponent<ThoughtBubbleController>();
        thoughts.ThoughtBubblePrefab = Prefab("ThoughtBubble");
        thoughts.ThoughtBubblePrefab.AddComponent<Animator>();
        new GameObject("Food", new GameObject("BubbleImages", thoughts.ThoughtBubblePrefab.transform).transform).AddComponent<Image>();
        string[] foods = { "Cake", "Coffee", "Breakfast", "Donut" };
        thoughts._foodImages = foods.Select(f => new Sprite { name = f }).ToArray();

        #endregion

        #region Prefabs

        // A prefab is not under Roots, so its components get no Start, Update or trigger until
        // Instantiate copies them into the scene.
        var customer = Prefab("Customer");
        customer.tag = "Customer";
        customer.AddComponent<NavMeshAgent>();
        customer.AddComponent<Animator>();
        customer.AddComponent<NPCMovement>();
        customer.AddComponent<CustomerController>();
        customer.AddComponent<Collider>();
        new GameObject("mesh_Base", customer.transform);

        var hobo = Prefab("Hobo");
        hobo.AddComponent<Animator>();
        hobo.AddComponent<NPCMovement>();
        hobo.AddComponent<HoboController>();
        new GameObject("mesh", hobo.transform).AddComponent<SkinnedMeshRenderer>();

        #endregion

        #region Main Camera

        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(0, 10, -10);
        camera.AddComponent<Camera>();
        var game = camera.AddComponent<GameController>();
        game.BackgroundSound = camera.AddComponent<AudioSource>();
        game.CustomerPrefab = customer;
        game.HoboPrefab = hobo;
        // Foods 0 to 3 come in the same order as the sprites above, so index i names the same food
        // in both.
        game.FoodItems = foods.Select(Prefab).ToArray();

        #endregion

        #region Menu

        var menu = new GameObject("Canvas").AddComponent<MenuController>();
        menu.GameController = game;
        menu.MainMenu = new GameObject("MainMenu", menu.transform);
        menu.MainMenuIcons = new[] { "start", "resume", "restart", "exit", "removeads", "leaderboard", "achievements" }
            .Select(n => Hidden(new GameObject(n, menu.MainMenu.transform), n != "start")).ToArray();
        menu.MainMenuLeftCup = Hidden(new GameObject("LeftCup", menu.MainMenu.transform), true);
        menu.MainMenuRightCup = Hidden(new GameObject("RightCup", menu.MainMenu.transform), true);
        menu.GameOverMenu = Hidden(new GameObject("GameOverMenu", menu.transform), true);
        menu.GameOverMenuIcons = new[] { "leaderboard", "achievements" }
            .Select(n => Hidden(new GameObject(n, menu.GameOverMenu.transform), true)).ToArray();
        menu._gameOverMessageText = new GameObject("GameOverMessage", menu.GameOverMenu.transform).AddComponent<Text>();
        menu.GenericMessage = new GameObject("GenericMessage", menu.transform);

        // Shown here: the menu's Start flips the game screen to hidden.
        var screen = new GameObject("GameScreen", menu.transform);
        menu.GameScreen = new[] { screen };
        // DispenseNewItem finds this label by the ScoreText tag.
        var score = new GameObject("Score", screen.transform) { tag = "ScoreText" }.AddComponent<Text>();
        score.text = "$0";
        menu.SoundImage = new GameObject("Sound", screen.transform).AddComponent<Image>();
        menu.SoundImage.sprite = Resources.Load<Sprite>("Menu/SoundIcon");
        menu.SpeedIcon = new GameObject("Speed", screen.transform).AddComponent<Image>();
        menu.SpeedIcon.sprite = Resources.Load<Sprite>("Menu/Speed_One");
        // The buttons get the very objects in FoodItems. DispenseNewItem finds a food's desire
        // with Array.IndexOf, which matches only those same objects.
        var server = new GameObject("FoodButtons", screen.transform).AddComponent<ServerActions>();
        server.GameController = game;
        server.Cake = game.FoodItems[0];
        server.Coffee = game.FoodItems[1];
        server.Breakfast = game.FoodItems[2];
        server.Donut = game.FoodItems[3];

        #endregion

        // Round(FrameTime / FrameTime) is 1 frame, after which Time.time is 1/30 s.
        Engine.Step(Engine.FrameTime);
    }

    /// <summary>
    /// GamePositions stays at the origin, so this local position is also the world one.
    /// </summary>
    private static GameObject Place(string name, GameObject parent, float x, float z)
    {
        var place = new GameObject(name, parent.transform);
        place.transform.localPosition = new Vector3(x, 0, z);
        return place;
    }

    private static GameObject Prefab(string name)
    {
        return Engine.Prefab(new GameObject(name));
    }

    /// <summary>
    /// An inactive object also hides its children from the scene's active-object searches.
    /// </summary>
    private static GameObject Hidden(GameObject obj, bool hidden)
    {
        obj.SetActive(!hidden);
        return obj;
    }
}
