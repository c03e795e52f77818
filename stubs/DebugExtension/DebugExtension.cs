// Stand-in for the DebugExtension plug-in: its two drawing calls, which draw nothing.
using UnityEngine;

public static class DebugExtension
{
    public static void DebugWireSphere(Vector3 position, Color color, float radius, float duration, bool depthTest)
    {
    }

    public static void DrawArrow(Vector3 position, Vector3 direction, Color color)
    {
    }
}
