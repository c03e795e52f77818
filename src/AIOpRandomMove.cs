/*
 * Wanders a flying character between random points in a parallelogram spanned by three corners,
 * always returning Succeded, so each Invoke is one step rather than a wait. The first move goes to
 * the centre, 4 units above the higher of baseY and the ground. Later moves pick random points 2
 * to 3 units above that height and reject any whose straight path is blocked or whose height
 * differs from baseY by more than 4, retrying after 1 to 2 seconds.
 */
using UnityEngine;

public class AIOpRandomMove : IAIOperation
{
    public ICharacterMovementSystem MovementSystem;
    private Vector2 m_leftDownCorner;
    private Vector2 m_rightDownCorner;
    private Vector2 m_righUpCorner;

    private float m_BaseY;

    private bool m_FirstMoveDone;
    private float m_ChangePositionTime;

    public AIOpRandomMove(Vector2 leftDownCorner, Vector2 rightDownCorner, Vector2 righUpCorner, float baseY)
    {
        m_leftDownCorner = leftDownCorner;
        m_rightDownCorner = rightDownCorner;
        m_righUpCorner = righUpCorner;
        m_BaseY = baseY;

        m_ChangePositionTime = 0;
        m_FirstMoveDone = false;
    }

    public override void Initialize()
    {
        MovementSystem = Context.Subject.MovementSystem;
    }

    public override AIOpStatus Invoke()
    {
        // Nothing is done while a move is under way or the character is panicking.
        if (MovementSystem.MoveState == MoveStateEnum.Moving || Context.Subject.RuntimeStates.IsPanic)
            return AIOpStatus.Succeded;

        // On arrival the character is marked as in the deploy zone, stopped, and given a 1 to 2
        // second pause before the next move.
        if (Context.Subject.MovementSystem.MoveState == MoveStateEnum.Finished)
        {
            Context.Subject.RuntimeStates.InDeployZone = true;
            m_ChangePositionTime = Time.time + 1 + Random.value;
            Context.Subject.MovementSystem.StopMoving(true);
            return AIOpStatus.Succeded;
        }

        if (Time.time > m_ChangePositionTime)
        {
            if (m_FirstMoveDone)
            {
                // p = leftDown + a * (rightDown - leftDown) + b * (rightUp - rightDown) with
                // random a and b in 0..1; a = b = 0.5 gives the centre used by the first move.
                Vector2 p1 = m_leftDownCorner + (m_rightDownCorner - m_leftDownCorner) * Random.value;
                Vector2 p2 = (m_righUpCorner - m_rightDownCorner) * Random.value;
                Vector2 p = p1 + p2;

                Vector3 m_Destination = new Vector3(p.x, 0, p.y);
                float height = 2 + Random.value;

                RaycastHit hitInfo;
                // Ground is found by casting down from height 100; with no hit, baseY alone sets
                // the height.
                if (Physics.Raycast(new Ray(new Vector3(p.x, 100, p.y), Vector3.down), out hitInfo, float.PositiveInfinity, Layers.GroundCastMask))
                {
                    m_Destination.y = Mathf.Max(m_BaseY, hitInfo.point.y) + height;
                }
                else m_Destination.y = m_BaseY + height; // a story
                
                Vector3 charPos = Context.Subject.transform.position;
                Vector3 dir = m_Destination - charPos;
                float checkDistance = dir.magnitude;
                // Rays run from the character and from 1 unit below it toward the destination, so
                // a blocked line through either the body or the feet rejects the point.
                bool hitFront = Physics.Raycast(new Ray(charPos, dir), checkDistance, Layers.GroundCastMask);
                bool hitBottom = Physics.Raycast(new Ray(charPos + Vector3.down, dir), checkDistance, Layers.GroundCastMask);
                // E.g. ground 1.5 above baseY plus height 2.8 puts the destination 4.3 above
                // baseY, so the point is rejected.
                bool heightDelta = Mathf.Abs(m_BaseY - m_Destination.y) > 4;
                if (hitFront || hitBottom || heightDelta)
                    m_ChangePositionTime = Time.time + 1 + Random.value;
                else
                    Context.Subject.MovementSystem.RunToPoint(m_Destination, 1.0f);
            }
            else
            {
                // Fixed factors of 0.5 place the first destination at the parallelogram's centre.
                Vector2 p1 = m_leftDownCorner + (m_rightDownCorner - m_leftDownCorner) * 0.5f;
                Vector2 p2 = (m_righUpCorner - m_rightDownCorner) * 0.5f;
                Vector2 p = p1 + p2;

                Vector3 m_Destination = new Vector3(p.x, 0, p.y);
                RaycastHit hitInfo;
                if (Physics.Raycast(new Ray(new Vector3(p.x, 100, p.y), Vector3.down), out hitInfo, Mathf.Infinity, Layers.GroundCastMask))
                {
                    m_Destination.y = Mathf.Max(m_BaseY, hitInfo.point.y) + 4;
                }
                else m_Destination.y = m_BaseY + 4; // a story

                Context.Subject.MovementSystem.RunToPoint(m_Destination, 1.0f);

                m_FirstMoveDone = true;
            }
        }
        return AIOpStatus.Succeded;
    }
}
