using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Level object id that is the same on every client, so network messages can name the object.
/// </summary>
public class NetworkIdentity : MonoBehaviour
{
    private static readonly Dictionary<int, NetworkIdentity> s_Identities = new Dictionary<int, NetworkIdentity>();

    public int Id;

    public static T GetByNetworkIdentity<T>(int id) where T : Component
    {
        NetworkIdentity identity;
        return s_Identities.TryGetValue(id, out identity) && identity ? identity.GetComponent<T>() : null;
    }

    void Awake()
    {
        s_Identities[Id] = this;
    }

    void OnDestroy()
    {
        NetworkIdentity identity;
        if (s_Identities.TryGetValue(Id, out identity) && identity == this)
        {
            s_Identities.Remove(Id);
        }
    }
}
