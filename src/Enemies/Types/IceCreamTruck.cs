/*
 * Drives an enemy that drops a one-time wave of childPrefab instances once the player comes within
 * attackDistance. If the player gets closer than backOffDistance, it retreats from them.
 */
using UnityEngine;
using System.Collections;

namespace Enemies.Types
{
    public class IceCreamTruck : WalkTowardsPlayer
    {
        [SerializeField] private float walkBackSpeed;
        
        [Header("Distance")] 
        [SerializeField] private float attackDistance;
        [SerializeField] private float backOffDistance;

        
        [Header("Children")]
        [SerializeField] private GameObject childPrefab;
        [SerializeField] private int totalChildSpawn;
        private bool _droppedOffChildren;

        protected void Update()
        {
            // Distance btwn truck and player
            float dist = (transform.position - _player.transform.position).magnitude;
            
            // If player is close enough
            if (dist < attackDistance)
            {
                // Runs on every frame in range, but _droppedOffChildren is set before the first
                // wait, so only the first call spawns children.
                StartCoroutine(WhereWeDropping());
                
                if (dist < backOffDistance)
                {
                    print("Back Off");
                    // A point one unit directly away from the player: truck at (0,0) and player at
                    // (2,0) give (-1,0).
                    Vector2 backTarget = transform.position - (_player.transform.position - transform.position).normalized;

                    // Move away from player
                    transform.position = Vector2.MoveTowards(transform.position, backTarget, walkBackSpeed * Time.deltaTime);
                }
            }
        }
        
        IEnumerator WhereWeDropping()
        {
            if (!_droppedOffChildren)
            {
                _droppedOffChildren = true;
                Vector3 enemyPos = transform.position;
                // Children appear 0.5 seconds apart, one unit below the saved starting position,
                // so three children take 1.5 seconds.
                for (int i = 0; i < totalChildSpawn; i++)
                {
                    yield return new WaitForSeconds(0.5f);
                    Instantiate(childPrefab, new Vector3(enemyPos.x + 0f, 
                        enemyPos.y - 1f), Quaternion.identity);
                }
            }
        }
        
    }
}
