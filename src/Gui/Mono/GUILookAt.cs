/*
 * Turns this object about the z axis so that its local right axis points at Target. In edit mode
 * this happens every frame; in play mode it happens only when UpdateLook is called.
 */
using UnityEngine;

namespace Gui.Mono
{
    [ExecuteInEditMode]
    public class GUILookAt : MonoBehaviour
    {
        public Transform Target;

        private void Update()
        {
            if (!Application.isPlaying)
            {
                UpdateLook();
            }
        }

        public void UpdateLook()
        {
            if (Target == null)
            {
                return;
            }

            var dir = Target.position - transform.position;
            // Vector3.Angle is unsigned, 0 to 180. Mirroring it when the target is below gives a
            // full 0 to 360 turn. For example, a target straight down gives 90, which becomes 270.
            var angle = Vector3.Angle(dir, Vector3.right);
            if (dir.y < 0)
            {
                angle = 360 - angle;
            }
            Vector3 newRotation = new Vector3(0, 0, angle);
            transform.rotation = Quaternion.Euler(newRotation);
        }
    }
}
