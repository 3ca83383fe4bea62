/*
 * Loads the creature prefab named Enemy from Resources once, when an instance is constructed.
 */
using UnityEngine;

namespace World.Graphics
{
    public class CreaturesManager
    {
        private const string CreaturesFolder = "";
        private const string CreatureName = "Enemy";
        public readonly GameObject CreaturePrefab = Resources.Load<GameObject>(CreaturesFolder + CreatureName);
    }
}
