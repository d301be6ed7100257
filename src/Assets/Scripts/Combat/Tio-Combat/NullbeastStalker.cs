/// <summary>
/// Nullbeast variant of type 1, which Setup gives Shroud but neither Roar nor Surge.
/// </summary>
public class NullbeastStalker : NullbeastPrime
{
  protected override int NullbeastType => 1;
}
