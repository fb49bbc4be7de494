/*
 * Runs one trigger box in a character's hitbox set. Feed sizes and enables the BoxCollider2D with
 * one frame's attack data. OnTriggerStay2D then queues matching overlaps on the parent
 * HitboxManager, and HandleContact later turns a queued pair into a ContactData for the owning
 * Character. Setting m_DidHit on the struck feeder keeps it out of new contacts until LateUpdateMe
 * clears it. Awake must run before Feed, because it finds the collider, manager and owner.
 */
using UnityEngine;

namespace ElroMex {
	[RequireComponent(typeof(BoxCollider2D))]
	public class HitboxFeeder : MonoBehaviour,UpdaterInterface {
		HitboxManager m_Manager;
		int m_Id;

		HitboxManager.InternalFrameData m_Data;
		HitboxManager.HitboxType m_Type;

		public Character Owner { get; private set; }
		public BoxCollider2D Collider { get; private set; }
		public int Id { get { return m_Id; } }
		public int Direction { get { return Owner.FlipX ? -1 : 1; } }
		public Vector2 Bounds { get { return Direction == 1 ? Collider.bounds.min : Collider.bounds.max; } }

		public HitboxManager.HitboxType Type { get { return m_Type; } }

		public HitboxManager.AttackFlag Flags { get; private set; }

		bool m_DidHit = false;
		int tick = 0;

		///<inheritdoc/>
		public bool m_UseUpdate => false;
		///<inheritdoc/>
		public bool m_UseFixedUpdate => false;
		///<inheritdoc/>
		public bool m_UseLateUpdate => true;

		public struct ContactData {
			public HitboxFeeder MyHitbox;
			public HitboxFeeder TheirHitbox;

			public HitboxManager.InternalFrameData Data;

			public float Damage { get { return Data.damage; } set { Data.damage = value; } }
			public float PoiseDamage { get { return Data.strength; } set { Data.strength = value; } }
			public int fxID { get { return Data.hitfxuid; } set { Data.hitfxuid = value; } }
			public Vector2 Force { get { return Data.force; } set { Data.force = value; } }

			public Vector2 Point;
		}

		void Awake() {
			Collider = GetComponent<BoxCollider2D>();
			m_Manager = GetComponentInParent<HitboxManager>();
			Owner = GetComponentInParent<Character>();
			// Needs a parent transform. The collider starts disabled, so it overlaps nothing until
			// Feed turns it on.
			gameObject.tag = transform.parent.tag;
			Collider.enabled = false;
		}

		void OnEnable(){
			UpdateManager.AddItem(this);
		}

		void OnDisable() => UpdateManager.RemoveItem(this);

		public void Feed(Vector2 boxSize, Vector2 boxOffset, int ID, HitboxManager.HitboxType type, HitboxManager.InternalFrameData data) {

			Flags = data.attackflags;

			m_Type = type;

			m_Data = data;

			Collider.size = boxSize;
			Collider.offset = boxOffset;
			Collider.isTrigger = true;
			m_Id = ID;
			// Clears the hit lock, so a box fed again can be struck again at once.
			m_DidHit = false;
			Collider.enabled = true;
		}

		///<summary>Disables collider</summary>
		public void Disable() {
			if (Collider != null)
				Collider.enabled = false;
		}

		bool ReportHit(int target) {
			return m_Manager.ReportHit(m_Id, target);
		}

		public void LateUpdateMe() {
			if(m_DidHit){
				// Post-increment compares 0, 1, 2, 3 and only passes at 4, so the lock clears on
				// the fifth late update after a hit.
				if(tick++ > 3){
					m_DidHit = false;
					tick = 0;
				}
			}
		}

		HitboxFeeder GetFeederFromCollision(Collider2D collision) {
			var other = collision.GetComponent<HitboxFeeder>();
			if (other == null)
				return null;
			// A feeder struck within the last few frames is ignored.
			if (other.m_DidHit)
				return null;
			HitboxCollisionMatrix.EVENT eType = HitboxCollisionMatrix.TestPair(m_Type, other.m_Type);
			// This feeder is the receiver here, so only RECV or BOTH results from the matrix
			// count.
			if (eType != HitboxCollisionMatrix.EVENT.RECV && eType != HitboxCollisionMatrix.EVENT.BOTH)
				return null;
			return other;
		}

