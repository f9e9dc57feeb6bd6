/*
 * Contract for a world character. It covers movement and rotation tuning values and speech through
 * replicas. Transforms and animation lists are looked up per environment id, and enabled and
 * attended status can be checked.
 */
using System.Collections.Generic;
using Lime;
using Robot.Layer3.Common.World.InteractionScenes;
using Robot.Layer3.Common.World.SpeechSystem;
using Yuzu;

namespace Robot.Layer3.Common.World.Characters
{
	public interface ICharacter
	{
		string Id { get; }

		float RotationSpeed { get; }

		float RotationalSpeedWhenMoving { get; }

		float MoveSpeed { get; }

		Vector2 IdleTime { get; }

		float BeforeInteractionIdleTime { get; }

		float Range { get; }

		float DecreaseWeightFactor { get; }

		bool IsRewindable { get; }

		bool IsProtagonist { get; }

		void Say(ReplicaDescription replica);

		/// <summary>
		/// The Safe variants also take an expected replica alongside the one being said or
		/// silenced.
		/// </summary>
		void SaySafe(ReplicaDescription replica, ReplicaDescription expectedReplica);

		void Quiet();

		void QuietSafe(ReplicaDescription expectedReplica);

		ReplicaDescription GetNotInterestedReplica();

		/// <summary>
		/// Nullable, so a character may have no transform for a given environment id.
		/// </summary>
		CharacterTransform? GetTransform(int forEnvironmentId);

		void Move(CharacterTransform characterTransform, object reason);

		void Animate(CharacterAnimation characterAnimation, object reason);

		void StartParallelAnimation(string animationName);

		List<string> GetAnimations(int forEnvironmentId);

		bool IsAcceptsCharacterId(string characterId);

		bool IsEnabled();

		bool IsCharacterAttended();
	}
}
