using UnityEngine;

namespace Crossing.Utility.Pools
{
    /// <summary>
    /// Holds a fresh copy of Prefab at its origin; ResetState replaces the copy.
    /// </summary>
    public class PooledObjectPlaceholder : MonoBehaviour
    {
        public GameObject Prefab;

        private GameObject copy;

        public void ResetState()
        {
            if (copy)
            {
                Destroy(copy);
            }

            copy = Instantiate(Prefab, transform);
            copy.transform.localPosition = Vector3.zero;
            copy.transform.localRotation = Quaternion.identity;
        }
    }
}
