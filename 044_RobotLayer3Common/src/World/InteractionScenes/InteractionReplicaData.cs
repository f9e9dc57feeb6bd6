namespace Robot.Layer3.Common.World.InteractionScenes {
	using System;
	using System.Collections.Generic;
	using Yuzu;

	/// <summary>
	/// Matches several progress values. An empty list never matches.
	/// </summary>
	public class InteractionMultiProgressReplicaData: InteractionReplicaData, IInteractionProgressData {
		[YuzuMember]
		public List<int> Progresses { get; [Obsolete("Yuzu Only")]private set; } = new List<int>();

		bool IInteractionProgressData.IsProgressAcceptable(int progress) {
			return Progresses.Contains(progress);
		}
	}

	public class InteractionBaseData: IInteractionData {
		/// <summary>
		/// Вероятность выпадения сцены. Интеракция берет рандомную сцену, с учетом весов.
		/// </summary>
		[YuzuMember]
		public int Weight { get; [Obsolete("Yuzu Only")]set; } = 100;
		[YuzuMember]
		public string CharacterId { get; [Obsolete("Yuzu Only")]set; } = "";

		public virtual Robot.Layer3.Common.World.SpeechSystem.ReplicaDescription GetReplicaDescription() {
			return Robot.Layer3.Common.World.SpeechSystem.ReplicaDescription.BuildEmpty();
		}

		public virtual string GetScene() {
			return string.Empty;
		}

		/// <summary>
		/// The base returns 0 and does not return Weight; subclasses must override this to take
		/// part in the weighted pick.
		/// </summary>
		public virtual int GetWeight() {
			return 0;
		}
		
		public string GetCharacterId() {
			return CharacterId;
		}
	}

	public class InteractionProgressReplicaData: InteractionReplicaData, IInteractionProgressData {
		/// <summary>
		/// По умолчанию чел на все 4 ситуации говорит одну и ту же реплику.
		/// Если нужно чтобы чел говорил в 4 разных ситуациях по разному - Progress=от 1 до 4.
		/// При получении списка интеракций для объекта из прогерссом 1, будут возвразщены интеракции с прогресса 0 и с прогрессом 1.
		/// </summary>
		[YuzuMember]
		public int Progress { get; [Obsolete("Yuzu Only")]set; }

		/// <summary>
		/// Matches only the exact value; this check does not also accept progress 0.
		/// </summary>
		bool IInteractionProgressData.IsProgressAcceptable(int progress) {
			return progress == Progress;
		}
	}

	public class InteractionMultiProgressSceneData: InteractionSceneData, IInteractionProgressData {
		[YuzuMember]
		public List<int> Progresses { get; [Obsolete("Yuzu Only")]private set; } = new List<int>();

		bool IInteractionProgressData.IsProgressAcceptable(int progress) {
			return Progresses.Contains(progress);
		}
	}

	public class InteractionProgressSceneData: InteractionSceneData, IInteractionProgressData {
		[YuzuMember]
		public int Progress { get; [Obsolete("Yuzu Only")]set; }

		bool IInteractionProgressData.IsProgressAcceptable(int progress) {
			return progress == Progress;
		}
	}
}