		void OnTriggerStay2D(Collider2D collision) {

			var other = GetFeederFromCollision(collision);
	
			if (other != null) {

				// The contact is queued on the manager and handled later, with this box as a and
				// the other box as b.
				m_Manager.AddContact(new HitboxManager.ContactPair() { a = this, b = other });

			}

		}

		public void HandleContact(HitboxFeeder feeder) {

			// The movement filter is checked both ways, and both checks must pass.
			if (!MovementCollisionTest(this, feeder.Owner) || !MovementCollisionTest(feeder, Owner))
				return;

			// DANGER boxes skip reporting. Any other type must be accepted by the attacker's
			// manager, or the contact is dropped.
			if (feeder.Type != HitboxManager.HitboxType.DANGER && !feeder.ReportHit(m_Manager.UID))
				return;

			feeder.m_DidHit = true;

			var theirCollider = feeder.Collider;

			// Picks a random direction between the two stored vectors and scales it by a random
			// size between force.x and force.y. For example, force (2, 6) with t = 0.5 gives a
			// size of 4.
			Vector2 forceThisFrame = Vector2.Lerp(feeder.m_Data.direction.x, feeder.m_Data.direction.y, UnityEngine.Random.Range(0.0f, 1.0f)) * Mathf.Lerp(feeder.m_Data.force.x, feeder.m_Data.force.y, UnityEngine.Random.Range(0.0f, 1.0f));

			if (feeder.Owner.FlipX)
				forceThisFrame.x *= -1;

			// The point's x comes from the closest point on this box; only y is randomized below.
			var hitPoint = Collider.bounds.ClosestPoint(theirCollider.bounds.center);

			// Chooses y between the lower of the two tops and the higher of the two bottoms, where
			// this box is narrowed to half its height.
			hitPoint.y = Mathf.Lerp(Mathf.Min(theirCollider.bounds.center.y + theirCollider.bounds.extents.y, Collider.bounds.center.y + Collider.bounds.extents.y / 2), Mathf.Max(theirCollider.bounds.center.y - theirCollider.bounds.extents.y, Collider.bounds.center.y - Collider.bounds.extents.y / 2), UnityEngine.Random.Range(0.0f, 1.0f));

			// The attacker's data is copied, and Force then replaces its force with the vector
			// rolled for this frame.
			Owner.HitboxContact(new ContactData() { MyHitbox = this, TheirHitbox = feeder, Data = feeder.m_Data, Force = forceThisFrame, Point = hitPoint });

		}

		bool MovementCollisionTest(HitboxFeeder feeder, Character receiver) {
			// Relies on enum order; hitbox types outside this range always pass.
			if(feeder.Type >= HitboxManager.HitboxType.MOVEMENT_ONLY && feeder.Type <= HitboxManager.HitboxType.BACKWARD_ONLY) {
				var vel = receiver.RigidBody.velocity;
				// A positive result means the receiver is moving toward the feeder's owner.
				var direction = Vector2.Dot(vel,((feeder.Owner.Transform.position - receiver.Transform.position).normalized));
				switch (feeder.Type) {
					case HitboxManager.HitboxType.MOVEMENT_ONLY:
						// Speeds under 0.1 on both axes count as standing still.
						if (Mathf.Abs(vel.x) < 0.1f && Mathf.Abs(vel.y) < 0.1f)
							return false;
						break;
					case HitboxManager.HitboxType.FORWARD_ONLY:
						if (direction <= 0)
							return false;
						break;
					case HitboxManager.HitboxType.BACKWARD_ONLY:
						if (direction >= 0)
							return false;
						break;
				}
			}
			return true;
		}

		/// <inheritdoc/>
		public void UpdateMe() 
		{
		}

		/// <inheritdoc/>
		public void FixedUpdateMe() 
		{
		}
	}
}
