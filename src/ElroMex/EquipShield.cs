/*
 * Shield attached under a Character. While the shield is enabled, the owner can block, and guard
 * damage is routed through Absorption. Damage drains m_Health, and once health drops below zero
 * the shield deactivates and throws its shard prefabs outward.
 */
using UnityEngine;

namespace ElroMex
{
    public class EquipShield : MonoBehaviour
    {
        private Character m_Owner;

        public float m_Health;
        public GameObject[] m_Shards;

        private void Awake() => m_Owner = GetComponentInParent<Character>();

        private void OnEnable()
        {
            m_Owner.CanBlock = true;
            m_Owner.GuardDamageAbsorption = Absorption;
        }

        private void OnDisable()
        {
            m_Owner.m_Loadouts[m_Owner.CurrentLoadout].CanBlock = m_Owner.CanBlock = false;
            // Delegate equality compares target and method, so only this shield's handler is
            // cleared. A handler installed by another component is left in place.
            if (m_Owner.GuardDamageAbsorption == new Character.GuardDelegate(Absorption)) m_Owner.GuardDamageAbsorption = null;
        }

        private float Absorption(float damage, Vector2 force)
        {
            if ((m_Health -= damage) < 0)
                Break(force);

            // Returns the damage that gets past the shield. With 10 health, a hit of 4 returns -6,
            // while a hit of 15 leaves -5 and returns 5.
            return -m_Health;
        }

        private void Break(Vector2 force)
        {
            gameObject.SetActive(false);

            for (int i = 0; i < m_Shards.Length; i++)
            {
                var shard = Instantiate(m_Shards[i], m_Owner.Transform.position, Quaternion.identity);

                shard.GetComponent<SpriteRenderer>().sortingOrder = m_Owner.SortingOrder;
                // Shard colliders are raised by half of (Footing + 1), so a Footing of 0 lifts
                // them by 0.5.
                shard.GetComponent<Collider2D>().offset += new Vector2(0f, (m_Owner.Footing + 1f) * 0.5f);

                var body = shard.GetComponent<Rigidbody2D>();
                // Each shard gets a random push of up to 500 on each axis, plus the force of the
                // hit.
                body.AddForce(new Vector2(500 * Random.Range(-1f, 1f), 500 * Random.Range(-1f, 1f)) + force);
                body.AddTorque(Random.Range(-2f, 2f));
            }
        }
    }
}
