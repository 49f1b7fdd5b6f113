/*
 * Keeps an NPC facing an end transform given by SetEndPosition. It drives the Animator's Speed_f
 * from the game's running state and destroys the NPC within 0.5 units of that end. Start also
 * turns off shadows on its skinned meshes.
 */
using UnityEngine;

public class HoboController : MonoBehaviour {

	private GameController _gameController;
	private NPCMovement _movementHandler;
	private Transform _endPosition;

	void Start() {
	    _movementHandler = GetComponent<NPCMovement>();
		_gameController = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<GameController>();

	    foreach (var skinMesh in transform.GetComponentsInChildren<SkinnedMeshRenderer>())
	    {
	        skinMesh.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
	    }
	}
	
	// Update is called once per frame
	void Update () {
        // Runs even while the game is stopped; _endPosition must already be set through
        // SetEndPosition.
        transform.LookAt(_endPosition);
	    if (_gameController.GetGamePauseState())
	    {
            // Reaching the end point removes the NPC instead of animating it further.
            if (Vector3.Distance(this.transform.position, _endPosition.position) <= 0.5f)
            {
                Destroy(this.gameObject);
            }
            else
            {
                GetComponent<Animator>().SetFloat("Speed_f", 1);
            }
	    }
	    else
	    {
            GetComponent<Animator>().SetFloat("Speed_f", 0);
	    }
	}

	public void SetEndPosition(Transform pos)
	{
        _endPosition = pos;
	}

}
