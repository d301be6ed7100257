/// <summary>
/// BaseInjury subclass that declares no members of its own.
/// </summary>
public class InjuryBrokenLeg : BaseInjury {
}
