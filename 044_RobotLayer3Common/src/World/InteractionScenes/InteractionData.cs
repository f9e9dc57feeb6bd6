/*
 * Holds two Yuzu-serialized interaction variants: a sprite with an interactive scene path, and
 * plain replica text with no scene. Each converts its content into a ReplicaDescription and
 * reports the Weight inherited from the base. Setters are marked Obsolete so assignments outside
 * deserialization produce compiler warnings.
 */
using System;
using Lime;
using Robot.Layer3.Common.World.SpeechSystem;
using Yuzu;

namespace Robot.Layer3.Common.World.InteractionScenes
{
	public class InteractionSceneData : InteractionBaseData
	{
		[YuzuMember]
		public SerializableTexture Sprite
		{
			get => sprite;
			[Obsolete("Yuzu Only")]set => sprite = value;
		}
		SerializableTexture sprite;

		[YuzuMember]
		[TangerineFileProperty(new[] { "tan", "scene" })]
		public string InteractiveScenePath
		{
			get => interactiveScenePath;
			[Obsolete("Yuzu Only")]set => interactiveScenePath = value;
		}
		string interactiveScenePath;

		/// <summary>
		/// Uses empty text together with the sprite.
		/// </summary>
		public override ReplicaDescription GetReplicaDescription()
		{
			return new ReplicaDescription(string.Empty,
				Sprite,
				false);
		}

		public override string GetScene()
		{
			return InteractiveScenePath;
		}

		public override int GetWeight()
		{
			return Weight;
		}
	}

	public class InteractionReplicaData : InteractionBaseData
	{
		[YuzuMember]
		public string Replica
		{
			get => replica;
			[Obsolete("Yuzu Only")]set => replica = value;
		}
		string replica;

		/// <summary>
		/// Leaves Replica null until it is assigned.
		/// </summary>
		public InteractionReplicaData()
		{
		}

		public InteractionReplicaData(string replica)
		{
			Replica = replica;
		}

		public override ReplicaDescription GetReplicaDescription()
		{
			return new ReplicaDescription(Replica,
				null,
				false);
		}

		/// <summary>
		/// Replica interactions have no scene, so this returns null.
		/// </summary>
		public override string GetScene()
		{
			return null;
		}

		public override int GetWeight()
		{
			return Weight;
		}
	}
}
