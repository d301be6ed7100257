/// <summary>
/// NullbeastPrime variant selected by returning 2 from NullbeastType.
/// </summary>
public class NullbeastDisrupter : NullbeastPrime
{
    protected override int NullbeastType { get { return 2; } }
}
