// Stand-in for the FinalIK plug-in: the IK components, whose solvers keep the targets and weights they are given.
using UnityEngine;

namespace RootMotion.FinalIK
{
    [System.Serializable]
    public class IKSolver
    {
        public Vector3 IKPosition;
        public float IKPositionWeight;

        public Vector3 GetIKPosition()
        {
            return IKPosition;
        }

        public void SetIKPosition(Vector3 position)
        {
            IKPosition = position;
        }

        public void SetIKPositionWeight(float weight)
        {
            IKPositionWeight = weight;
        }
    }

    [System.Serializable]
    public class IKSolverLimb : IKSolver
    {
        public Quaternion IKRotation = Quaternion.identity;
        public float IKRotationWeight;

        public void SetIKRotation(Quaternion rotation)
        {
            IKRotation = rotation;
        }

        public void SetIKRotationWeight(float weight)
        {
            IKRotationWeight = weight;
        }
    }

    /// <summary>
    /// Unlike FinalIK, these stub components never run their solvers, so the targets and weights
    /// set on them move no bones.
    /// </summary>
    public class AimIK : MonoBehaviour
    {
        public IKSolver solver = new IKSolver();
    }

    public class LookAtIK : MonoBehaviour
    {
        public IKSolver solver = new IKSolver();
    }

    public class LimbIK : MonoBehaviour
    {
        public IKSolverLimb solver = new IKSolverLimb();
    }
}
