using System;
using Lime;

namespace Cyvinix.Core1.Common.Utils
{
	/// <summary>
	/// Класс помогает испильзовать <see cref="BringIntoViewModifier"/> через делегат, например:
	/// <example>
	/// Использование:
	///	<code>
	///	public override void OnRender()
	///	{
	/// //эта часть должна добавляться в обрабочик состояний виджета через <see cref="CitronBaseFrame"/>
	///		var host = new <see cref="DelegatablePositionConversionHost"/>(target =>
	///		{
	///			return this.WorldToLocal(target.TargetNode);
	///		});
	///
	///		if (Context.Current.OpenGroup(this, "BringIntoView"))
	///		{
	///			Context.Current.Parameter(host);
	///			Borrow<<see cref="BringIntoViewModifier"/>>().BringIntoView(rect);
	///		}
	///		Context.Current.CloseGroup();
	///		Context.Current.Modifier.<see cref="HandleUnaffected"/>();
	///	}
	/// </code>
	/// </example>
	/// </summary>
	public class DelegatablePositionConversionHost : IPositionConversionHost
	{
		private readonly Func<IPositionConversionTarget, Vector2?> calculatePositionForAction;

		public DelegatablePositionConversionHost(Func<IPositionConversionTarget, Vector2?> calculatePositionForAction)
		{
			this.calculatePositionForAction = calculatePositionForAction;
		}

		/// <summary>
		/// Returns whatever the delegate returns, null included.
		/// </summary>
		public Vector2? CalculatePositionFor(IPositionConversionTarget target)
		{
			return calculatePositionForAction.Invoke(target);
		}
	}
}
