using UnityEngine;

namespace Enemies
{
    /// <summary>
    /// The base of every enemy: walks towards the player each physics step at its walking speed
    /// times speedMultiplier.
    /// </summary>
    public class WalkTowardsPlayer : MonoBehaviour
    {
        [SerializeField] private float walkSpeed = 2f;
        public float speedMultiplier = 1f;

        protected GameObject _player;
        protected Audio.PlaySfx PlaySfx;

        // Found in the scene, since spawned prefabs cannot hold references into it.
        private void Awake()
        {
            _player = GameObject.FindWithTag("Player");
            PlaySfx = FindObjectOfType<Audio.PlaySfx>();
        }

        private void FixedUpdate()
        {
            transform.position = Vector2.MoveTowards(transform.position, _player.transform.position, walkSpeed * speedMultiplier * Time.deltaTime);
        }

        protected Vector2 PlayerDirection()
        {
            return (_player.transform.position - transform.position).normalized;
        }
    }
}
