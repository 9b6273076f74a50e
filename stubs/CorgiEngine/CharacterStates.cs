// Stand-in for the Corgi Engine's CharacterStates (MoreMountains.CorgiEngine), for running the game's scripts without Unity.
namespace MoreMountains.CorgiEngine
{
    public class CharacterStates
    {
        public enum MovementStates { Idle, Walking, Dangling, Gripping, Driving }

        public enum CharacterConditions { Normal }
    }
}
