/*
 * Creates projectiles from template widgets found under one owner node, keeping a cached copy of
 * each template by id. The id picks the projectile type by matching the configured line or cross
 * hammer effect id.
 */
using System.Collections.Generic;
using Lime;
using Match3.Game.Common;

namespace Match3.Game
{
	internal class ProjectileManager : Disposable
	{
		private readonly Node templatesOwner;
		private readonly Dictionary<string, Widget> templates;

		public ProjectileManager(Node templatesOwner)
		{
			this.templatesOwner = templatesOwner;
			templates = new Dictionary<string, Widget>();
		}

		public bool TryCreate(string id, int length, Direction direction, out Projectile effect)
		{
			string lineEffectId = Match3GlobalEnvironment.Instance.BonusConfig.LineSettings.ProjectileEffectId;
			// The null-conditional lets the lookup run even when no cross hammer settings exist,
			// in which case only line ids can match.
			string chFireId = Match3GlobalEnvironment.Instance.PowerUpsConfig.PowerUpsSettings.CrossHammer?.ProjectileEffectId;

			if (!templates.TryGetValue(id, out var template))
			{
				// On the first request for an id, the node is cloned and the clone is cached.
				// Later requests clone the cache, so each projectile gets its own visual.
				template = templatesOwner?.FindNode(id)?.Clone<Widget>();

				if (template != null)
				{
					templates.Add(id, template);
				}
				else
				{
					effect = null;
					return false;
				}
			}

			var visual = template.Clone<Widget>();

			if (id == lineEffectId)
			{
				effect = new LineProjectile(visual, length, direction);
			}
			else if (id == chFireId)
			{
				effect = new CrossHammerProjectile(visual, length, direction);
			}
			else
			{
				// An id that matches neither effect still leaves its template cached, but creation
				// fails.
				effect = null;
			}

			return effect != null;
		}

		protected override void PerformDispose()
		{
			// Only the cached templates are disposed here; projectiles handed out dispose their
			// own visual clones.
			foreach (var node in templates)
			{
				node.Value.UnlinkAndDispose();
			}
			templates.Clear();
		}
	}
}
