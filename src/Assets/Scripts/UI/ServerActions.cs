/*
 * Maps an item name from the UI to one of four food prefabs and asks GameController to dispense
 * that prefab at the position GameController reports for the server.
 */
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class ServerActions : MonoBehaviour
    {
        public GameController GameController;
        public GameObject Cake;
        public GameObject Coffee;
        public GameObject Breakfast;
        public GameObject Donut;


        public void DispenseItem(string type)
        {
            var serverPosition = GameController.GetServerPosition();
            // The comparisons are exact and case-sensitive.
            if (type == "Cake")
            {
                GameController.DispenseNewItem(serverPosition, Cake);
            }
            else if (type == "Coffee")
            {
                GameController.DispenseNewItem(serverPosition, Coffee);
            }
            else if (type == "Breakfast")
            {
                GameController.DispenseNewItem(serverPosition, Breakfast);
            }
            else
            { 
                GameController.DispenseNewItem(serverPosition, Donut);
            }
        }
    }
}
