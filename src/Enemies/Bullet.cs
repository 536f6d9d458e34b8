using UnityEngine;

namespace Enemies
{
    /// <summary>
    /// Flies in a straight line at the speed it is given.
    /// </summary>
    public class Bullet : MonoBehaviour
    {
        private Vector2 _direction;
        private float _speed;

        public void SetDirection(Vector2 direction, float speed)
        {
            _direction = direction;
            _speed = speed;
        }

        private void Update()
        {
            transform.position = (Vector2)transform.position + _direction * (_speed * Time.deltaTime);
        }
    }
}
