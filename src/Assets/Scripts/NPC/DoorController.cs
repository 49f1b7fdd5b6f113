/*
 * Opens and closes a door through its Animator's "isOpen" flag, counting colliders that enter and
 * leave its trigger; Update opens it whenever the count is non-zero, and ResetCount zeroes it.
 */
using UnityEngine;

namespace Assets.Scripts.NPC
{
    public class DoorController : MonoBehaviour
    {
        private int _countCustomers;
        public void Update()
        {
            // Any collider is counted, so the door stays open until each one that entered has left
            // or ResetCount runs.
            if (_countCustomers == 0)
            {
                GetComponent<Animator>().SetBool("isOpen", false);
            }
            else
            {
                GetComponent<Animator>().SetBool("isOpen", true);
            }
        }

        public void ResetCount()
        {
            _countCustomers = 0;
        }
        public void OnTriggerEnter(Collider col)
        {
            _countCustomers++;
        }

        public void OnTriggerExit(Collider col)
        {
            _countCustomers--;
        }
    }

}
