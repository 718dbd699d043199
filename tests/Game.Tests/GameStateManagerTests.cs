/*
 * Drives the shared game state stack and checks, through a static log that each test state writes
 * from its lifecycle and message hooks, the order in which push, pop, pop-till and message calls
 * reach the states. Each test pushes states, runs frames with Settle until the top state is
 * active, then compares the log and the stack. The log is static so the nested state class can
 * reach it without a test instance.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GameStateManagerTests : EngineTest
{
	/// <summary>
	/// Shared by every TestState; each entry is the state's name and the hook or message, such as
	/// "A.OnAdd".
	/// </summary>
	static readonly List<string> s_Log = new List<string>();

	class TestState : GameState
	{
		/// <summary>
		/// OnMessage returns this; true stops a message at this state, so states further along
		/// never log it.
		/// </summary>
		public bool m_TakesMessages;
		public override YieldInstruction OnAdd() { s_Log.Add(name + ".OnAdd"); return null; }
		public override YieldInstruction OnRemove() { s_Log.Add(name + ".OnRemove"); return null; }
		public override YieldInstruction OnSuspend() { s_Log.Add(name + ".OnSuspend"); return null; }
		public override YieldInstruction OnResume() { s_Log.Add(name + ".OnResume"); return null; }
		public override bool OnMessage(GameState sender, string message)
		{
			s_Log.Add(name + "." + message);
			return m_TakesMessages;
		}
	}

	/// <summary>
	/// Each state is a component on its own new GameObject, so the string given here is the name
	/// that appears in the log.
	/// </summary>
	static TestState Make(string name)
	{
		return new GameObject(name).AddComponent<TestState>();
	}

	// Frames run until the state on top is active and nothing is left to do.
	static void Settle(GameState top)
	{
		RunUntil(() => GameStateManager.Instance.isStateActive(top));
		EngineLoop.RunFrames(3);
	}

	/// <summary>
	/// xUnit builds a new instance for each test, so the static log is emptied before every test.
	/// </summary>
	public GameStateManagerTests() { s_Log.Clear(); }

	[Fact]
	public void PushSuspendsTheStateBelowThenAddsAndResumesTheNewOne()
	{
		TestState a = Make("A"), b = Make("B");
		GameStateManager.Instance.pushState(a);
		Settle(a);
		GameStateManager.Instance.pushState(b);
		Settle(b);

		// Pushing A onto the empty stack logs only OnAdd and OnResume; pushing B then suspends A
		// before B is added and resumed.
		Assert.Equal(new[] { "A.OnAdd", "A.OnResume", "A.OnSuspend", "B.OnAdd", "B.OnResume" }, s_Log);
		// A stays on the stack under B, inactive with its component disabled, and index 0 of
		// getState is the top.
		Assert.Equal(GameState.eGameStateStatus.STATE_INACTIVE, a.gameStateStatus);
		Assert.True(GameStateManager.Instance.isStateActive(b));
		Assert.True(b.enabled);
		Assert.False(a.enabled);
		Assert.Same(b, GameStateManager.Instance.getState(0));
	}

	[Fact]
	public void PopSuspendsAndRemovesTheTopThenResumesTheOneBelow()
	{
		TestState a = Make("A"), b = Make("B");
		// The states are pushed in argument order, leaving B on top; the log is cleared afterwards
		// so only the pop's calls are compared.
		GameStateManager.Instance.pushState(a, b);
		Settle(b);
		s_Log.Clear();

		GameStateManager.Instance.popState();
		Settle(a);

		// Only the popped top is suspended before removal; A, already inactive, just resumes.
		Assert.Equal(new[] { "B.OnSuspend", "B.OnRemove", "A.OnResume" }, s_Log);
		Assert.Equal(1, GameStateManager.Instance.getCurrentStateTotal());
		Assert.True(GameStateManager.Instance.isStateActive(a));
		Assert.False(GameStateManager.Instance.doesStateExistOnStack(b));
	}

	[Fact]
	public void PopTillStateRemovesEveryStateAboveIt()
	{
		TestState a = Make("A"), b = Make("B"), c = Make("C");
		GameStateManager.Instance.pushState(a, b, c);
		Settle(c);
		s_Log.Clear();

		GameStateManager.Instance.popTillState(a);
		Settle(a);

		// Only C, the active top, is suspended; B, already inactive, is removed with no suspend.
		Assert.Equal(new[] { "C.OnSuspend", "C.OnRemove", "B.OnRemove", "A.OnResume" }, s_Log);
		Assert.Same(a, GameStateManager.Instance.getState(0));
		Assert.Equal(1, GameStateManager.Instance.getCurrentStateTotal());

		// a state still waiting to be pushed is not on the stack: nothing is popped till it
		GameStateManager.Instance.pushState(b);
		// B is queued by the push but not yet on the stack when popTillState runs, so the stack is
		// left as it is and B then lands on top of A.
		GameStateManager.Instance.popTillState(b);
		Settle(b);
		Assert.Same(a, GameStateManager.Instance.getState(1));
		Assert.Equal(2, GameStateManager.Instance.getCurrentStateTotal());
	}

	[Fact]
	public void AStateAlreadyOnTheStackOrBeingPushedIsNotPushedTwice()
	{
		TestState a = Make("A");
		// The second A in the same call and the later push of A, already on the stack, are both
		// dropped, so A is added and resumed once.
		GameStateManager.Instance.pushState(a, a);
		Settle(a);
		GameStateManager.Instance.pushState(a);
		Settle(a);

		Assert.Equal(1, GameStateManager.Instance.getCurrentStateTotal());
		Assert.Equal(new[] { "A.OnAdd", "A.OnResume" }, s_Log);
	}

	[Fact]
	public void MessagesTravelUpAndDownTheStackUntilAStateTakesThem()
	{
		TestState a = Make("A"), b = Make("B"), c = Make("C");
		GameStateManager.Instance.pushState(a, b, c);
		Settle(c);
		b.m_TakesMessages = true;
		s_Log.Clear();

		// With B taking messages, "up" from A reaches B and stops, "down" from C reaches B and
		// stops, and "down" with no sender starts at the top, C, then stops at B, so A logs
		// nothing.
		GameStateManager.Instance.sendMessageUp(a, "up");
		GameStateManager.Instance.sendMessageDown(c, "down");
		GameStateManager.Instance.sendMessageDown(null, "all");

		Assert.Equal(new[] { "B.up", "B.down", "C.all", "B.all" }, s_Log);
	}
}
