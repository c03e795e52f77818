/*
 * Serializable briefing entry pairing a message string with an advisor type.
 */
using System;

[Serializable]
public class BriefingMessage
{
    public string Message;
    public EAdvisorType AdvisorType;
}
