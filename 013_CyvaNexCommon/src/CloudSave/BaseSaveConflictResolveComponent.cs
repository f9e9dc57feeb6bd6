using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.CyvinixLifeCycle;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace CyvaNex.Common.CloudSave
{
	/// <summary>
	/// Это компонент, который можно "повешать на кнопку". Он будет разрешать конфликт с облачным сейвом либо
	/// в локальную сторону, либо в серверную, все зависит от настроек компонента, также он же может показать дату
	/// изменения сейва, который находится на конфликте.
	///
	/// This is a component that can be "hung on a button". It will resolve the conflict with the cloud save
	/// either to the local side or to the server, it all depends on the settings of the component,
	/// it can also show the change date of the save, which is in conflict.
	/// </summary>
	[TangerineRegisterComponent]
	[TangerineMenuPath("Cloud Save/")]
	[TangerineTooltip(
@"Это компонент, который можно ""повешать на кнопку"". Он будет разрешать конфликт с облачным сейвом либо
в локальную сторону, либо в серверную, все зависит от настроек компонента, также он же может показать дату
изменения сейва, который находится на конфликте.

This is a component that can be ""hung on a button"". It will resolve the conflict with the cloud save
either to the local side or to the server, it all depends on the settings of the component,
it can also show the change date of the save, which is in conflict.")]
	public abstract partial class BaseSaveConflictResolveComponent<C> :
		CyvinixComponent<C>,
		IPropertyLocker
		where C : BaseSaveConflictResolveComponent<C>
	{
		/// <summary>
		/// Created in CtorPartial; it fills through the virtual FillState.
		/// </summary>
		protected FillStateHelper FillStateHelper;

		private ISubscription subscription;

		private LimeReferenceHelper<ITextAcceptor> changeDateReferenceHelper;

		[YuzuMember]
		public ResolveSaveResult ResolveTo { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip(
			@"Lime-ссылка на NumberAcceptor, в который присваивать текущий уровень до которого дошел игрок

Lime-link to NumberAcceptor, in which to assign the number of current match-3 level for the player")]
		public LimeReferenceHelper<ITextAcceptor> ChangeDateReference
		{
			get => changeDateReferenceHelper;
			// SyncSetWith copies into the helper created in the constructor, so that instance is
			// kept for the component's whole life.
			set => changeDateReferenceHelper.SyncSetWith(value);
		}

		private LimeReferenceHelper<Widget> resolveButtonReferenceHelper;

		/// <summary>
		/// Lime-link to the widget, clicking on which will resolve conflict
		/// </summary>
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip(
			@"Lime-ссылка на виджет, клик по которому будет разрешать конфликт

Lime-link to the widget, clicking on which will resolve conflict")]
		public LimeReferenceHelper<Widget> ResolveButtonReference
		{
			get => resolveButtonReferenceHelper;
			set => resolveButtonReferenceHelper.SyncSetWith(value);
		}

		public BaseSaveConflictResolveComponent()
		{
			// Both helpers must exist before any deserializer call to the setters, which forward
			// into them.
			changeDateReferenceHelper = new LimeReferenceHelper<ITextAcceptor>(this,
				"ChangeDate");
			resolveButtonReferenceHelper = new LimeReferenceHelper<Widget>(this,
				"ResolveButton");

			// Runs after the helpers are built, so partial code can rely on them.
			CtorPartial();
		}

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();
			// Filling runs only while the owner is in the game and stops when it leaves or is
			// removed.
			if (Owner?.IsInGame() == true)
				FillStateHelper.Start();
			else
				FillStateHelper.Stop();
		}

		private void CleanState()
		{
			// Throws if no subscription was ever stored.
			subscription.Unsubscribe();
		}

		protected virtual void FillState(bool animated)
		{
			// A ResolveTo value other than Local or Server gives null here, and reading ChangeDate
			// then throws.
			var storage = GetStorage();
			var changeDateAcceptors = changeDateReferenceHelper.EnumerateReferencedInstances();
			foreach (var textAcceptor in changeDateAcceptors)
			{
				// "g" is the general short date/time pattern, formatted with the current culture.
				textAcceptor.Text = storage.ChangeDate.ToString("g");
			}
		}

		private void OnClick()
		{
			// Values other than Local and Server do nothing on click.
			switch (ResolveTo)
			{
				case ResolveSaveResult.Local:
					CloudSaveManager.Instance.ResolveConflictToLocal();
					break;
				case ResolveSaveResult.Server:
					CloudSaveManager.Instance.ResolveConflictToServer();
					break;
			}
		}

		protected SharedStorage GetStorage()
		{
			switch (ResolveTo)
			{
				case ResolveSaveResult.Local:
					return AsyncStorage2<SharedStorage>.Instance;
				case ResolveSaveResult.Server:
					return CloudSaveManager.Instance.ServerSave;
				default:
					return null;
			}
		}

		public virtual bool IsPropertyLocked(string propertyName, bool isExternal)
		{
			// Only external edits are blocked; the component may still change its own properties.
			if (!isExternal)
				return false;
			switch (propertyName)
			{
				case nameof(ChangeDateReference):
				case nameof(ResolveButtonReference):
					return true;
				default:
					return false;
			}
		}
		
		private void SubscribeWidget(Widget widget)
		{
			// Each call adds another handler, so subscribing a widget twice makes one click
			// resolve twice.
			widget.Clicked += OnClick;
		}

		private void UnsubscribeFromWidget(Widget widget)
		{
			widget.Clicked -= OnClick;
		}
	}
}
