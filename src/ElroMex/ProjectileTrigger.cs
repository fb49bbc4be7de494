using UnityEngine;

namespace ElroMex
{
	public class ProjectileTrigger : Projectile
	{
		protected override void OnHit(Character target, HitboxManager.HitboxType hitboxType)
		{
			base.OnHit(target, hitboxType);
			// Cutscene hooks fire only when there is an owner and it carries CutsceneTriggers;
			// otherwise nothing happens.
			if (Owner != null) Owner.GetComponent<CutsceneTriggers>()?.OnHit?.Invoke();
		}
	}
}
