/*
 * Restarting asks LevelParent to load the scene named in this level's shared LevelInfo.
 */
using Crossing.Interface;
using Crossing.Levels.Goals;
using Crossing.Levels.Traffic;
using FullInspector;
using FullSerializer;
using UnityEngine;

namespace Crossing.Levels
{
    public class Level : BaseBehavior
    {
        public SharedInstance<LevelInfo> Info;

        public void Restart()
        {
            LevelParent.Instance.Load(Info.Instance.SceneName);
        }
    }
}
