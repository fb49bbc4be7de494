using System;
using System.Collections.Generic;
using UnityEngine;

namespace ElroMex {
	/// <summary>
	/// Owns a character's hitboxes. It keeps HitboxFeeder children: a body box that is always on,
	/// and attack, guard and danger boxes fed from the frame table for the Animator's current state.
	/// It numbers each animation play, accepts one hit per target per attack, and hands queued
	/// contacts to their receiving boxes once per frame.
	/// </summary>
	public class HitboxManager : MonoBehaviour, UpdaterInterface {

		/// <summary>
		/// Box role. MOVEMENT_ONLY, FORWARD_ONLY and BACKWARD_ONLY must stay adjacent, in this order.
		/// </summary>
		public enum HitboxType {
			TRIGGER,
			HURT,
			GUARD,
			DANGER,
			MOVEMENT_ONLY,
			FORWARD_ONLY,
			BACKWARD_ONLY
		}

		/// <summary>Extra effects of an attack.</summary>
		[Flags]
		public enum AttackFlag {
			NONE = 0,
			GUARD_BREAK = 1 << 0,
			CRITICAL_FROM_BEHIND = 1 << 1,
			PARALYZE = 1 << 2,
			PAUSE_PHYSICS = 1 << 3
		}

		/// <summary>How a clip list plays: FOOTSTEP names a library, ALL plays every clip, ANY one at random.</summary>
		public enum AudioState {
			FOOTSTEP,
			ALL,
			ANY
		}

		/// <summary>A pair of vectors: the two ends of a range.</summary>
		[Serializable]
		public struct Matrix2x2 {
			public Vector2 x;
			public Vector2 y;
		}

		/// <summary>What one attack does to what it hits.</summary>
		[Serializable]
		public struct InternalFrameData {
			public float damage;
			/// <summary>Poise damage.</summary>
			public float strength;
			/// <summary>AttackFX uniqueID played on a hit.</summary>
			public int hitfxuid;
			/// <summary>Strength range of the push, from x to y.</summary>
			public Vector2 force;
			/// <summary>Direction range of the push, from x to y, facing right.</summary>
			public Matrix2x2 direction;
			public AttackFlag attackflags;
			/// <summary>Stamina the attacker gains on a hit.</summary>
			public float apgain;
		}

		/// <summary>A queued contact: box a receives from box b.</summary>
		public struct ContactPair {
			public HitboxFeeder a, b;
		}

		/// <summary>
		/// One row of the frame table: a box that is on while the named state plays between start
		/// and end (normalized time, 0 to 1). Size and offset are in units, facing right. The box
		/// carries frames.data[index]; rows of a state with the same index form one attack.
		/// </summary>
		[Serializable]
		internal class FrameBox {
			public string state;
			public float start;
			public float end = 1;
			public HitboxType type = HitboxType.HURT;
			public Vector2 size = new Vector2(1, 1);
			public Vector2 offset;
			public InternalFrameObject frames;
			public int index;
		}

		/// <summary>Body box (TRIGGER) in units, facing right. A zero size follows the character's capsule.</summary>
		[SerializeField] internal Vector2 m_BodySize;
		[SerializeField] internal Vector2 m_BodyOffset;
		/// <summary>Attack, guard and danger boxes by animator state.</summary>
		[SerializeField] internal FrameBox[] m_Frames;

		static int s_NextUID;

		int m_UID;
		int m_AnimationUID;
		int m_StateHash;
		float m_StateTime;
		bool m_FlipX;

		Animator m_Animator;
		SpriteRenderer m_Renderer;
		CapsuleCollider2D m_Capsule;
		HitboxFeeder m_Body;
		readonly List<HitboxFeeder> m_Feeders = new List<HitboxFeeder>();
		readonly List<FrameBox> m_Held = new List<FrameBox>();
		readonly List<Vector2Int> m_Reports = new List<Vector2Int>();
		readonly List<ContactPair> m_Contacts = new List<ContactPair>();

		/// <summary>Grows each time an animation state starts, restarts or loops.</summary>
		public int CurrentAnimationUID { get { return m_AnimationUID; } }
		/// <summary>Unique per manager: the target id its boxes report.</summary>
		public int UID { get { return m_UID; } }

		///<inheritdoc/>
		public bool m_UseUpdate => false;
		///<inheritdoc/>
		public bool m_UseFixedUpdate => false;
		///<inheritdoc/>
		public bool m_UseLateUpdate => true;

		void Awake() {
			m_UID = ++s_NextUID;
			m_Animator = GetComponent<Animator>();
			m_Renderer = GetComponent<SpriteRenderer>();
			m_Capsule = GetComponentInParent<CapsuleCollider2D>();
			m_Body = CreateFeeder("Body");
		}

		void OnEnable() {
			UpdateManager.AddItem(this);
		}

		void OnDisable() => UpdateManager.RemoveItem(this);

		/// <summary>
		/// Records that attack id hit target. Returns false when it already hit that target.
		/// </summary>
		public bool ReportHit(int id, int targetid) {
			return m_Reports.TryUniqueAdd(new Vector2Int(id, targetid));
		}

