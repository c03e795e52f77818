/*
 * Carries the host manager and the last AI character subject to each action's Initialize.
 */
namespace AckSystem
{
    public class AckContext
    {
        public AckManager Host;
        public AICharacterController LastSubject;
    }
}
