/*
 * A spawn point that registers with LevelGoals and, when asked, instantiates one randomly chosen
 * goal prefab as its child at zero local position and rotation.
 */
using FullInspector;
using FullSerializer;
using System.Collections.Generic;
using UnityEngine;

namespace Crossing.Levels.Goals
{
    public class GoalSpawn : MonoBehaviour
    {
        public string Name;
        public GameObject[] GoalPrefabs;

        private void Start()
        {
            LevelGoals.Instance.Spawns.Add(this);
        }

        public void Spawn()
        {
            // GoalPrefabs must not be empty; the integer Random.Range upper bound is exclusive, so
            // every index it returns is valid.
            GameObject prefab = GoalPrefabs[UnityEngine.Random.Range(0, GoalPrefabs.Length)];
            GameObject goal = GameObject.Instantiate(prefab);
            goal.name = prefab.name;
            goal.transform.SetParent(transform, false);
            goal.transform.localPosition = Vector3.zero;
            goal.transform.localRotation = Quaternion.identity;
        }

        private void OnDestroy()
        {
            // unregister
            if (LevelGoals.Instance)
            {
                LevelGoals.Instance.Spawns.Remove(this);
            }
        }
    }
}
