using UnityEngine;

/// <summary>
/// Collider on the AimHelper layer around a character; the player's aim ray finds the character
/// through it.
/// </summary>
public class AimHelper : MonoBehaviour
{
    public BaseCharacterController OwnerCharacterController { get; private set; }

    void Awake()
    {
        OwnerCharacterController = GetComponentInParent<BaseCharacterController>();
    }
}
