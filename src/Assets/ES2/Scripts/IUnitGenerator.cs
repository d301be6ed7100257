using System.Collections.Generic;

/// <summary>
/// Creates and manages the intial spawning of units for the created battlescene.
/// </summary>
public interface IUnitGenerator 
{
    /// <summary>
    /// Takes the cells to spawn on and returns the units placed there.
    /// </summary>
    List<Unit>SpawnUnits(List<Cell>cells);
    Unit SpawnUnit(BaseClass character, Cell cell, Unit unit);
}
