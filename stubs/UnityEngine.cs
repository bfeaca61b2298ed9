// Stand-in for the game engine's API: only what the mod calls.
namespace UnityEngine
{
    public class Texture2D { }
}
