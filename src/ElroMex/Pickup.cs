/*
 * Interactable pickup that gives its entity a 1.5 interaction range on Awake. When used, it adds
 * one key to the character, destroys itself and plays its sound at its position.
 */
using UnityEngine;
using Unity.Entities;
using FMODUnity;

namespace ElroMex
{
    public class Pickup : MonoBehaviour, IInteractable
    {
        [EventRef] public string pickupSound = "";

        private GameObjectEntity m_GameObjectEntity;

        public string Label => "Pickup Key";

        void Awake()
        {
            m_GameObjectEntity = GetComponent<GameObjectEntity>();

            m_GameObjectEntity.EntityManager.AddComponentData(m_GameObjectEntity.Entity, new InteractableData()
                { Range = 1.5f });
        }

        public void Interact(Character character)
        {
            character.Keys++;
            // Unity finishes the destroy at the end of the frame, so transform.position is still
            // readable below.
            Destroy(gameObject);

            RuntimeManager.PlayOneShot(pickupSound, transform.position);
        }
    }
}
