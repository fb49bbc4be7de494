using UnityEngine;

namespace ElroMex {
	/// <summary>
	/// Plays AttackFX effects by uniqueID. The effects come from the scene's EffectSpawner; a scene
	/// without one loads the "EffectSpawner" prefab from Resources.
	/// </summary>
	public class EffectSpawner : MonoBehaviour {
		static EffectSpawner s_Instance;

		/// <summary>The effects this spawner can play.</summary>
		[SerializeField] AttackFX[] m_Effects;

		void Awake() {
			if (s_Instance == null)
				s_Instance = this;
		}

		static EffectSpawner Instance {
			get {
				if (s_Instance == null) {
					EffectSpawner prefab = Resources.Load<EffectSpawner>("EffectSpawner");
					if (prefab != null)
						s_Instance = Instantiate(prefab);
				}
				return s_Instance;
			}
		}

		/// <summary>
		/// Spawns one of the effects (picked at random) of the AttackFX whose uniqueID is uid, at
		/// point, its sprites drawn at sortingOrder, flipped when flipX and tinted by color when
		/// given. With a parent the effect is parented to it, and with local the point is a local
		/// position under that parent. Returns the effect, or null when no AttackFX has that uid.
		/// </summary>
		public static GameObject PlayHitEffect(int uid, Vector3 point, int sortingOrder, bool flipX, bool local = false, Color? color = null, Transform parent = null) {
			EffectSpawner spawner = Instance;
			AttackFX fx = spawner != null ? spawner.Find(uid) : null;
			if (fx == null || fx.Effects == null || fx.Effects.Length == 0)
				return null;
			GameObject prefab = fx.Effects[Random.Range(0, fx.Effects.Length)];
			if (prefab == null)
				return null;

			GameObject effect = Instantiate(prefab, point, Quaternion.identity);
			if (parent != null) {
				effect.transform.SetParent(parent, true);
				if (local)
					effect.transform.localPosition = point;
			}
			foreach (SpriteRenderer renderer in effect.transform.GetComponentsInChildren<SpriteRenderer>()) {
				renderer.sortingOrder = sortingOrder;
				renderer.flipX = flipX;
				if (color.HasValue)
					renderer.color = color.Value;
			}
			return effect;
		}

		AttackFX Find(int uid) {
			if (m_Effects == null)
				return null;
			for (int i = 0; i < m_Effects.Length; i++)
				if (m_Effects[i] != null && m_Effects[i].uniqueID == uid)
					return m_Effects[i];
			return null;
		}
	}
}
