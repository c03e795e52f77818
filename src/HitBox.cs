/*
 * Handles weapon hits on one body part: GetDamage tags the hit with BodyPart, forwards it to
 * GetDamageAction and, with HitFeedback on, adds weight velocity and picks a recoil rotation that
 * LateUpdate blends toward each frame. Awake finds the owners and turns feedback off when there is
 * no character owner.
 */
using System;
using UnityEngine;

public class HitBox : MonoBehaviour {
	[HideInInspector]
	public Quaternion HitRotation;
	[HideInInspector]
	public float HitWeight;
	[HideInInspector]
	public float HitWeightVelocity;
	private Transform m_Transform;
	public bool HitFeedback;
	public Color ColorOverrider = Color.white;
	public float HitFeedbackClampMax = 0.5f;
	public BodyPart BodyPart;
	public Action<WeaponHitInfo> GetDamageAction;
	public Transform transform {
		get { return m_Transform ?? (m_Transform = base.transform); }
	}

	public BaseCharacterController OwnerCharacterController { get; private set; }
	public DestructibleObjScript OwnerDestructibleObject { get; private set; }
	public IMarkerComponent MarkerComponent { get; private set; }
	public bool HasCharacterOwner {
		get { return OwnerCharacterController != null; }
	}

	public void GetDamage(WeaponHitInfo hitInfo) {
		hitInfo.BodyPart = this.BodyPart;
		if (this.GetDamageAction != null) {
			this.GetDamageAction(hitInfo);
		}
		if (HitFeedback && hitInfo.HitBox != null) {
			// Each hit adds 2 to the velocity and LateUpdate drains 30 per second, so HitWeight
			// rises briefly and then falls back to zero.
			HitWeightVelocity = HitWeightVelocity + 2f;
			// Points away from the hit direction, plus random jitter up to 0.5 and one unit up or
			// down by the sign of the direction's y.
			this.HitRotation = Quaternion.LookRotation((UnityEngine.Random.insideUnitSphere * 0.5f - hitInfo.Direction + new Vector3(0f, Mathf.Sign(hitInfo.Direction.y), 0f)).normalized);
		}
	}

	void Awake() {
		this.OwnerDestructibleObject = GetComponentInParent<DestructibleObjScript>();
		this.OwnerCharacterController = GetComponentInParent<BaseCharacterController>();
		if (this.OwnerCharacterController == null) {
			HitFeedback = false;
		}
		FindMarkerComponent();
	}

	public void LateUpdate() {
		if (this.HitFeedback && this.OwnerCharacterController.CharacteristicsController.InvuriableState == InvuriableStateType.REGULAR) {
			if (!EqualUtils.QuaternionEquals.EqualDot(this.HitRotation, transform.rotation, 0.0001f) && this.HitWeight > 0.01f) {
				this.transform.rotation = Quaternion.Lerp(this.transform.rotation, this.HitRotation, this.HitWeight);
			}
			this.HitWeight = Mathf.Clamp(this.HitWeight + Time.deltaTime * HitWeightVelocity, 0f, HitFeedbackClampMax);
			this.HitWeightVelocity = Mathf.Clamp(this.HitWeightVelocity - Time.deltaTime * 30f, -10f, 10f);
			// Clears leftover negative velocity once the weight bottoms out, so the next hit
			// starts rising at once.
			if (this.HitWeight < float.Epsilon) {
				this.HitWeightVelocity = 0f;
			}
		}
	}

	public void FindMarkerComponent() {
		MarkerComponent = GetComponent<IMarkerComponent>();
		// Casting to UnityEngine.Object uses Unity's null check, which also treats destroyed
		// components as null.
		if ((UnityEngine.Object)MarkerComponent == null) {
			MarkerComponent = GetComponentInParent<IMarkerComponent>();
		}
	}

	public void SetMarkerComponent(IMarkerComponent markerComponent) {
		MarkerComponent = markerComponent;
	}
}
