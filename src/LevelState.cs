/// <summary>
/// Holds the map, level number, starting wave and score a level is built from. The shorter
/// constructors start at wave 0 with score 0, and the map-only one uses the user's MaxLevel.
/// </summary>
public class LevelState {
	public Level.MapTypes Map;
	public int LevelNumber;
	public int WaveNumber;
	public int Score;
	
	public LevelState (Level.MapTypes Map, int LevelNumber, int WaveNumber, int Score)
	{
		this.Map = Map;
		this.LevelNumber = LevelNumber;
		this.WaveNumber = WaveNumber;
		this.Score = Score;
	}
	
	public LevelState (Level.MapTypes Map, int LevelNumber)
	{
		this.Map = Map;
		this.LevelNumber = LevelNumber;
		this.WaveNumber = 0;
		this.Score = 0;
	}
	
	public LevelState (Level.MapTypes Map)
	{
		this.Map = Map;
		this.LevelNumber = UserManager.Instance.User.MaxLevel;
		this.WaveNumber = 0;
		this.Score = 0;
	}
}
