using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.Components
{
	/// <summary>
	/// [Art]
	/// Получает число в виде индекса, преобразует его в величину высоты звука, суммирует с базовой величиной и устанавливает в аудио источнике.
	///
	/// Receive index number, translates it to the pitch, summarizes it with basic value and sets to the audio source.
	/// </summary>
	[TangerineRegisterComponent]
	[TangerineMenuPath("Value Acceptors/")]
	[TangerineAllowedParentTypes(typeof(Audio))]
	[TangerineTooltip("Получает число в виде индекса, преобразует его в величину высоты звука, суммирует с базовой величиной и устанавливает в аудио источнике.\n\nReceive index number, translates it to the pitch, summarizes it with basic value and sets to the audio source.")]
	public class NumberAcceptorToAudioPitchComponent : CitronComponent<NumberAcceptorToAudioPitchComponent>, INumberAcceptor, IReferencableComponent
	{
		#region --Fields--
		
		private double number;
		
		private readonly FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent> fillStateHelper;
		
		#endregion
		
		#region --Properties--

		double INumberAcceptor.Number
		{
			// Storing through the helper marks the state changed, so the pitch is reapplied on the
			// next fill instead of immediately.
			set => fillStateHelper.SetField(ref number, ref value);
		}

		[YuzuMember, TangerineStaticProperty]
		public string Id { get; [Obsolete("Yuzu Only")] set; }

		/// <summary>
		/// Basic pitch value
		///
		/// Исходное значение высоты тона
		/// </summary>
		[TangerineTooltip("Исходное значение высоты тона\n\nBasic pitch value")]
		[YuzuMember, TangerineStaticProperty]
		public double MinValue { get; [Obsolete("Yuzu Only")] set; }

		/// <summary>
		/// Maximal pitch value
		///
		/// Максимальная высота тона
		/// </summary>
		[TangerineTooltip("Максимальная высота тона\n\nMaximal pitch value")]
		[YuzuMember, TangerineStaticProperty]
		public double MaxValue { get; [Obsolete("Yuzu Only")] set; }

		/// <summary>
		/// Size factor of the current step index
		///
		/// Значение на которое будет умножен текущий индекс шага
		/// </summary>
		[TangerineTooltip("Значение на которое будет умножен текущий индекс шага\n\nSize factor of the current step index")]
		[YuzuMember, TangerineStaticProperty]
		public double StepSize { get; [Obsolete("Yuzu Only")] set; }
		
		#endregion 

		#region --Methods--

		public NumberAcceptorToAudioPitchComponent()
		{
			// The state is used in two parts: Own starts on build, Hierarchy follows whether an
			// owner is attached.
			fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent>(true, false, FillStateInner); 
		}
		
		protected override void OnBuilt()
		{
			base.OnBuilt();
			
			fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnBuilt);
		}

		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);

			// Losing the owner stops only the Hierarchy part; Own stays started.
			if (Owner != null)
			{
				fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
			}
			else
			{
				fillStateHelper.Stop(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
			}
		}

		private void FillStateInner(bool animated)
		{
			// With a non-Audio owner nothing is written; the editor only allows Audio parents, but
			// this still guards runtime owners.
			if (!(Owner is Audio audio))
			{
				return;
			}

			// Example: MinValue 1, StepSize 0.1, MaxValue 1.5: number 3 gives 1.3, number 8 gives
			// 1.8, which is clamped to 1.5. Negative numbers clamp up to MinValue. If MaxValue is
			// below MinValue, the clamp rule of Mathf decides the result.
			audio.Pitch = (float)Mathf.Clamp(MinValue + number * StepSize, MinValue, MaxValue);
		}
		
		#endregion
	}
}
