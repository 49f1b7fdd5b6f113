/*
 * Drives a customer NPC through its lifecycle. Start picks one of three lanes, looks up lane
 * points under "GamePositions", and sends the NavMeshAgent to the lane start. Update then moves it
 * along the lane toward the lane end, ends the game if it passes x 4.5 unserved, and destroys it
 * near the destroy point once served. CustomerServed, called from outside with the food item,
 * despawns the thought bubble and hands movement to NPCMovement. ThoughtBubbleController sets the
 * food desire through SetFoodDesire.
 */
using System;
using System.Collections;
using UnityEngine;

public class CustomerController : MonoBehaviour
{
    private GameObject _customerChannelTopStart;
    private GameObject _customerChannelMiddleStart;
    private GameObject _customerChannelBottomStart;
    private GameObject _customerChannelTopEnd;
    private GameObject _customerChannelMiddleEnd;
    private GameObject _customerChannelBottomEnd;
    private GameObject _customerDestroyPoint;

    /// <summary>
    /// Lane index 0, 1 or 2, for top, middle and bottom.
    /// </summary>
    private int _customerChannel;
    /// <summary>
    /// -1 means no desire yet; ThoughtBubbleController only gives a bubble to customers still at
    /// -1.
    /// </summary>
    private int foodDesire = -1;

    private GameObject _thoughtBubble;
    private GameController _gameController;
    private NPCMovement _movementHandler;

    private GameObject _foodItem;

    /// <summary>
    /// False while walking to the lane start, true once sent toward the lane end.
    /// </summary>
    private bool _inchannel;
    public bool Served;
    private bool _inServedDelay;

    #region Accesibility Methods

    public int GetFoodDesire()
    {
        return foodDesire;
    }

    public int GetCustomerChannel()
    {
        return _customerChannel;
    }

    public void SetFoodDesire(int food, GameObject thoughtBubble)
    {
        foodDesire = food;
        _thoughtBubble = thoughtBubble;
    }

    #endregion

    // Use this for initialization
    void Start()
    {
        _gameController = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<GameController>();
        // Reseeds Unity's shared generator from the clock ticks cast to int, which also affects
        // later Random.Range calls such as the food desire choice.
        UnityEngine.Random.seed = (int)System.DateTime.Now.Ticks;
        // The integer Range excludes 3, giving 0 to 2, matching SetCustomerChannel's cases.
        _customerChannel = UnityEngine.Random.Range(0, 3);
        Served = false;

        // Each lookup uses a fixed child name; if the child is missing, reading .gameObject
        // throws.
        _customerChannelTopStart = GameObject.Find("GamePositions").transform.FindChild("CustomerChannelTop_Start").gameObject;
        _customerChannelMiddleStart = GameObject.Find("GamePositions").transform.FindChild("CustomerChannelMiddle_Start").gameObject;
        _customerChannelBottomStart = GameObject.Find("GamePositions").transform.FindChild("CustomerChannelBottom_Start").gameObject;

        _customerChannelTopEnd = GameObject.Find("GamePositions").transform.FindChild("CustomerChannelTop_End").gameObject;
        _customerChannelMiddleEnd = GameObject.Find("GamePositions").transform.FindChild("CustomerChannelMiddle_End").gameObject;
        _customerChannelBottomEnd = GameObject.Find("GamePositions").transform.FindChild("CustomerChannelBottom_End").gameObject;

        _customerDestroyPoint = GameObject.Find("GamePositions").transform.FindChild("CustomerDestroyPoint").gameObject;
        // The customer first walks to its lane's start; Update then sends it along the lane.
        SetCustomerChannel("start");

        // Must come before AdjustMoveForwardSpeed, which calls SetSpeed on this handler.
        _movementHandler = GetComponent<NPCMovement>();
        _movementHandler.StartMovement();
        AdjustMoveForwardSpeed();
        GetComponent<Animator>().SetBool("Customer", true);
    }

