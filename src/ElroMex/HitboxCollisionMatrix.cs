namespace ElroMex {
	/// <summary>
	/// Says which hitbox takes contact from which. Body (TRIGGER) and GUARD boxes receive from the
	/// attack boxes: HURT, DANGER and the motion-filtered MOVEMENT_ONLY, FORWARD_ONLY and
	/// BACKWARD_ONLY. Two receiving boxes or two attack boxes do not meet.
	/// </summary>
	public static class HitboxCollisionMatrix {
		/// <summary>What a contact between box a and box b does, seen from a.</summary>
		public enum EVENT {
			NONE,
			/// <summary>a receives from b.</summary>
			RECV,
			/// <summary>b receives from a.</summary>
			SEND,
			BOTH
		}

		/// <summary>Tests box a against box b.</summary>
		public static EVENT TestPair(HitboxManager.HitboxType a, HitboxManager.HitboxType b) {
			bool recv = Receives(a, b);
			bool send = Receives(b, a);
			if (recv && send)
				return EVENT.BOTH;
			if (recv)
				return EVENT.RECV;
			if (send)
				return EVENT.SEND;
			return EVENT.NONE;
		}

		static bool Receives(HitboxManager.HitboxType receiver, HitboxManager.HitboxType sender) {
			return IsReceiver(receiver) && !IsReceiver(sender);
		}

		static bool IsReceiver(HitboxManager.HitboxType type) {
			return type == HitboxManager.HitboxType.TRIGGER || type == HitboxManager.HitboxType.GUARD;
		}
	}
}
