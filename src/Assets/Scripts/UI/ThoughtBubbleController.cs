using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    public class ThoughtBubbleController : MonoBehaviour
    {
        public GameObject ThoughtBubblePrefab;
        public Sprite[] _foodImages;

        public void OnTriggerEnter(Collider col)
        {
            //Only spawn a thought bubble for customers that don't already have a food desire.
            if (col.gameObject.tag == "Customer" &&
                col.GetComponent<CustomerController>().GetFoodDesire() == -1)
            {
                var desire = ChooseFoodDesire();
                var thought = SpawnThoughtBubble(col.gameObject, desire);
                // The customer keeps this bubble and despawns it when served.
                col.GetComponent<CustomerController>().SetFoodDesire(desire, thought);
            }
        }

        private int ChooseFoodDesire()
        {
            // The integer Range excludes 4, so desires are 0–3, one for each food the player can
            // dispense; _foodImages holds their four sprites: Cake, Coffee, Breakfast, Donut.
            return Random.Range(0, 4);
        }

        public GameObject SpawnThoughtBubble(GameObject customer, int foodDesire)
        {
            var thought = Instantiate(ThoughtBubblePrefab);
            // Setting the parent keeps the world position, so the local offset below then places
            // the bubble relative to mesh_Base.
            thought.transform.parent = customer.transform.FindChild("mesh_Base");
            thought.transform.localPosition = new Vector3(-0.477f, 4.004f, -0.583f);
            thought.transform.FindChild("BubbleImages/Food").GetComponent<Image>().sprite = _foodImages[foodDesire];
            thought.GetComponentInChildren<Animator>().SetTrigger("Spawn");

            return thought;
        }
    }
}
