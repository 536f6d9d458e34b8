/*
 * Drives an enemy that shoots a Bullet toward the player while the player is within
 * attackDistance, and backs away when the player is closer than backOffDistance. Update starts
 * ShootAtPlayer on every frame in range. The _inCooldown flag, shared with the coroutine, allows
 * only one pending shot at a time.
 */
using System.Collections;
using UnityEngine;

namespace Enemies.Types
{
    public class Talkers : WalkTowardsPlayer
    {
        [SerializeField] private float walkBackSpeed;
        
        [Header("Distance")] 
        [SerializeField] private float attackDistance;
        [SerializeField] private float backOffDistance;

        [Header("Projectile")]
        [SerializeField] private GameObject bullet;
        [SerializeField] private float projectileSpeed;
        
        private bool _inCooldown;
        
        protected void Update()
        {
            // Distance btwn talker and player
            float dist = (transform.position - _player.transform.position).magnitude;
            
            // If player is close enough
            if (dist < attackDistance)
            {
                print("Attacking");
                // Calls during the cooldown return at once, so shots come about one second apart
                // while the player stays in range.
                StartCoroutine(ShootAtPlayer());
                
                if (dist < backOffDistance)
                {
                    Vector2 backTarget = transform.position - (_player.transform.position - transform.position).normalized;

                    // Move away from player
                    transform.position = Vector2.MoveTowards(transform.position, backTarget, walkBackSpeed * Time.deltaTime);
                }
            }
        }
        
        IEnumerator ShootAtPlayer()
        {
            if (!_inCooldown)
            {
                _inCooldown = true;
                yield return new WaitForSeconds(1f);
                // The direction is read after the wait, so the shot aims at where the player is
                // when it fires.
                Vector2 directionToPlayer = (_player.transform.position - transform.position).normalized;
                
                // The bullet spawns one unit from the talker along the aim line.
                Vector2 instantiatePos = (Vector2)transform.position + directionToPlayer * 1;
                GameObject bullety = Instantiate(bullet, instantiatePos, Quaternion.identity);
                
                Bullet bulletyScript = bullety.GetComponent<Bullet>();
                // Without a Bullet component the instance stays still and no sound plays.
                if (bulletyScript != null)
                {
                    bulletyScript.SetDirection(directionToPlayer, projectileSpeed);
                    PlaySfx.PlaySound(2);
                }

                _inCooldown = false;
            }
        }
    }
}
