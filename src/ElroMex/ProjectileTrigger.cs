using UnityEngine;

namespace ElroMex
{
	public class ProjectileTrigger : Projectile
	{
		protected override void OnHit(Character target, HitboxManager.HitboxType hitboxType)
		{
			base.OnHit(target, hitboxType);
			// Cutscene hooks fire only when the owner carries CutsceneTriggers; otherwise nothing
			// happens.
			Owner.GetComponent<CutsceneTriggers>()?.OnHit?.Invoke();
		}
	}
}
