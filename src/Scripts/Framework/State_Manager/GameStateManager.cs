using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Game state singleton
/// </summary>
public sealed class GameStateManager : MonoBehaviour
{
    // singleton
    static GameObject obj;
    // gameState stack
    List<GameState> gameStateList;
    List<GameState> gameStatePushList;
    // keeps track of the number of pops requested
    int popCount = 0;

    /// <summary>
    /// private constructor
    /// </summary>
    private GameStateManager()
    {
        // create the state list
        gameStateList = new List<GameState>();
        gameStatePushList = new List<GameState>();
    }

    /// <summary>
    /// Singleton object initialize and retrieve object
    /// </summary>
    public static GameObject Obj
    {
        get {
            // Unity's overloaded equality makes a destroyed object compare equal to null, so it is
            // found or created again.
            if (obj == null)
            {
                // An object with this name already in the scene is reused before a new one is
                // created.
                obj = GameObject.Find("GameStateManager");
                if (obj == null)
                {
                    obj = new GameObject("GameStateManager");
                }
            }
            return obj;
        }
    }
    
    static GameStateManager instance = null;
    public static GameStateManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Obj.GetComponent<GameStateManager>();
                if (instance == null)
                {
                    // AddComponent runs Awake right away, which starts the update coroutine.
                    instance = Obj.AddComponent<GameStateManager>();
                }
            }
            return instance;
        }
    }
    
    /// <summary>
    /// Unlike Instance, this never creates the manager.
    /// </summary>
    public static bool HasInstance()
    {
        return instance != null;
    }
    
	void Awake()
	{
		// This keeps the stack and its coroutine alive across scene loads.
		GameObject.DontDestroyOnLoad(this);
		StartCoroutine(UpdateRoutine());
	}

	void OnDestroy()
	{
		gameStateList = null;
		gameStatePushList = null;
        popCount = 0;
		
	}
    
    
    

    /// <summary>
    /// Retrieve a state from the whole stack, use indexes 0, 1, 2 ...
    /// </summary>
    /// <param name="iIndex">iIndex.</param>
    public GameState getState(int iIndex)
    {
        // Indexes count down from the top, skipping states already queued to pop. With 5 states
        // and popCount 2, index 0 gives element 2, the top state left after the pops.
        return gameStateList[gameStateList.Count - 1 - iIndex - popCount];
    }
    
    public int getCurrentStateTotal()
    {
        return gameStateList.Count;
    }
    
    /// <summary>
    /// check if this state is active currently
    /// </summary>
    /// <param name="state">State.</param>
    public bool isStateActive(GameState state)
    {
        return state.gameStateStatus == GameState.eGameStateStatus.STATE_ACTIVE;
    }

    /// <summary>
    /// check if this state is the top most state in play
    /// </summary>
    /// <param name="state">State.</param>
    public bool isStateOnTop(GameState state)
    {
        // Every status except the enum's zero value and STATE_INACTIVE counts as on top, including
        // the transition states.
        return ((state.gameStateStatus != default(GameState.eGameStateStatus) && state.gameStateStatus != GameState.eGameStateStatus.STATE_INACTIVE));
    }

    /// <summary>
    /// check if this state is in the current game state stack
    /// </summary>
    /// <param name="state">State.</param>
    public bool doesStateExistOnStack(GameState state)
    {
        return gameStateList.Contains(state);
    }

    /// <summary>
    /// Sends the message up to higher states.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="message">Message.</param>
    public void sendMessageUp(GameState sender, string message)
    {
        // find the index of the sender
        int iSenderIndex = gameStateList.IndexOf(sender);
        
        int iNextIndex = iSenderIndex + 1;
        
        // check if the sender index has state is on the stack and the next index is still valid
        if (iSenderIndex >= 0 && iNextIndex < gameStateList.Count)
        {
            // send message through the whole stack until someone sends true back
            for (int i = iNextIndex; i < gameStateList.Count; ++i)
            {
                // Propagation stops at the first state whose OnMessage returns true.
                if (gameStateList[i].OnMessage(sender, message))
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Sends the message down to lower states
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="message">Message.</param>
    public void sendMessageDown(GameState sender, string message)
    {
		// find the index of this sender
		int iSenderIndex = gameStateList.IndexOf(sender);
		
		// if this sender doesn't exist in the current state stack, start from the top most state
		if (iSenderIndex < 0)
			iSenderIndex = gameStateList.Count;

		// For a sender missing from the stack, this starts at the top state.
		int iNextIndex = iSenderIndex - 1;
        // check if there is a valid state below it
        if (iNextIndex >= 0)
        {
			// starting from the state after the sender, 
			// start sending message down the stack until someone returns true
            for (int i = iNextIndex; i >= 0; --i)
            {
                if (gameStateList[i].OnMessage(sender, message))
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Pushs one or more states into the game state stack
    /// </summary>
    /// <param name="g">A single game state or a list of game state. any number will do</param>
    public void pushState(params GameState[] g)
    {
        foreach (GameState state in g)
        {
            //verify that this state doesn't exist/being pushed
            
            // verify that the time this state is requested to be pushed in after the last item in the list
            
            bool bIsInCurrentList = (gameStateList.Contains(state)) && (gameStateList.IndexOf(state) < (gameStateList.Count + gameStatePushList.Count - popCount));
            
            // check if this state has been requested to be pushed in already
            bool bNotInPushList = gameStatePushList.Contains(state) == false;
            
            // if it's not in the list or being pushed in, add it to push list
            if (bIsInCurrentList == false && bNotInPushList)
            {
                // Duplicates in the same queue are dropped. Queued states are added in request
                // order, one per pass.
                gameStatePushList.Add(state);
            }
        }
    }

    /// <summary>
    /// pops some states off the top of the game state stack.
    /// </summary>
    /// <param name="iPops">Number.</param>
    public void popState(int iPops = 1)
    {
        // A request that would pop more states than the stack holds is ignored. With 3 states and
        // popCount 2, popState(2) leaves popCount at 2.
        if (gameStateList.Count >= popCount + iPops)
        {
            popCount += iPops;
        }
    }

    /// <summary>
    /// let the manager knows I wanna pop until this state is on the top
    /// </summary>
    /// <param name="g">G.</param>
    public void popTillState(GameState g)
    {
        // validate g
        if (g != null && gameStateList.Contains(g))
        {
            // This replaces any earlier pop count instead of adding to it. With 4 states and g at
            // index 1, popCount becomes 2.
            popCount = gameStateList.Count - gameStateList.IndexOf(g) - 1;
        }
    }

    /// <summary>
    /// UPDATE coroutine to handle Game State changes
    /// </summary>
    /// <value>The update routine.</value>
    IEnumerator UpdateRoutine()
    {
        // Queued pops always run before queued pushes. At most one pop batch or one push is
        // handled per pass, and each pass ends on a frame yield.
        while (true)
        {
            // are we pulling off any states from memory?
            // we block until the pop/other transitions are done
            if (popCount > 0)
            {
                // This walks down from the top. Only the topmost state gets OnSuspend; the states
                // under it were already suspended when covered, so they only get OnRemove.
                for (int i = 0; i < popCount; ++i)
                {
                    // take reference of  the current state
                    GameState g = gameStateList[gameStateList.Count - 1 - i];
                    
                    // The component is disabled before its callbacks run, so its own Update stops
                    // during removal.
                    g.enabled = false;
                    
                    // first state being removed will get a suspend state first before calling remove
                    if (i == 0)
                    {
                        g.gameStateStatus = GameState.eGameStateStatus.STATE_SUSPENDING;
                        // The yielded callbacks run as nested coroutines, so each status change
                        // waits for the previous callback to finish.
                        yield return g.OnSuspend();
                    } 
                  
                    // begin the removing sequence
                    g.gameStateStatus = GameState.eGameStateStatus.STATE_REMOVING;
                    yield return g.OnRemove();
                    g.isActive = false;
                    g.gameStateStatus = GameState.eGameStateStatus.STATE_IDLE;
                    
                }
                
                // remove the top states that need to be popped
                gameStateList.RemoveRange(gameStateList.Count - popCount, popCount);
                
                // reset the popCount
                popCount = 0;


                // When pushes are queued, the revealed state is not resumed here. It stays
                // inactive and the next push goes above it.
                if (gameStateList.Count > 0 && gameStatePushList.Count <= 0)
                {

                	GameState gameState = gameStateList[gameStateList.Count - 1];
                    
                	gameState.enabled = true;
                	gameState.gameStateStatus = GameState.eGameStateStatus.STATE_RESUMING;
                	yield return gameState.OnResume();
                    
                      // log screen view event
                      Dictionary<string,string> props = new Dictionary<string,string>();
                      props.Add("ScreenName",gameState.name);
                      props.Add("Timestamp",DateTime.Now.ToString());
                      // The screen view is logged after OnResume finishes and before the state is
                      // marked active.
                      PluginManager.logEvent("Screen View",props);  

                	// now this state is active
                	gameState.isActive = true;
                	gameState.gameStateStatus = GameState.eGameStateStatus.STATE_ACTIVE;

                }
                
            }
            // are we adding any states to the stack?
            else if (gameStatePushList.Count > 0)
            {
                // take the first state in the array
                GameState currentGameState = gameStatePushList[0];
                    
                // add it to the state list
                gameStateList.Add(currentGameState);

                // remove the state from the push list since it's now been added
                gameStatePushList.RemoveAt(0);
                
				// if there is a state under the current one, suspend that state first
				if (gameStateList.Count > 1 && gameStateList[gameStateList.Count - 2].gameStateStatus == GameState.eGameStateStatus.STATE_ACTIVE)
				{
					GameState gameState2 = gameStateList[gameStateList.Count - 2];
					
					gameState2.enabled = false;
					gameState2.gameStateStatus = GameState.eGameStateStatus.STATE_SUSPENDING;
					yield return gameState2.OnSuspend();
					gameState2.isActive = false;
					gameState2.gameStateStatus = GameState.eGameStateStatus.STATE_INACTIVE;
				}
                
				// enable the current state now
				currentGameState.enabled = true;
				currentGameState.gameStateStatus = GameState.eGameStateStatus.STATE_ADDING;
				yield return currentGameState.OnAdd();
				currentGameState.gameStateStatus = GameState.eGameStateStatus.STATE_RESUMING;
				yield return currentGameState.OnResume();

                // log screen view event
                Dictionary<string,string> props = new Dictionary<string,string>();
                props.Add("ScreenName",currentGameState.name);
                props.Add("Timestamp",DateTime.Now.ToString());
                PluginManager.logEvent("Screen View",props);  
                
                
				// now this state is active
				currentGameState.isActive = true;
				currentGameState.gameStateStatus = GameState.eGameStateStatus.STATE_ACTIVE;
            }
            
            yield return null;
        }
    }
}
