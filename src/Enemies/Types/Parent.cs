/*
 * Spawns spawnChild at this enemy's position whenever the object is destroyed.
 */
using UnityEngine;

namespace Enemies.Types
{
    public class Parent : WalkTowardsPlayer
    {
        [Header("Child")]
        [SerializeField] private GameObject spawnChild;

        private void OnDestroy()
        {
            Instantiate(spawnChild, transform.position, Quaternion.identity);
        }
    }
    
}
