/*
 * Base for anything a screen marker can follow. Subclasses supply health, position and marker
 * type, while GetBounds gives the world bounds of the object's mesh renderers, which are used to
 * size the corner frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class IMarkerComponent : MonoBehaviour
{
    protected Bounds[] Boundses;

    public bool DrawCorners;
    public bool Enabled = true;

    private List<Renderer> _rendererList;

    public abstract float GetHealthFactor();
    public abstract Vector3 GetShowPosition();
    public abstract MarkerType GetMarkerType();

    public virtual Bounds[] GetBounds()
    {
        // Renderers, including inactive children, are collected once, and bounds are recomputed on
        // every call so moving meshes are tracked.
        if (_rendererList == null)
        {
            _rendererList = new List<Renderer>();
            _rendererList = GetComponentsInChildren<Renderer>(true).Where(render=>render is MeshRenderer || render is SkinnedMeshRenderer).ToList();
        }
        Boundses = _rendererList.Select(render=>render.bounds).ToArray();
        return Boundses;
    }
}
