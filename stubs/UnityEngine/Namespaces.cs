// Part of the stand-in for the Unity engine: the game imports UnityEngine.UI and UnityEngine.Assertions without using
// anything in them; these markers only make the namespaces exist.
namespace UnityEngine.UI
{
	internal static class NamespaceMarker
	{
	}
}

namespace UnityEngine.Assertions
{
	internal static class NamespaceMarker
	{
	}
}
