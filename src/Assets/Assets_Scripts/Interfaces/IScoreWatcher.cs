/// <summary>
/// Receives score events: an achievement name, or an XP value with a rank title.
/// </summary>
public interface IScoreWatcher {
  void NewAchievement(string achievement);
  void NewRank(int xp, string newRankTitle);
}
