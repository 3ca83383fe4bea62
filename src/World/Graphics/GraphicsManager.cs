/*
 * Groups the weapon, character and creature loaders, and each loads its assets from Resources when
 * constructed. Core creates the single instance during Init.
 */
namespace World.Graphics
{
    public class GraphicsManager
    {
        public readonly CharacterResources Characters;
        public readonly WeaponResources Weapons;
        public readonly CreaturesManager Creatures;

        public GraphicsManager()
        {
            Weapons = new WeaponResources();
            Characters = new CharacterResources();
            Creatures = new CreaturesManager();
        }
    }
}
