/*
 * Sets the inherited speed multiplier to speedBoost while this child's trigger overlaps an object
 * tagged IceCreamTruck, and back to 1 otherwise.
 */
using UnityEngine;

namespace Enemies.Types
{
    public class Child : WalkTowardsPlayer
    {
        [SerializeField] private float speedBoost = 1.5f;
        public bool boostActivated;
        private Collider2D _iceCreamCol;
        
        private void OnTriggerEnter2D(Collider2D col)
        {
            if (col.CompareTag("IceCreamTruck"))
            {
                boostActivated = true;
            }
        }

        /// <summary>
        /// Sets the flag on every overlapping physics step, so the boost holds even if the public
        /// flag was cleared while still overlapping.
        /// </summary>
        private void OnTriggerStay2D(Collider2D other)
        {
            if (other.CompareTag("IceCreamTruck"))
            {
                boostActivated = true;
            }
        }
        
        private void OnTriggerExit2D(Collider2D other)
        {
            if (other.CompareTag("IceCreamTruck"))
            {
                boostActivated = false;
            }
        }

        /// <summary>
        /// Runs every frame, so with the default speedBoost the multiplier is 1.5 inside the
        /// truck's trigger and 1 once it has left.
        /// </summary>
        protected new void Update()
        {
            if (boostActivated)
            {
                speedMultiplier = speedBoost;
                return;
            }
            
            speedMultiplier = 1;
        }
    }
}
