/*
 * Loads the local and remote player prefabs, plus every idle and walk animator controller under
 * Resources. Each controller is keyed by its asset name parsed as an integer, and players look
 * controllers up by job id. All loading happens once, in the constructor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace World.Graphics {
    public class CharacterResources
    {
        private const string IdleFolder = "Animations/Livings/Idle";
        private const string WalkFolder = "Animations/Livings/Walk";
        public readonly GameObject CharacterPrefab = Resources.Load<GameObject>("Players/Player");
        public readonly GameObject OtherCharacterPrefab = Resources.Load<GameObject>("Players/OtherPlayer");
        public readonly Dictionary<int, RuntimeAnimatorController> Idles = new();
        public readonly Dictionary<int, RuntimeAnimatorController> Walks = new();

        public CharacterResources()
        {
            LoadCharacterAnimations();
        }

        private void LoadCharacterAnimations()
        {
            var idles = Resources.LoadAll<RuntimeAnimatorController>(IdleFolder);
            foreach (var idle in idles)
            {
                // A name that is not an integer makes int.Parse throw, and two assets with the
                // same number make Add throw; either one aborts construction.
                int id = int.Parse(idle.name);
                Idles.Add(id, idle);
            }
            
            var walks = Resources.LoadAll<RuntimeAnimatorController>(WalkFolder);
            foreach (var walk in walks)
            {
                int id = int.Parse(walk.name);
                Walks.Add(id, walk);
            }
        }
    }
}
