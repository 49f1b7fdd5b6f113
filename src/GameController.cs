using System;
using System.Linq;
using Assets.Scripts.Debug;
using Assets.Scripts.NPC;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the game from the MainCamera: spawns customers and hobos, serves the dispensed food and keeps
/// the score, the pause, speed and game over states and the sound setting.
/// </summary>
public class GameController : MonoBehaviour
{
    #region Public Fields

    public AudioSource BackgroundSound;
    public bool SoundEnabled;
    public bool StartScreenVisible = true;
    public PlayerScore PlayerScore;
    public AndroidPlayStoreIntegration AndroidPlayStoreIntegration;

    public GameObject CustomerPrefab;
    public GameObject HoboPrefab;
    /// <summary>
    /// Cake, Coffee, Breakfast and Donut: a food's index here is the food desire it satisfies, the
    /// order of ThoughtBubbleController._foodImages.
    /// </summary>
    public GameObject[] FoodItems;

    public float CustomerSpawnInterval = 15f;
    public float HoboSpawnInterval = 20f;
    public float ServedReward = 2.5f;

    #endregion

    private bool _gameStarted;
    private bool _gamePaused;
    private bool _gameOver;
    private int _gameSpeed = 1;
    private float _customerTimer;
    private float _hoboTimer;

    void Start()
    {
        PlayerScore = new PlayerScore();
        AndroidPlayStoreIntegration = new AndroidPlayStoreIntegration();
        SoundEnabled = PlayerPrefs.GetInt("SoundEnabled", 1) == 1;
        if (SoundEnabled)
        {
            BackgroundSound.Play();
        }
    }

    void Update()
    {
        if (!GetGamePauseState())
        {
            return;
        }

        // The customer timer starts at 0, so the first customer comes at once.
        _customerTimer -= Time.deltaTime;
        if (_customerTimer <= 0)
        {
            _customerTimer = CustomerSpawnInterval;
            Spawn(CustomerPrefab, "CustomerSpawnPoint");
        }

        _hoboTimer += Time.deltaTime;
        if (_hoboTimer >= HoboSpawnInterval)
        {
            _hoboTimer = 0;
            // The hobo looks at its end position in its first Update, so it is set at once.
            Spawn(HoboPrefab, "HoboStart").GetComponent<HoboController>().SetEndPosition(GamePosition("HoboEnd"));
        }
    }

    #region Game State

    /// <summary>
    /// True only while the game runs: started, not paused and not over.
    /// </summary>
    public bool GetGamePauseState()
    {
        return _gameStarted && !_gamePaused && !_gameOver;
    }

    public bool GetGameOverState()
    {
        return _gameOver;
    }

    public int GetCurrentGameSpeed()
    {
        return _gameSpeed;
    }

    public void StartGame()
    {
        _gameStarted = true;
        _gamePaused = false;
    }

    public void TogglePauseGame()
    {
        _gamePaused = !_gamePaused;
    }

    /// <summary>
    /// Switches between speed 1 and 2 and hands the new speed to every customer.
    /// </summary>
    public void AdjustGameSpeed()
    {
        _gameSpeed = _gameSpeed == 1 ? 2 : 1;
        foreach (var customer in FindObjectsOfType<CustomerController>())
        {
            customer.AdjustMoveForwardSpeed(_gameSpeed);
        }
    }

    public void EndGame(string reason)
    {
        // Two customers can pass the line in one frame; the game over screen toggles, so it only
        // ends once.
        if (_gameOver)
        {
            return;
        }
        _gameOver = true;
        DebugHandler.Instance.Log("Game over: " + reason);
        FindObjectOfType<MenuController>().ToggleGameOver(reason);
    }

    public void RestartGame()
    {
        foreach (var customer in FindObjectsOfType<CustomerController>())
        {
            Destroy(customer.gameObject);
        }
        foreach (var hobo in FindObjectsOfType<HoboController>())
        {
            Destroy(hobo.gameObject);
        }
        PlayerScore.ResetScore();
        _gameSpeed = 1;
        FindObjectOfType<MenuController>().ResetGameSpeed();
        FindObjectOfType<DoorController>().ResetCount();
        _customerTimer = 0;
        _hoboTimer = 0;
        _gameOver = false;
        StartGame();
    }

    #endregion

    #region Serving

    public Vector3 GetServerPosition()
    {
        return GamePosition("ServerPosition").position;
    }

    /// <summary>
    /// Hands the item to the first unserved customer that wants it and scores the serve. Food that
    /// nobody wants is thrown away.
    /// </summary>
    public void DispenseNewItem(Vector3 position, GameObject item)
    {
        var food = Instantiate(item);
        food.transform.position = position;
        var desire = Array.IndexOf(FoodItems, item);
        var customer = FindObjectsOfType<CustomerController>().FirstOrDefault(c => !c.Served && c.GetFoodDesire() == desire);
        if (customer == null)
        {
            Destroy(food);
            return;
        }

        // The food leaves with the customer.
        food.transform.SetParent(customer.transform);
        customer.CustomerServed(food);
        PlayerScore.AddScore(ServedReward);
        GameObject.FindGameObjectWithTag("ScoreText").GetComponent<Text>().text = string.Format("{0:C2}", PlayerScore.GetScore());
    }

    #endregion

    private Transform GamePosition(string name)
    {
        return GameObject.Find("GamePositions").transform.FindChild(name);
    }

    private GameObject Spawn(GameObject prefab, string position)
    {
        var spawned = Instantiate(prefab);
        spawned.transform.position = GamePosition(position).position;
        return spawned;
    }
}
