/*
 * Conditional jump in a strategy's operation list. It sets Context.IP like AIOpGoto when the
 * predicate holds, and otherwise leaves IP alone and returns Failed.
 */
using System;

public class AIOpGotoIf : IAIOperation
{
    private Int32 m_IP;
    private IAIOperation m_Label;
    private Func<bool> m_Predicate;

    public AIOpGotoIf(Int32 IP, Func<bool> Predicate)
    {
        m_IP = IP;
        m_Label = null;
        m_Predicate = Predicate;
    }

    public AIOpGotoIf(IAIOperation Label, Func<bool> Predicate)
    {
        m_Label = Label;
        m_Predicate = Predicate;
    }

    public override AIOpStatus Invoke()
    {
        // The predicate is evaluated fresh on every Invoke, so its result can change between
        // passes over the same operation.
        if (m_Predicate())
        {
            Context.IP = (m_Label == null ? m_IP : m_Label.Id) - 1;
            return AIOpStatus.Succeded;
        }
        return AIOpStatus.Failed;
    }
}
