/*
 * Centralizes layer names, their single-bit masks and their layer indices, and ORs the masks into
 * target sets for AI, player shots, impulses and ground casts. Masks and indices are computed once
 * through LayerMask.NameToLayer, when the static class is first used. An enum selects a mask
 * through GetLayerMask.
 */
using UnityEngine;

public static class Layers
{
    // Layers
    public const string PlayerLayer = "Player";
    public const string CharacterLayer = "Character";
    public const string EnviromentLayer = "Environment";
    public const string DefaultLayer = "Default";
    public const string HitBoxLayer = "HitBox";
    public const string PlayerHitBoxLayer = "PlayerHitBox";
    public const string TransportLayer = "Transport";
    public const string AimHelperLayer = "AimHelper";
    public const string RagdollLayer = "Ragdoll";

    // Layer masks
    public static readonly int PlayerLayerMask = (1 << LayerMask.NameToLayer(Layers.PlayerLayer));
    public static readonly int CharacterLayerMask = (1 << LayerMask.NameToLayer(Layers.CharacterLayer));
    public static readonly int EnviromentLayerMask = (1 << LayerMask.NameToLayer(Layers.EnviromentLayer));
    public static readonly int DefaultLayerMask = (1 << LayerMask.NameToLayer(Layers.DefaultLayer));
    public static readonly int HitBoxLayerMask = (1 << LayerMask.NameToLayer(Layers.HitBoxLayer));
    public static readonly int PlayerHitBoxLayerMask = (1 << LayerMask.NameToLayer(Layers.PlayerHitBoxLayer));
    public static readonly int TransportLayerMask = (1 << LayerMask.NameToLayer(Layers.TransportLayer));
    public static readonly int AimHelperLayerMask = (1 << LayerMask.NameToLayer(Layers.AimHelperLayer));
    public static readonly int RagdollLayerMask = (1 << LayerMask.NameToLayer(Layers.RagdollLayer));

    // Layer ids
    public static readonly int CharacterObjectLayer = LayerMask.NameToLayer(Layers.CharacterLayer);
    public static readonly int EnviromentObjectLayer = LayerMask.NameToLayer(Layers.EnviromentLayer);
    public static readonly int DefaultObjectLayer = LayerMask.NameToLayer(Layers.DefaultLayer);
    public static readonly int HitBoxObjectLayer = LayerMask.NameToLayer(Layers.HitBoxLayer);
    public static readonly int PlayerHitBoxObjectLayer = LayerMask.NameToLayer(Layers.PlayerHitBoxLayer);
    public static readonly int TransportObjectLayer = LayerMask.NameToLayer(Layers.TransportLayer);



    /// <summary>
    /// Each of these properties rebuilds the OR on every read. The enemy set includes PlayerHitBox,
    /// which the ally and player sets leave out.
    /// </summary>
    public static int AIEnemyTargetsMask
    {
        get
        {
            return DefaultLayerMask | HitBoxLayerMask | EnviromentLayerMask | TransportLayerMask | PlayerHitBoxLayerMask;
        }
    }

    public static int AIAllyTargetsMask
    {
        get
        {
            return DefaultLayerMask | HitBoxLayerMask | EnviromentLayerMask | TransportLayerMask;
        }
    }

    public static int PlayerTargetsMask
    {
        get
        {
            return DefaultLayerMask | HitBoxLayerMask | EnviromentLayerMask | TransportLayerMask;
        }
    }

    public static int PlayerImpulseTargetsMask
    {
        get
        {
            return HitBoxLayerMask | TransportLayerMask;
        }
    }

    /// <summary>
    /// Ground checks use only the solid layers and skip the hit boxes and characters.
    /// </summary>
    public static int GroundCastMask
    {
        get
        {
            return DefaultLayerMask | EnviromentLayerMask | TransportLayerMask;
        }
    }

	/// <summary>
	/// The enum values are ordinals for GetLayerMask, not Unity layer indices.
	/// </summary>
	public enum LayersTypes
	{
		Player = 0,
		Character = 1,
		Environment = 2, // Also for ground etc
		Default = 3,
		HitBox = 4,
		PlayerHitBox = 5,
		Transport = 6,
		AimHelper = 7,
        Ragdoll = 8
	}

	public static int GetLayerMask(LayersTypes type)
	{
		switch(type)
		{
		case LayersTypes.Player: return PlayerLayerMask;
		case LayersTypes.Character: return CharacterLayerMask;
		case LayersTypes.Environment: return EnviromentLayerMask;
		case LayersTypes.Default: return DefaultLayerMask;
		case LayersTypes.HitBox: return HitBoxLayerMask;
		case LayersTypes.PlayerHitBox: return PlayerHitBoxLayerMask;
		case LayersTypes.Transport: return TransportLayerMask;
		case LayersTypes.AimHelper: return AimHelperLayerMask;
            case LayersTypes.Ragdoll: return RagdollLayerMask;
		// Any value outside the named cases, such as a cast integer, falls back to the Default
		// mask.
		default: return DefaultLayerMask;
		}
	}



	
}
