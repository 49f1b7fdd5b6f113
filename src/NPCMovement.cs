/*
 * Wraps the NavMeshAgent and Animator so speed, pause and resume stay in step. The served sequence
 * stops the NPC, faces one marker, and after two seconds faces another and resumes toward the
 * destroy point.
 */
using System.Collections;
using UnityEngine;

public class NPCMovement : MonoBehaviour
{
    private bool movementPaused;
    private float _moveSpeed;

    /// <summary>
    /// Stores the speed so StartMovement can restore the same animation speed after a stop.
    /// </summary>
    public void SetSpeed(float speed)
    {
        _moveSpeed = speed;
        GetComponent<NavMeshAgent>().speed = _moveSpeed;
        GetComponent<Animator>().SetFloat("Speed_f", _moveSpeed);
    }

    public bool GetMovementPauseState()
    {
        return movementPaused;
    }

    public void StopMovement()
    {
        GetComponent<Animator>().SetFloat("Speed_f", 0);
        GetComponent<NavMeshAgent>().Stop();
        movementPaused = true;
    }

    public void StartMovement()
    {
        movementPaused = false;
        // Uses the last speed from SetSpeed, which is 0 if SetSpeed has never been called.
        GetComponent<Animator>().SetFloat("Speed_f", _moveSpeed);
        GetComponent<NavMeshAgent>().Resume();
    }

    /// <summary>
    /// The destination is set before stopping, so resuming later heads for the destroy point.
    /// </summary>
    public void CustomerServedMovement(Vector3 destroyPoint)
    {
        GetComponent<NavMeshAgent>().SetDestination(destroyPoint);
        NavMeshPath npath = new NavMeshPath();
        GetComponent<NavMeshAgent>().CalculatePath(transform.position, npath);
        StopMovement();
        gameObject.transform.LookAt(GameObject.Find("GamePositions").transform.FindChild("ServedLookAt"));
        StartCoroutine(CustomerServed());
    }

    /// <summary>
    /// Plays the "Smoke" trigger, waits two seconds, then faces "ServedExitFocus" and resumes.
    /// </summary>
    IEnumerator CustomerServed()
    {
        GetComponent<Animator>().SetTrigger("Smoke");
        yield return new WaitForSeconds(2f);
        gameObject.transform.LookAt(GameObject.Find("GamePositions").transform.FindChild("ServedExitFocus"));
        StartMovement();
    }
}
