using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The debug console's startBattle typed on the world map (jobs C8, B1): the party is taken to a one-tile regional
// dungeon, whose debug event creates the named encounter and starts the fight on the hex grid.
public class BattleConsoleTests
{
    [Fact]
    public void StartBattleFromTheWorldMapReachesDeployment()
    {
        if (Isolated.Run()) return;
        Game.NewCampaign(debugConsole: true);
        Game.Do("startBattle Outlaws");
        for (int i = 0; i < 40 && StateManager.Instance.CurrentGameState != GameState.Deployment; i++)
        {
            Console.WriteLine("PROBE " + SceneManager.GetActiveScene().name + " " + StateManager.Instance.CurrentGameState + " | "
                + string.Join(" ; ", UnityHost.ScreenTexts().Select(t => t.path + "=" + t.text).Where(s => s.Length < 200).TakeLast(6)));
            UnityHost.Run(100);
        }
        Assert.Equal(GameState.Deployment, StateManager.Instance.CurrentGameState);
    }
}
