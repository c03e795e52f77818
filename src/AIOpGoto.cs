/*
 * Unconditional jump in a strategy's operation list: it sets Context.IP from a fixed index or from
 * a label's Id, less one, and always succeeds.
 */
using System;

public class AIOpGoto : IAIOperation
{
    private Int32 m_IP;
    private IAIOperation m_Label;

    public AIOpGoto(Int32 IP)
    {
        m_IP = IP;
        m_Label = null;
    }

    public AIOpGoto(IAIOperation Label)
    {
        m_Label = Label;
    }

    public override AIOpStatus Invoke()
    {
        Context.IP = (m_Label == null ? m_IP :  m_Label.Id) - 1;
        return AIOpStatus.Succeded;
    }
}
