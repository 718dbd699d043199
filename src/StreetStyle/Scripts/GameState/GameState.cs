/*
 * Defines the abstract base for every screen-level state held by GameStateManager. Subclasses
 * supply the four lifecycle hooks: add, remove, suspend and resume. Each hook returns a
 * YieldInstruction that a coroutine can wait on, or null to continue after one frame. The base
 * disables the component on Awake, reparents it under the manager on Start, and routes show, hide
 * and messages through the manager.
 */
using System.Collections;
using UnityEngine;

// everything inherits from game state.
// keeps track of the execution of the game state
public abstract class GameState : MonoBehaviour 
{
    public bool isTestMode = false;
	
	public bool isActive = false;

    /// <summary>
    /// Set only by reloadRoutine in this class, to record which lifecycle hook is currently
    /// running.
    /// </summary>
    public eGameStateStatus gameStateStatus;
	
    public enum eGameStateStatus
    {
        STATE_IDLE,
        STATE_ACTIVE,
        STATE_INACTIVE,
        STATE_ADDING,
        STATE_REMOVING,
        STATE_SUSPENDING,
        STATE_RESUMING,
        STATE_COUNT,
        
    }
        
    public abstract YieldInstruction OnAdd();
	public abstract YieldInstruction OnRemove();
	public abstract YieldInstruction OnSuspend();
	public abstract YieldInstruction OnResume();

    public virtual void Awake()
    {
        // Disabling the component stops Unity from calling Update on it.
        this.enabled = false;
    }
    public virtual void Start()
    {
        transform.parent = GameStateManager.Instance.transform;
    }

    public virtual void OnDestroy()
    {
    }

	public virtual void show()
	{
		GameStateManager.Instance.pushState(this);
	}

	public virtual void hide()
	{
        GameStateManager.Instance.popState(1);
	}
	
	public virtual void reload()
	{
		StartCoroutine(reloadRoutine());
	}

	/// <summary>
	/// Replays the full lifecycle in the order suspend, remove, add, resume. It waits on each
	/// hook's returned instruction before moving to the next, then marks the state STATE_ACTIVE.
	/// </summary>
	protected virtual IEnumerator reloadRoutine()
	{
		gameStateStatus = eGameStateStatus.STATE_SUSPENDING;
		yield return OnSuspend();

		gameStateStatus = eGameStateStatus.STATE_REMOVING;
		yield return OnRemove();

		gameStateStatus = eGameStateStatus.STATE_ADDING;
		yield return OnAdd();

		gameStateStatus = eGameStateStatus.STATE_RESUMING;
		yield return OnResume();

		gameStateStatus = eGameStateStatus.STATE_ACTIVE;
	}

	public virtual bool OnMessage(GameState sender, string message)
	{
		return false;
	}

	public virtual void sendGameMessageDown(string message)
	{
		GameStateManager.Instance.sendMessageDown(this, message);
	}

	public virtual void sendGameMessageUp(string message)
	{
		GameStateManager.Instance.sendMessageUp(this, message);
	}
	
	public bool IsThisStateActive()
	{
		// Unity's overloaded equality makes a destroyed component compare equal to null, so this
		// also catches states whose object was destroyed.
		if (this == null)
			return true; // default to true to avoid weird initialization errors
		
		if (!GameStateManager.HasInstance())
			return true; // default to true to avoid weird initialization errors
		
		return GameStateManager.Instance.isStateActive(this);		
	}

}
