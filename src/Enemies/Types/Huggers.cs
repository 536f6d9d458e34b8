/*
 * Sets _isHugging while a Player-tagged collider overlaps this enemy's trigger, and logs on every
 * frame of that overlap.
 */
using UnityEngine;

namespace Enemies.Types
{
    public class Huggers : WalkTowardsPlayer
    {
        private bool _isHugging;

        private void OnTriggerEnter2D(Collider2D col)
        {
            if (col.CompareTag("Player"))
            {
                _isHugging = true;
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (other.CompareTag("Player"))
            {
                _isHugging = false;
            }
        }

        private void Update()
        {
            // Logs once per frame, not once per hug, because the flag stays set until the trigger
            // exits.
            if (_isHugging)
            {
                print("Hugging");
            }
        }
    }
}
