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
            var sp = GameController.GetServerPosition();
            // Names are compared case-sensitively. Any string other than these three, including a
            // misspelling, dispenses a Donut.
            if (type == "Cake")
            {
                GameController.DispenseNewItem(sp, Cake);
            }
            else if (type == "Coffee")
            {
                GameController.DispenseNewItem(sp, Coffee);
            }
            else if (type == "Breakfast")
            {
                GameController.DispenseNewItem(sp, Breakfast);
            }
            else
            { 
                GameController.DispenseNewItem(sp, Donut);
            }
        }
    }
}
