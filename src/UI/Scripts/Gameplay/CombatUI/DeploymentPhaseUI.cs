/*
 * Drives the deployment-phase panel. On enable it registers "Confirm Action" to start combat,
 * shows the move and start hints and switches the game state to Deployment. Starting, by input or
 * button, first resets the grid's cursor if the grid is still in its deployment state, then tells
 * the combat engine that deployment is finished.
 */
using System.Collections;
using UnityEngine;

public class DeploymentPhaseUI : InputHandlerBase
{
    public bool HandleInput(string action, HandledInputObject inputValue)
    {
        if (action == "Confirm Action" && inputValue.AsBool)
        {
            OnStartButton();
            return true;
        }
        return false;
    }

    public override void OnEnable()
    {
        base.OnEnable();

        Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm Action", new TioInputManager.InputHandler(HandleInput), this));
        Hints.Add(new HintObject("Confirm", "Select Character To Move"));
        Hints.Add(new HintObject("Confirm Action", "Start Combat"));
        UpdateHints();

        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        StateManager.Instance.ChangeGameState(GameState.Deployment);
        StartCoroutine(FocusOnParty());
    }

    private IEnumerator FocusOnParty()
    {
        yield return new WaitForSeconds(.5f);
    }

    public void OnStartButton()
    {
        // The reset only applies while the grid state is the deployment-phase state; otherwise the
        // engine is told directly.
        if (CombatEngineTIO.Instance.CellGrid.CellGridState is CellGridStateDeploymentPhase)
        {
            (CombatEngineTIO.Instance.CellGrid.CellGridState as CellGridStateDeploymentPhase).ResetToCurrentCell();
        }

        CombatEngineTIO.Instance.FinishedDeployment();
    }
}
