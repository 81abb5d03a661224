using System;

namespace Crossing.Levels
{
    /// <summary>
    /// A playable level, named by the scene that holds it.
    /// </summary>
    [Serializable]
    public class LevelInfo
    {
        public string SceneName;
    }
}
