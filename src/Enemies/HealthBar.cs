/*
 * A script component with no fields and no engine messages of its own.
 */
using UnityEngine;

namespace Enemies
{
    public class HealthBar : MonoBehaviour
    {
    }
}
