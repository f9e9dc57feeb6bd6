using System.Collections.Generic;
using Cyvinix.Core2.Common.ActivitiesSystem;

namespace Cyvinix.Core2.Common.GameSystem
{
	/// <summary>
	/// What the game itself adds to the frame loop of Game. Game calls it in this order: the
	/// environment, setup, logging, storages, asset bundle and fast initializing at activation;
	/// then, on later frames, the inalienable and additional initializing routines, the fonts and
	/// OnGameStart once the splash animation is over; then OnFrameUpdating and OnFrameUpdated
	/// around each update of the root, and OnRootRendered and OnRootAfterEndFrame after each render.
	/// </summary>
	public interface IGameExtension
	{
		GameEnvironmentConfig OnGetGameEnvironment();

		void OnEnvironmentSetup();

		GameInput.IExtension OnGetInputExtension();

		void OnInitializeLogging();

		void OnInitializeStorages();

		void OnInitializeAssetBundle();

		void OnFirstFastInitializing();

		/// <summary>
		/// The scene path, the animation and the marker of the splash shown while initializing.
		/// </summary>
		(string, string, string) OnGetFirstSplashFrame();

		IEnumerator<object> OnInalienableInitializing();

		IEnumerator<object> OnAdditionalInitializing();

		void OnLoadFonts();

		void OnGameStart();

		void OnFrameUpdating(float frameDelta, float gameDelta, float speedUpDelta);

		void OnFrameUpdated(float frameDelta, float gameDelta, float speedUpDelta);

		void OnRootRendered();

		void OnRootAfterEndFrame();

		void OnBackButtonPressed(BackButtonEventArgs eventArgs);
	}
}
