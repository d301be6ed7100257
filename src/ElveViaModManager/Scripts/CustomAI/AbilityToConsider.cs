using System.Collections.Generic;

// A skill the AI weighs against one target, with the cells it could use it from.
public class AbilityToConsider
{
    public AiCombatDesire CombatDesire;
    public BaseClass PrimaryTarget;
    public List<CellToConsider> Cells = new List<CellToConsider>();
}
