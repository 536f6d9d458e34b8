/*
 * Swings an attack pivot around this enemy in alternating arcs aimed at the player, and leaves a
 * flower behind when the enemy is destroyed. SlashInterval is a self-restarting loop that sets
 * _isSlashing, the blade collider and _slashDirection. Each frame, Update reads those fields to
 * either sweep the pivot or ease it toward the next start angle.
 */
using UnityEngine;
using System.Collections;

namespace Enemies.Types
{
    public class FlowerGiver : WalkTowardsPlayer
    {
        [SerializeField] private float speed = 2f;
        
        [SerializeField] private float slashInterval = 1f;
        [SerializeField] private float slashTime = 0.5f;
        [SerializeField] private float slashSmoothLerp = 0.05f;
        /// <summary>
        /// Degrees on either side of the player's angle where a slash starts and ends; the sweep
        /// covers twice this.
        /// </summary>
        [SerializeField] private float targetOffset = 120f;

        bool _isAlive = true;
        
        private Rigidbody2D _rb;
        private PolygonCollider2D _batBox;
        private Transform _attackPivot;
        private Animator _animator;
        private SpriteRenderer _renderer;

        [SerializeField] private HealthBar _healthBar;
        
        private float _slashStartAngle;
        private float _slashTimer;
        private bool _isSlashing;
        private float _slashDirection = 1f;

        [Header("Flower")]
        [SerializeField] private GameObject flowerPrefab;
        
        private void Start()
        {
            _attackPivot = transform.GetChild(0);
            
            // The blade collider sits under the first child, which serves as the rotation pivot.
            _batBox = _attackPivot.GetComponentInChildren<PolygonCollider2D>();
            
            StartCoroutine(SlashInterval());
        }

        // Spawn Flower
        private void OnDestroy()
        {
            if (flowerPrefab)
            {
                Instantiate(flowerPrefab, transform.position, Quaternion.identity);
            }
        }

        private float Vector2Angle(Vector2 vec)
        {
            vec = PlayerDirection();
            // Atan only covers -90 to 90, so the branches below move it into 0 to 360: (-1, 1)
            // gives -45 + 180 = 135, and (1, -1) gives -45 + 360 = 315.
            float angle = Mathf.Atan(vec.y / vec.x) * Mathf.Rad2Deg;

            if (vec.x >= 0 && vec.y > 0) return angle;
            if (vec.x < 0 && vec.y >= 0 || vec.x < 0 && vec.y < 0)
            {
                return angle + 180f;
            }
            if (vec.x >= 0 && vec.y <= 0)
            {
                return angle + 360f;
            }

            return angle;
        }

        private void Update()
        {
            float currentZ = _attackPivot.rotation.eulerAngles.z;
            
            if (_isSlashing)
            {
                _slashTimer += Time.deltaTime * -_slashDirection;
                // Example: targetOffset 120 and slashTime 0.5 give 480 degrees per second. With
                // _slashDirection 1 the timer falls to -0.5, so the pivot moves from the player
                // angle + 120 to the player angle - 120.
                float angularSpeed = targetOffset * 2 / slashTime;
                currentZ = _slashStartAngle + _slashTimer * angularSpeed;
            }
            else
            {
                _slashTimer = 0;
                // Between slashes the pivot eases toward where the next slash will start, so the
                // sweep begins without a jump.
                currentZ = Mathf.LerpAngle(currentZ, Vector2Angle(PlayerDirection()) + targetOffset * _slashDirection, slashSmoothLerp);
            }

            _attackPivot.rotation = Quaternion.Euler(0f, 0f, currentZ);
        }

        IEnumerator SlashInterval()
        {
            yield return new WaitForSeconds(slashInterval);

            _isSlashing = true;
            _batBox.enabled = true;

            _slashStartAngle = Vector2Angle(PlayerDirection()) + targetOffset * _slashDirection;
            
            _slashTimer = 0;
            
            yield return new WaitForSeconds(slashTime);

            _isSlashing = false;
            _batBox.enabled = false;

            _slashDirection *= -1f;

            // Starts a fresh pass and lets this one end, so the cycle repeats.
            StartCoroutine(SlashInterval());
        }
    }
}