    void LateUpdate()
    {
        // The bubble turns to face the camera only while movement is running.
        if (!_movementHandler.GetMovementPauseState())
        {
            if (_thoughtBubble != null)
            {
                _thoughtBubble.transform.LookAt(Camera.main.transform.position);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // When GetGamePauseState returns true the customer moves; when it returns false the
        // customer is stopped and its Animator is set to "Paused".
        if (_gameController.GetGamePauseState())
        {
            if (!_movementHandler.GetMovementPauseState())
            {
                if (!_inchannel)
                {
                    // Arrival at the lane start (within 0.2) sends the customer toward the lane
                    // end at the slower lane speed.
                    if (GetComponent<NavMeshAgent>().remainingDistance <= 0.2f)
                    {
                        SetCustomerChannel("end");
                        _inchannel = true;
                        _movementHandler.SetSpeed(Channelmovespeedfwd);
                    }
                }
                else
                {
                    if (!Served)
                    {
                        // An unserved customer reaching x 4.5 ends the game and is removed.
                        if (transform.position.x >= 4.5f)
                        {
                            _gameController.EndGame("Customer wasn't served");
                            Destroy(this.gameObject);
                        }
                    }
                    else
                    {
                        // After CustomerServed, the destination is the destroy point, so the
                        // customer is removed once within 1.5 of it.
                        if (GetComponent<NavMeshAgent>().remainingDistance <= 1.5)
                        {
                            Destroy(this.gameObject);
                        }
                    }
                }
            }
            else
            {
                // The game is running again, so movement and animation resume.
                _movementHandler.StartMovement();
                GetComponent<Animator>().SetBool("Paused", false);
            }
        }
        else
        {
            _movementHandler.StopMovement();
            GetComponent<Animator>().SetBool("Paused", true);
        }
    }

    /// <summary>
    /// Positions other than "start" or "end", and lanes outside 0 to 2, leave the destination
    /// unchanged.
    /// </summary>
    void SetCustomerChannel(string position)
    {
        switch (position)
        {
            case "start":
                switch (_customerChannel)
                {
                    case 0:
                        GetComponent<NavMeshAgent>().SetDestination(_customerChannelTopStart.transform.position);
                        break;
                    case 1:
                        GetComponent<NavMeshAgent>().SetDestination(_customerChannelMiddleStart.transform.position);
                        break;
                    case 2:
                        GetComponent<NavMeshAgent>().SetDestination(_customerChannelBottomStart.transform.position);
                        break;
                }
                break;
            case "end":
                switch (_customerChannel)
                {
                    case 0:
                        GetComponent<NavMeshAgent>().SetDestination(_customerChannelTopEnd.transform.position);
                        break;
                    case 1:
                        GetComponent<NavMeshAgent>().SetDestination(_customerChannelMiddleEnd.transform.position);
                        break;
                    case 2:
                        GetComponent<NavMeshAgent>().SetDestination(_customerChannelBottomEnd.transform.position);
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// _thoughtBubble must already be set by SetFoodDesire, or DespawnThoughtBubble throws. Setting
    /// Served first switches Update to the destroy-distance check.
    /// </summary>
    public void CustomerServed(GameObject foodItem)
    {
        Served = true;
        DespawnThoughtBubble();
        _foodItem = foodItem;
        _movementHandler.CustomerServedMovement(_customerDestroyPoint.transform.position);
        StartCoroutine(PauseCustomer());
    }

    IEnumerator PauseCustomer()
    {
        yield return new WaitForSeconds(2f);
        _inServedDelay = true;
    }

    public void AdjustMoveForwardSpeed()
    {
        AdjustMoveForwardSpeed(_gameController.GetCurrentGameSpeed());
    }

    /// <summary>
    /// Level 1 gives 0.125 and level 2 gives 0.5. Any other level keeps the current
    /// Channelmovespeedfwd, but it is still reapplied; for example, before any change, level 3
    /// reapplies 0.1.
    /// </summary>
    public void AdjustMoveForwardSpeed(int speedLevel)
    {
        switch (speedLevel)
        {
            case 1:
                Channelmovespeedfwd = 0.125f;
                break;
            case 2:
                Channelmovespeedfwd = 0.5f;
                break;
        }

        _movementHandler.SetSpeed(Channelmovespeedfwd);
    }

    /// <summary>
    /// Stays 0.1 until a speed level of 1 or 2 is applied.
    /// </summary>
    public float Channelmovespeedfwd = 0.1f;
    public float Channelmovespeedback = 1.0f;

    /// <summary>
    /// Only sets the bubble's "Despawn" animation flag; the bubble object itself is not destroyed
    /// here.
    /// </summary>
    public void DespawnThoughtBubble()
    {
        _thoughtBubble.GetComponentInChildren<Animator>().SetBool("Despawn", true);
    }
}
