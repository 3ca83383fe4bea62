/*
 * Shows health as a row of hearts. Start creates MaxHealth hidden heart objects laid out left to
 * right, and SetHealth shows the first health of them. Any value of 30 or more shows all hearts,
 * and zero or less shows none.
 */
using UnityEngine;

namespace World.Livings.Players
{
    public class LifeContainerController : MonoBehaviour
    {
        public GameObject heart;
        private const int MaxHealth = 30;
        private readonly GameObject[] _children = new GameObject[MaxHealth];
        private const int FirstXPos = -215;
        private const int XOffset = 55;

        private void Start()
        {
            // Instantiate Health Props
            for (var i = 0; i < MaxHealth; i++)
            {
                var child = Instantiate(heart, transform);
                // Hearts start at x -215 and step by 55, so the last one (index 29) sits at 1380.
                child.transform.localPosition = new Vector3(FirstXPos + (XOffset * i), 0, 0);
                child.SetActive(false);
                _children[i] = child;
            }
        }

        public void SetHealth(int health)
        {
            for (var i = 0; i < MaxHealth; i++) {
                _children[i].SetActive(i < health);
            }
        }
    }
}
