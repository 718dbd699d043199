// Stand-in for the leaderboard and score server behind PluginManager: keeps the best score each player submits to a board and ranks them.
using System.Collections.Generic;

public static class Leaderboard
{
	// The device's own player, whose scores Submit(board, score) sends.
	public const string LocalPlayer = "local";

	static readonly Dictionary<int, Dictionary<string, int>> boards = new Dictionary<int, Dictionary<string, int>>();

	public static void Submit(int board, int score)
	{
		Submit(board, LocalPlayer, score);
	}

	public static void Submit(int board, string player, int score)
	{
		Dictionary<string, int> scores;
		if (!boards.TryGetValue(board, out scores))
			boards[board] = scores = new Dictionary<string, int>();
		int best;
		if (!scores.TryGetValue(player, out best) || score > best)
			scores[player] = score;
	}

	// The local player's best score and rank (1 is the highest, ties share a rank) among the size players on the board; false when the player has no score there.
	public static bool GetRank(int board, out int score, out int rank, out int size)
	{
		Dictionary<string, int> scores;
		boards.TryGetValue(board, out scores);
		size = scores != null ? scores.Count : 0;
		score = rank = -1;
		int best;
		if (scores == null || !scores.TryGetValue(LocalPlayer, out best))
			return false;
		score = best;
		rank = 1;
		foreach (int other in scores.Values)
			if (other > best)
				rank++;
		return true;
	}

	public static void Clear()
	{
		boards.Clear();
	}
}
