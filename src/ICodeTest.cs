/// <summary>
/// Base of the code self-tests: each public parameterless bool method of a subclass is one check,
/// and a check that fails says why in ErrorCode.
/// </summary>
public abstract class ICodeTest
{
    public string ErrorCode;
}
