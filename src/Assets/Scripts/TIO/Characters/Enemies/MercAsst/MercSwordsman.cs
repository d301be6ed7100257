/// <summary>
/// An OutlawEnforcer with only its class name and description changed.
/// </summary>
public class MercSwordsman : OutlawEnforcer
{
	public MercSwordsman()
    {
		ClassName = "MercSwordsman";
		ClassDescription = "Swordsman";
    }
}
