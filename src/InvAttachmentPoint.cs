using UnityEngine;

/// <summary>
/// Items are attached relative to this transform.
/// </summary>

[AddComponentMenu("NGUI/Examples/Item Attachment Point")]
public class InvAttachmentPoint : MonoBehaviour
{
	public InvBaseItem.Slot slot;

	GameObject mPrefab;
	GameObject mChild;

	/// <summary>
	/// Create a copy of the prefab and attach it to this game object.
	/// </summary>

	public GameObject Attach (GameObject prefab)
	{
		// The same prefab again keeps the existing copy.
		if (mPrefab != prefab)
		{
			mPrefab = prefab;

			// Passing null removes the current copy without creating one.
			if (mChild != null) Destroy(mChild);

			if (mPrefab != null)
			{
				Transform t = transform;
				mChild = Instantiate (mPrefab, t.position, t.rotation);
				Transform ct = mChild.transform;
				ct.parent = t;
				// Local reset seats the copy on this point at unit scale.
				ct.localPosition = Vector3.zero;
				ct.localRotation = Quaternion.identity;
				ct.localScale = Vector3.one;
			}
		}
		return mChild;
	}
}
