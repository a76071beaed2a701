// Stand-in for the Unity engine: placeholder until the engine is written.
namespace UnityEngine { }
