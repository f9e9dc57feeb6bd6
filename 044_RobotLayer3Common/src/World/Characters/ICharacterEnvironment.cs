/*
 * Lookups a character depends on: transform per character and environment id, enabled and
 * out-of-view checks, current environment id, and paired enabled-change subscriptions.
 */
using System;
using Lime;
using Robot.Layer3.Common.World.SpeechSystem;
using Yuzu;

namespace Robot.Layer3.Common.World.Characters
{
	public interface ICharacterEnvironment
	{
		bool TryGetCharacterTransform(string characterId, int environmentId, out CharacterTransform transform);

		bool IsCharacterEnabled(string characterId);

		bool IsCharacterOutOfView(Widget character);

		int GetEnvironmentId();

		void SubscribeOnCharacterEnabled(Action onChange);

		void UnsubscribeOnCharacterEnabled(Action onChange);
	}
}
