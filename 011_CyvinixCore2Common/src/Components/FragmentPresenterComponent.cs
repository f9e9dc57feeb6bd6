using Lime;
using System;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.Extensions;
using Yuzu;

namespace Cyvinix.Core2.Common.Components
{
	/// <summary>
	/// [Art]
	/// Нужен для открытия фрагмента или закрытия первого попавшегося фрагмента,
	/// которому принадлежит виджет, по нажатию.
	///
	/// It is needed to open a fragment or close the first available fragment to which the widget belongs,
	/// by clicking.
	/// </summary>
	[TangerineRegisterComponent]
	[TangerineMenuPath("Input/")]
	[TangerineTooltip("[Art]\nНужен для открытия фрагмента или закрытия первого попавшегося фрагмента,\nкоторому принадлежит виджет, по нажатию.\n\nIt is needed to open a fragment or close the first available fragment to which the widget belongs,\nby clicking.")]
	public class FragmentPresenterComponent : CitronComponent<FragmentPresenterComponent>
	{
		public enum AdvancePreloadType
		{
			None,
			SceneOnly,
			Full
		}
		
		private readonly FillStateHelper fillStateHelper;
		private ISubscription subscription;
		private Widget clickedWidget;
		private string fragmentPath;
		private Activity.AddMode mode;
		private bool isClosesCurrentFragment;
		private bool asynchronous = true;
		private bool preloadAssets = true;
		
		private AdvancePreloadType advancePreloadAssets;

		public FragmentPresenterComponent()
		{
			fillStateHelper = new FillStateHelper(
				false,
				true,
				false,
				null,
				StartState,
				CleanState
			);
		}
		
		protected override void OnInGameOwnerChanged()
		{ 
			base.OnInGameOwnerChanged();
			
			if (Owner?.IsInGame() == true)
			{
				fillStateHelper.Start();
			}
			else
			{
				fillStateHelper.Stop();
			}
		}
		
		private void StartState()
		{
			// Non-widget owners get no click handling, but advance preloading below still runs.
			if (Owner.AsWidget is { } widget)
			{
				widget.Clicked += PresentFragment;
				clickedWidget = widget;
			}
			
			// Advance preload is skipped when FragmentPath is empty. SceneOnly loads the scene
			// without atlases; Full also loads all atlases. The load is kept in a permanent cache
			// while subscribed.
			if (AdvancePreloadAssets != AdvancePreloadType.None && 
			    !string.IsNullOrEmpty(FragmentPath))
			{
				AssetsManager.Instance.Subscribe(
					ref subscription,
					new AssetsManager.LoadingDescriptor(
						FragmentPath, 
						AssetsManager.CachePolicy.Singleton, 
						AdvancePreloadAssets == AdvancePreloadType.SceneOnly ? AssetsManager.PreloadAssetsType.None : AssetsManager.PreloadAssetsType.Always),
					_ => { });
			}
		}
		
		private void CleanState()
		{
			if (clickedWidget != null)
			{
				clickedWidget.Clicked -= PresentFragment;
				clickedWidget = null;
			}
			
			// Dropping the subscription ends the advance preload hold; it is nulled so a later
			// StartState subscribes afresh.
			subscription?.Unsubscribe();
			subscription = null;
		}

		private void PresentFragment()
		{
			Fragment closestFragment = null;
			var owner = Owner;
			
			// Walks up from the owner to the nearest Fragment ancestor, including the owner
			// itself. If none is found, the click does nothing, even when FragmentPath is set.
			while (owner != null)
			{
				if (owner is Fragment f)
				{
					closestFragment = f;
					break;
				}

				owner = owner.Parent;
			}

			if (closestFragment == null)
			{
				return;
			}

			if (!string.IsNullOrEmpty(FragmentPath))
			{
				// The last argument inverts Asynchronous: passing true means the load runs
				// synchronously.
				WidgetExtensions.LoadInGameAssetAsync<Fragment>(FragmentPath,
					nextFragment =>
					{
						if (nextFragment != null)
						{
							var activity = ActivityManager.Instance.GetActivity();
							// Owner is read when the load completes, not when clicked, so it may
							// have changed if loading was asynchronous.
							activity.AddFragment(nextFragment, Mode, Fragment.BehaviourType.Independent, Owner);
						}

						// The current fragment is closed after the new one is added, even when
						// loading returned null.
						if (IsClosesCurrentFragment)
						{
							closestFragment.RemoveFromActivity();
						}
					},
					PreloadAssets,
					!Asynchronous);
				
				// Returns here so the close below does not run a second time; with a path set,
				// closing happens inside the callback.
				return;
			}
			
			// With no path, the click only closes the owning fragment when that option is set.
			if (IsClosesCurrentFragment)
			{
				closestFragment.RemoveFromActivity();
			}
		}

		#region YUZU

		[TangerineFileProperty(new[] { "tan" })]
		[YuzuMember]
		public string FragmentPath
		{
			get => fragmentPath;
			[Obsolete("Yuzu Only")]
			set => fragmentPath = value;
		}

		[YuzuMember]
		public Activity.AddMode Mode
		{
			get => mode;
			[Obsolete("Yuzu Only")]
			set => mode = value;
		}

		[YuzuMember]
		[TangerineDisplayName("ClosesOwnerFragment")]
		public bool IsClosesCurrentFragment
		{
			get => isClosesCurrentFragment;
			[Obsolete("Yuzu Only")]
			set => isClosesCurrentFragment = value;
		}

		/// <summary>
		/// Avoids ANR, everything will live on click, but player input
		/// will be blocked until the scene loads in the background
		///
		/// Позволяет избежать ANR, все будет жить после клика,
		/// но ввод игрока будет заблокирован, пока сцена не загрузится
		/// в фоне
		/// </summary>
		[TangerineTooltip("Позволяет избежать ANR, все будет жить после клика,\nно ввод игрока будет заблокирован, пока сцена не загрузится\nв фоне\nAvoids ANR, everything will live on click, but player input\nwill be blocked until the scene loads in the background")]
		[YuzuMember]
		public bool Asynchronous
		{
			get => asynchronous;
			[Obsolete("Yuzu Only")]
			set => asynchronous = value;
		}

		/// <summary>
		/// Whether it is necessary to preload textures for the scene during background loading after a click
		///
		/// Надо ли предзагружать текстуры для сцены во время фоновой загрузки после клика
		/// </summary>
		[TangerineTooltip("Надо ли предзагружать текстуры для сцены во время фоновой загрузки после клика\nWhether it is necessary to preload textures for the scene during background loading after a click")]
		[YuzuMember]
		public bool PreloadAssets
		{
			get => preloadAssets;
			[Obsolete("Yuzu Only")]
			set => preloadAssets = value;
		}

		/// <summary>
		/// Whether to preload the target scene before the player clicks, i.e. much in advance
		///
		/// Предзагржать ли целевую сцену до клика игрока, т.е. сильно заранее
		/// </summary>
		[TangerineTooltip("Предзагржать ли целевую сцену до клика игрока, т.е. сильно заранее\nWhether to preload the target scene before the player clicks, i.e. much in advance")]
		[TangerineStaticProperty, YuzuMember]
		public AdvancePreloadType AdvancePreloadAssets
		{
			get => advancePreloadAssets;
			[Obsolete("Yuzu Only")]
			set => advancePreloadAssets = value;
		}

		#endregion
	}
}
