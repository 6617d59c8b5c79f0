/// <summary>
/// Names three achievement states, backed by the default integer values 0, 1 and 2.
/// </summary>
public enum AchievementStatus { Locked, Unlocked, Claimed }
