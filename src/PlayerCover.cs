/*
 * Marks a player cover spot with its weapon system and camera offsets.
 */
using UnityEngine;

public class PlayerCover : MonoBehaviour
{
	public Transform PlayerCoverTransform;
	public BaseWeaponSystem WeaponSystem;
	public Vector3 CamLocalOffset;
	public Vector3 CamLocalRotation;
}
