/*
 * Shows one weapon model at a time in a town character's hand. Initialize instantiates, customizes
 * and hides a model for each weapon container that has a prefab, keeping a container-to-script
 * map. SetWeapon swaps which model is visible. OnAnimatorIK pins the left hand to the current
 * weapon's target on each IK pass. Initialize must run first, because the other methods read from
 * the map.
 */
using System.Collections.Generic;
using UnityEngine;

public class TownCharacterController : MonoBehaviour
{
    public Transform WeaponParent; 

    private WeaponInfoContainer _currentSlotWeapon;
    private Animator _animator;
    /// <summary>
    /// Containers without a prefab never enter the map, so passing one to SetWeapon or
    /// CustomizationWeapon makes the indexer throw KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<WeaponInfoContainer, WeaponScript> _weaponDictionaries = new Dictionary<WeaponInfoContainer, WeaponScript>();

    public void Initialize()
    {
        _animator = GetComponent<Animator>();
        foreach (var weaponSlot in StaticData.Instance.WeaponInfoData.GetWeaponInfoContainers())
        {
            CreateWeapon(weaponSlot);
        }
        foreach (var weaponScript in _weaponDictionaries.Values)
        {
            weaponScript.gameObject.SetActive(false);
        }

    }

    private void CreateWeapon(WeaponInfoContainer weaponSlot)
    {
        if (weaponSlot.WeaponPrefab == null)
            return;

        GameObject go = Instantiate(weaponSlot.WeaponPrefab);
        go.transform.parent = WeaponParent;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        WeaponScript script = go.GetComponent<WeaponScript>();
        script.Customization(weaponSlot);
        // Add throws if the same container appears twice.
        _weaponDictionaries.Add(weaponSlot, script);
    }

    public void SetWeapon(WeaponInfoContainer weaponSlot)
    {
        // Unity's object truth test, which is false before the first SetWeapon.
        if(_currentSlotWeapon)
        {
            // Selecting the weapon already shown does nothing.
            if(_currentSlotWeapon.Equals(weaponSlot))
            {
                return;
            }
            _weaponDictionaries[_currentSlotWeapon].gameObject.SetActive(false);
        }
        _currentSlotWeapon = weaponSlot;
        _weaponDictionaries[_currentSlotWeapon].gameObject.SetActive(true);
    }

    public void CustomizationWeapon(WeaponInfoContainer weaponInfoContainer)
    {
        _weaponDictionaries[weaponInfoContainer].Customization(weaponInfoContainer);
    }

    private void OnAnimatorIK()
    {
        if (_currentSlotWeapon == null)
        {
            return;
        }

        var dd = _weaponDictionaries[_currentSlotWeapon];
        Transform target = dd.LeftHandIkTarget;
        
        // Weights of 1 make the IK target fully override the animated left-hand position and
        // rotation.
        _animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 1);
        _animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, 1);
        _animator.SetIKPosition(AvatarIKGoal.LeftHand, target.position);
        _animator.SetIKRotation(AvatarIKGoal.LeftHand, target.rotation);
    }
}
