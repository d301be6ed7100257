/*
 * Keeps a port city's destinations and a small roster of hireable ships, rolled when the city is
 * built and again on each UpdateShipsForHire call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class PortCity {
	public List<CityDetails> Destinations = new List<CityDetails>();
	public List<ShipsToHire> CurrentShips = new List<ShipsToHire>();

	public PortCity() {
		UpdateShipsForHire();
	}

	public void UpdateShipsForHire()
    {
        CurrentShips = new List<ShipsToHire>();
        // Three random draws with repeats skipped, so one to three ships.
        for(int i = 0; i < 3; i++)
        {
            ShipsToHire shipType = SeaTravelDataManager.Instance.GetRandomBoat();
            if (!CurrentShips.Contains(shipType))
            {
                CurrentShips.Add(shipType);
            }
        }
    }
}
