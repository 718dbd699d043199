// Stand-in for the leaderboard and score server behind PluginManager: keeps the scores players submit to each board and the players' country and XP, and ranks each player's best score.
using System;
using System.Collections.Generic;
using System.Linq;

public static class Leaderboard
{
	// The device's own player, whose scores Submit(board, score) sends.
	public const string LocalPlayer = "local";

	// A score submitted; in a ranking, the player's best with the player's country and XP.
	public class Entry
	{
		public string player;
		public string name;
		public int score;
		public DateTime time;
		public string country = "--";
		public int xp;
	}

	static readonly Dictionary<int, List<Entry>> boards = new Dictionary<int, List<Entry>>();
	static readonly Dictionary<string, Entry> players = new Dictionary<string, Entry>();

	public static void Submit(int board, int score)
	{
		Submit(board, LocalPlayer, score);
	}

	public static void Submit(int board, string player, int score)
	{
		Submit(board, player, score, player, DateTime.UtcNow);
	}

	public static void Submit(int board, string player, int score, string name, DateTime time)
	{
		List<Entry> scores;
		if (!boards.TryGetValue(board, out scores))
			boards[board] = scores = new List<Entry>();
		scores.Add(new Entry { player = player, name = name, score = score, time = time });
	}

	public static void UpdatePlayer(string player, string country, int xp)
	{
		players[player] = new Entry { player = player, country = country, xp = xp };
	}

	// Each player's best score on the board, best first (the local player first among equal scores): of the last days only (0: all time),
	// of players from one country only (null: any) and of some players only (null: all).
	public static List<Entry> Ranked(int board, int days, string country, ICollection<string> only)
	{
		List<Entry> ranked = new List<Entry>();
		List<Entry> scores;
		if (!boards.TryGetValue(board, out scores))
			return ranked;
		DateTime since = days > 0 ? DateTime.UtcNow.AddDays(-days) : DateTime.MinValue;
		foreach (IGrouping<string, Entry> submitted in scores.Where(s => s.time >= since).GroupBy(s => s.player))
		{
			Entry player;
			if (!players.TryGetValue(submitted.Key, out player))
				player = new Entry();
			if ((country != null && player.country != country) || (only != null && !only.Contains(submitted.Key)))
				continue;
			Entry best = submitted.OrderByDescending(s => s.score).First();
			ranked.Add(new Entry { player = best.player, name = best.name, score = best.score, time = best.time, country = player.country, xp = player.xp });
		}
		return ranked.OrderByDescending(e => e.score).ThenBy(e => e.player == LocalPlayer ? 0 : 1).ToList();
	}

	// The local player's best score and rank (1 is the highest, ties share a rank) among the size players on the board; false when the player has no score there.
	public static bool GetRank(int board, out int score, out int rank, out int size)
	{
		List<Entry> ranked = Ranked(board, 0, null, null);
		int index = ranked.FindIndex(e => e.player == LocalPlayer);
		size = ranked.Count;
		score = index < 0 ? -1 : ranked[index].score;
		rank = index < 0 ? -1 : index + 1;
		return index >= 0;
	}

	public static void Clear()
	{
		boards.Clear();
		players.Clear();
	}
}
