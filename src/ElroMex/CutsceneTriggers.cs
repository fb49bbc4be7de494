/*
 * Fires inspector-assigned UnityEvents when the object is enabled or disabled, when its renderer
 * enters or leaves the camera bounds, and when OnHit is forced. The other public Common_ methods
 * can be wired to those events: fading images, easing a rect to the origin, delayed activation and
 * listener removal. Sight checks run through UpdateManager, which polls UpdateMe each frame. It is
 * registered only when a Renderer is found on enable. HunterCutscene runs a timed sequence that
 * turns a character toward its ECS target and attacks it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Unity.Transforms;
using Unity.Mathematics;
using Unity.Entities;

namespace ElroMex
{
    public class CutsceneTriggers : MonoBehaviour, UpdaterInterface
    {
        public enum ListenerType
        {
            ON_ENABLE,
            ON_DISABLE,
            ON_SIGHT,
            ON_LEAVE_SIGHT,
            ON_HIT,
        }

        [SerializeField] private UnityEvent m_OnSight;
        [SerializeField] private UnityEvent m_OnLeaveSight;
        [SerializeField] private UnityEvent m_OnEnable;
        [SerializeField] private UnityEvent m_OnDisable;
        [SerializeField] private UnityEvent m_OnHit;

        private Renderer m_Renderer;
        private bool m_Visible;

        public UnityEvent OnHit => m_OnHit;

        /// <summary>
        /// Tells the update manager that only the per-frame update is needed.
        /// </summary>
        public bool m_UseUpdate => true;

        public bool m_UseFixedUpdate => false;

        public bool m_UseLateUpdate => false;

        public void FixedUpdateMe()
        {
            
        }

        public void UpdateMe()
        {
            // Events fire only when visibility changes. m_Visible starts false, so an object that
            // is visible on its first update fires OnSight once.
            bool intersection = CameraBounds.Instance.Intersects(m_Renderer.bounds);

            if (intersection != m_Visible)
            {
                m_Visible = intersection;

                if (intersection)
                    m_OnSight?.Invoke();
                else
                    m_OnLeaveSight?.Invoke();
            }
        }

        public void LateUpdateMe()
        {
            
        }

        void OnEnable()
        {            
            // The renderer is looked up on each enable. Without one, the object is never
            // registered and no sight events fire, but OnEnable still does.
            m_Renderer = GetComponent<Renderer>();

            if (m_Renderer != null)
                UpdateManager.AddItem(this);

            m_OnEnable?.Invoke();
        }

        void OnDisable()
        {
            // Mirrors OnEnable, so only registered objects are removed.
            if (m_Renderer != null)
                UpdateManager.RemoveItem(this);

            m_OnDisable?.Invoke();
        }

        /// <summary>
        /// Invoke looks the method up by its string name, so renaming Common_ForceOnHit would break
        /// this call without a compile error.
        /// </summary>
        public void Common_ForceOnHitAfterDelay(float seconds) => Invoke("Common_ForceOnHit", seconds);

        public void Common_ForceOnHit()
        {
            m_OnHit?.Invoke();
        }

        public void Common_ChangeCharacterLoadout(Character character) => character.Animator.SetTrigger("loadout");

        public void HunterCutscene(GameObject character, GameObject dialog, float seconds)
        {
            StartCoroutine(HunterCutscene(character.GetComponent<Character>(), dialog, seconds));
        }

        /// <summary>
        /// Reads the hunter's TargetData entity and that target's PlayerController. A target
        /// hanging on a ledge at or below the hunter is made to climb up, and one above the hunter
        /// is made to let go. The sequence then waits the given seconds and waits until the hunter
        /// is nearly still in Idle, Run or Shuffle. It faces the target, triggers loadout, waits
        /// 0.75 s, shows dialog, waits 5 s, triggers attack, waits 0.75 s and calls OnAttackHit(0).
        /// </summary>
        private IEnumerator HunterCutscene(Character character, GameObject dialog, float seconds)
        {
            if (character == null) yield break;

            character.GetEntity(out Entity entity, out EntityManager manager);
            Entity target = character.GetEntityData<TargetData>(manager, entity).Value;
            PlayerController targetCharacter = character.GetEntityComponent<PlayerController>(manager, target);
            
            if(targetCharacter != null && targetCharacter.LedgeCaught)
            {
                if (targetCharacter.Transform.position.y <= character.Transform.position.y)
                    targetCharacter.UpAction = true;
                else
                    targetCharacter.LedgeCaught = false;
            }

            WaitForSeconds waitSeconds = new WaitForSeconds(seconds);
            WaitForSeconds attackDelay = new WaitForSeconds(5f);
            WaitForSeconds shootDelay = new WaitForSeconds(0.75f);
            WaitUntil waitReady = new WaitUntil(() =>
            {
                AnimatorStateInfo info = character.Animator.GetCurrentAnimatorStateInfo(0);
                return Mathf.Abs(character.RigidBody.velocity.x) <= 0.5f 
                    && (info.IsName("Idle") || info.IsName("Run") || info.IsName("Shuffle")); 

            });

            yield return waitSeconds;
            yield return waitReady;

            if(targetCharacter != null)
            {
                float direction = (targetCharacter.Transform.position.x - character.Transform.position.x);

                // FlipX true means facing negative x here. A hunter at x 5 with a target at x 2
                // gets direction -3, so FlipX false flips to true.
                if (!character.FlipX && direction < 0 ||
                    character.FlipX && direction > 0)
                    character.FlipX = !character.FlipX;

                character.UpdateDirection();
            }


            character.Animator.SetTrigger("loadout");

            yield return shootDelay;

            dialog.SetActive(true);

            yield return attackDelay;

            character.Animator.SetTrigger("attack");

            yield return shootDelay;

            character.OnAttackHit(0);
        }

        /// <summary>
        /// RemoveAllListeners clears only listeners added from code, not those set in the
        /// inspector.
        /// </summary>
        public void Common_RemoveOnHitListeners() => m_OnHit.RemoveAllListeners();

        public void Common_RemoveListeners(ListenerType type)
        {
            UnityEvent ev = null;

            switch(type)
            {
                case ListenerType.ON_ENABLE:
                    ev = m_OnEnable;
                    break;

                case ListenerType.ON_DISABLE:
                    ev = m_OnDisable;
                    break;

                case ListenerType.ON_SIGHT:
                    ev = m_OnSight;
                    break;

                case ListenerType.ON_LEAVE_SIGHT:
                    ev = m_OnLeaveSight;
                    break;

                case ListenerType.ON_HIT:
                    ev = m_OnHit;
                    break;
            }

            // A value outside the switch leaves ev null, so nothing happens.
            ev?.RemoveAllListeners();
        }

        public void Common_SwapSpriteHealthThreshold(Character character, float minHealth, Image image, Sprite sprite)
        {
            // The sprite swaps when health is at or above minHealth, including exactly equal.
            if(character.Health >= minHealth)
                image.sprite = sprite;
        }

        public void Common_FadeInImage(Image image, float duration) => StartCoroutine(CrossfadeImageRoutine(image, 0.0f, 1f, duration));

        /// <summary>
        /// Only alpha changes, and the colour channels keep the image's starting values. A duration
        /// of zero or less skips the loop and sets alpha to the end value at once.
        /// </summary>
        public static IEnumerator CrossfadeImageRoutine(Image image, float from, float to, float duration)
        {
            if (image == null) yield break;

            float time = 0.0f;
            Color color = image.color;

            while (time < duration)
            {
                color.a = Mathf.Lerp(from, to, time / duration);
                image.color = color;

                time += Time.deltaTime;
                yield return null;
            }

            color.a = to;
            image.color = color;
        }

        public void Common_RectPosToZero(RectTransform transform, float duration) => StartCoroutine(RectPosToZero(transform, duration));

        private IEnumerator RectPosToZero(RectTransform transform, float duration)
        {
            float2 pos = transform.anchoredPosition;
            float time = 0f;

            while(time < duration)
            {
                float alpha = time / duration;

                // Ease-in-out curve: alpha 0.25 gives 0.0625 / 0.625 = 0.1, and alpha 0.5 gives
                // 0.5.
                transform.anchoredPosition = math.lerp(pos, 
                    float2.zero, 
                    (alpha * alpha) / (2f * ((alpha * alpha) - alpha) + 1f));

                time += Time.deltaTime;
                yield return null;
            }

            // Snaps to zero, because the loop ends before alpha reaches 1.
            transform.anchoredPosition = Vector2.zero;
        }

        public void Common_SetActiveAfterDelay(GameObject gameObject, bool enable, float seconds) => StartCoroutine(SetActiveAfterDelay(gameObject, enable, seconds));

        private IEnumerator SetActiveAfterDelay(GameObject gameObject, bool enable, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            gameObject.SetActive(enable);
        }
    }
}
