using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The start: does Unity's part. Loads the scene, plays its frames and hands the player's clicks,
/// read from standard input, to the scene's components, with a status line after each input line.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        if (args.Contains("--android"))
        {
            Application.platform = RuntimePlatform.Android;
        }
        Scene.Load();
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
            {
                Engine.Step(seconds);
            }
            else if (!Click(words))
            {
                Console.WriteLine("unknown: " + line);
            }
            Console.WriteLine(Status());
        }
    }

    /// <summary>
    /// Calls "Component.Method [argument]" on an active component of the scene, as a button's
    /// OnClick would. False when there is no such component or method.
    /// </summary>
    public static bool Click(string[] words)
    {
        var name = words.Length is 1 or 2 ? words[0].Split('.') : null;
        var component = Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(c => c.GetType().Name == name?[0]);
        var method = component?.GetType().GetMethods().FirstOrDefault(m => name.Length == 2 && m.Name == name[1] && !m.IsGenericMethod && m.GetParameters().Length == words.Length - 1);
        if (method == null)
        {
            return false;
        }
        try
        {
            method.Invoke(component, method.GetParameters().Select(p => Convert.ChangeType(words[1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
        }
        catch (Exception e)
        {
            // Like Unity's console, an error is shown and the game goes on.
            Console.WriteLine("error: " + (e.InnerException ?? e).Message);
        }
        return true;
    }

    public static string Status()
    {
        var game = Object.FindObjectOfType<GameController>();
        var menu = Object.FindObjectOfType<MenuController>();
        var state = game.GetGameOverState() ? "over" : game.GetGamePauseState() ? "running" : "paused";
        var menus = new[] { menu.MainMenu, menu.GameOverMenu, menu.GenericMessage }.Where(m => m.activeSelf).Select(m => m.name);
        var customers = Object.FindObjectsOfType<CustomerController>().Select(c =>
            $" [lane {c.GetCustomerChannel()} x {c.transform.position.x:F2} wish {c.GetFoodDesire()}{(c.Served ? " served" : "")}]");
        return $"t={Time.time:F1} {state} score={menu.GameScreen[0].transform.FindChild("Score").GetComponent<Text>().text}"
            + $" speed={menu.SpeedIcon.sprite?.name} sound={menu.SoundImage.sprite?.name}({(game.BackgroundSound.isPlaying ? "on" : "off")})"
            + $" menus={string.Join(",", menus)} message=\"{(menu.GameOverMenu.activeSelf ? menu._gameOverMessageText.text : "")}\""
            + $" customers:{string.Concat(customers)}";
    }
}
