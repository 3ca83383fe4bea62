/*
 * Indexes every weapon prefab and projectile prefab under their Resources folders, keyed by
 * integer asset name. PlayerController uses one template id to pick both the held weapon and the
 * projectile it fires. Each weapon id therefore needs a projectile asset with the same number, or
 * the lookup throws.
 */
using System.Collections.Generic;
using UnityEngine;

namespace World.Graphics {
    public class WeaponResources
    {
        private const string WeaponsFolder = "Weapons/Weapons/";
        private const string ProjectilesFolder = "Weapons/Projectiles/";
        public readonly  Dictionary<int, GameObject> Weapons = new();
        public readonly  Dictionary<int, GameObject> Projectiles = new();

        public WeaponResources()
        {
            var weapons = Resources.LoadAll<GameObject>(WeaponsFolder);
            foreach (var weapon in weapons)
            {
                var id = int.Parse(weapon.name);
                Weapons.Add(id, weapon);
            }

            var projectiles = Resources.LoadAll<GameObject>(ProjectilesFolder);
            foreach (var proj in projectiles)
            {
                var id = int.Parse(proj.name);
                Projectiles.Add(id, proj);
            }
        }
    }
}
