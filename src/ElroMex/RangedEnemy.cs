/*
 * Declares an Enemy subclass that adds only an empty constructor.
 */
using UnityEngine;

namespace ElroMex
{
    public class RangedEnemy : Enemy
    {
        public RangedEnemy()
        {

        }
    }
}
