/// <summary>
/// LevelProgress gives Hard and UserHard the hard threshold, others the normal one.
/// </summary>
public enum GameDifficulty { Normal, Hard, Relax, UserNormal, UserHard }

public enum ImportMusicMethod { ITUNES, SOUNDCLOUD }
