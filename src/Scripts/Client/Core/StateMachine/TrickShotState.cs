/*
 * A lazily created singleton state for the trick-shot game. It supplies scene, resource, bundle
 * and environment names to SceneBasedState and wraps the base lifecycle calls. PushMe pushes the
 * singleton onto GameStateManager. Adding the state sets the main camera's field of view. Removing
 * it waits for the base removal and then pushes MainMenuState. Suspending hides the TrickShot HUD
 * and resuming shows it again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Trickshot State.
/// </summary>
public class TrickShotState : SceneBasedState
{
	private static TrickShotState _instance = null;
	
	// Use this for initialization
	public TrickShotState()
	{
	}
	
	public static TrickShotState Instance
	{
		get
		{
			// The first access creates a new GameObject, adds this component to it and caches it;
			// later accesses return the cached component.
			if (null == _instance)
			{
				GameObject singleton = new GameObject("TrickShotState");
				_instance = singleton.AddComponent<TrickShotState>();
			}
			
			return _instance;
		}
	}
	
	protected override string GameSceneName 
	{ 
		get 
		{ 
			return "TrickShot"; 
		} 
	}

	protected override string ResourceName 
	{ 
		get 
		{ 
			return "trickshot"; 
		} 
	}
	
	protected override string GameBundleName 
	{ 
		get 
		{ 
			return "TrickShot"; 
		} 
	}
	
	protected override string EnvironmentBundle 
	{ 
		get 
		{ 
			return "TS_London"; 
		} 
	}
	
	protected override string EnvironmentName 
	{ 
		get 
		{ 
			return "TS_London"; 
		} 
	}

	public static void PushMe(ITouchable sender)
	{
		GameStateManager.Instance.pushState(Instance);
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	public override YieldInstruction OnAdd()
	{
		YieldInstruction add = base.OnAdd();
		// The field of view is set after base OnAdd has started, before its instruction is
		// returned.
		Camera.main.fov = 60f;
		return add;
	}

	/// <summary>
	/// Performs the same steps as OnAdd as a coroutine that waits on the base instruction.
	/// </summary>
	public IEnumerator OnAddRoutine()
	{
		YieldInstruction add = base.OnAdd();
		Camera.main.fov = 60f;
		yield return add;
	}

	public override YieldInstruction OnRemove()
	{
		return StartCoroutine(OnRemoveRoutine());
	}

	private IEnumerator OnRemoveRoutine()
	{
		// The main menu is pushed only after the base removal has finished yielding.
		yield return base.OnRemove();

		MainMenuState.PushMe(null);
	}
	
	public override YieldInstruction OnSuspend()
	{	
		base.OnSuspend();
		TrickShot.Instance.DisableHud(true);
		// Returning null means callers have nothing to wait on.
		return null;
	}
	
	public override YieldInstruction OnResume()
	{
		base.OnResume();
		// KLUDGE: Trickshot must be loaded by now, but handle negative corner cases to make sure app doesn't crash
		if (TrickShot.Instance) TrickShot.Instance.DisableHud(false);
		return null;
	}
}
