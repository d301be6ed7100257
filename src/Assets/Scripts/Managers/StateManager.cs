using UnityEngine;

/// <summary>
/// Keeps the current GameState; every change is reported through EventManager.OnGameStateChanged.
/// </summary>
public class StateManager
{
    private static StateManager _instance;
    public static StateManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new StateManager();
            }
            return _instance;
        }
    }

    private GameState mCurrentGameState = GameState.PlayerControl;
    public GameState CurrentGameState
    {
        get { return mCurrentGameState; }
    }

    public void ChangeGameState(GameState newState)
    {
        if (newState == mCurrentGameState)
        {
            return;
        }
        GameState oldState = mCurrentGameState;
        mCurrentGameState = newState;
        Debug.Log("GameState " + oldState + " -> " + newState);
        EventManager.Instance.TriggerGameStateChanged(oldState, newState);
    }

    /// <summary>
    /// Back to the starting state, e.g. after the game was shut down to restart it.
    /// </summary>
    public void InitializeState()
    {
        GameState oldState = mCurrentGameState;
        mCurrentGameState = GameState.PlayerControl;
        EventManager.Instance.TriggerGameStateChanged(oldState, mCurrentGameState);
    }
}
