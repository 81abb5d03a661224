namespace Crossing.Levels
{
    /// <summary>
    /// The phases of a run, kept by StateManager.
    /// </summary>
    public enum State
    {
        Menu,
        LevelIntro,
        Level
    }
}
