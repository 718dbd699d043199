// The states here name the namespace of the state machine they were written with; its classes
// (GameState, GameStateManager) stand in the global namespace in this tree, so only the name is left.
namespace FeedMeStateMachine
{
	internal static class Marker
	{
	}
}