		/// <summary>Queues a contact for this frame's LateUpdate.</summary>
		public void AddContact(ContactPair pair) {
			m_Contacts.TryUniqueAdd(pair);
		}

		/// <summary>
		/// Unpacks an animation event's two pixel points (int16 x in the low half, y in the high
		/// half): origin from intParam, in units; direction from origin toward floatParam's point.
		/// Pixel y runs down, so y is negated.
		/// </summary>
		public void DecodeOriginAndDirection(int intParam, float floatParam, out Vector2 origin, out Vector2 direction) {
			origin = Decode(intParam);
			direction = (Decode((int)floatParam) - origin).normalized;
			origin /= m_Renderer != null && m_Renderer.sprite != null ? m_Renderer.sprite.pixelsPerUnit : 100f;
			origin.y = -origin.y;
			direction.y = -direction.y;
		}

		static Vector2 Decode(int value) {
			return new Vector2((short)(value & 0xFFFF), (short)(value >> 16));
		}

		/// <inheritdoc/>
		public void LateUpdateMe() {
			HandleContacts();
			UpdateBoxes();
		}

		void HandleContacts() {
			// Guard boxes go first, so an attack that reaches a guard and the body behind it in
			// the same frame is guarded: the body's contact then finds the hit already reported.
			for (int pass = 0; pass < 2; pass++) {
				for (int i = 0; i < m_Contacts.Count; i++) {
					ContactPair pair = m_Contacts[i];
					if (pair.a == null || pair.b == null || pair.a.Owner == pair.b.Owner || !pair.b.Collider.enabled)
						continue;
					if ((pair.a.Type == HitboxType.GUARD) == (pass == 0))
						pair.a.HandleContact(pair.b);
				}
			}
			m_Contacts.Clear();
		}

		void UpdateBoxes() {
			bool flip = m_Renderer != null && m_Renderer.flipX;
			bool restart = false;
			float time = 0;
			AnimatorStateInfo state = default(AnimatorStateInfo);
			if (m_Animator != null) {
				state = m_Animator.GetCurrentAnimatorStateInfo(0);
				// A new state, a jump back in time, or a new loop starts a new play.
				restart = state.shortNameHash != m_StateHash || state.normalizedTime < m_StateTime
					|| (int)state.normalizedTime > (int)m_StateTime;
				m_StateHash = state.shortNameHash;
				m_StateTime = state.normalizedTime;
				time = state.normalizedTime - (int)state.normalizedTime;
			}
			if (restart) {
				m_AnimationUID++;
				m_Reports.Clear();
			}

			FeedBody(flip);

			int used = 0;
			if (m_Animator != null && m_Frames != null) {
				for (int i = 0; i < m_Frames.Length; i++) {
					FrameBox box = m_Frames[i];
					if (box == null || time < box.start || time >= box.end || !state.IsName(box.state))
						continue;
					if (used == m_Feeders.Count) {
						m_Feeders.Add(CreateFeeder("Hitbox " + used));
						m_Held.Add(null);
					}
					HitboxFeeder feeder = m_Feeders[used];
					feeder.gameObject.layer = gameObject.layer;
					// A box is fed when it appears, when its play restarts or when the character
					// turns; in between it keeps its hit state.
					if (restart || m_Held[used] != box || flip != m_FlipX)
						feeder.Feed(box.size, Facing(box.offset, flip), box.index, box.type, GetData(box));
					m_Held[used++] = box;
				}
			}
			for (int i = used; i < m_Feeders.Count; i++) {
				if (m_Held[i] != null) {
					m_Feeders[i].Disable();
					m_Held[i] = null;
				}
			}
			m_FlipX = flip;
		}

		void FeedBody(bool flip) {
			m_Body.gameObject.layer = gameObject.layer;
			if (m_BodySize != Vector2.zero)
				m_Body.Feed(m_BodySize, Facing(m_BodyOffset, flip), -1, HitboxType.TRIGGER, default(InternalFrameData));
			else if (m_Capsule != null)
				m_Body.Feed(m_Capsule.size, m_Capsule.offset + (Vector2)(m_Capsule.transform.position - transform.position), -1, HitboxType.TRIGGER, default(InternalFrameData));
			else
				m_Body.Disable();
		}

		static Vector2 Facing(Vector2 offset, bool flip) {
			return flip ? new Vector2(-offset.x, offset.y) : offset;
		}

		static InternalFrameData GetData(FrameBox box) {
			if (box.frames == null || box.frames.data == null || box.index < 0 || box.index >= box.frames.data.Length)
				return default(InternalFrameData);
			return box.frames.data[box.index];
		}

		HitboxFeeder CreateFeeder(string name) {
			var feederObject = new GameObject(name, typeof(BoxCollider2D));
			feederObject.layer = gameObject.layer;
			feederObject.transform.SetParent(transform, false);
			// Added after parenting: the feeder's Awake reads its parent.
			return feederObject.AddComponent<HitboxFeeder>();
		}

		/// <inheritdoc/>
		public void UpdateMe() {
		}

		/// <inheritdoc/>
		public void FixedUpdateMe() {
		}
	}
}
