using System.Collections.Generic;
using Lime;

/* Why there are two static classes with the same API for 99%?
 *
 * Because PowerUp's context differ. One needs to get data from a world, other from a level,
 * the third deduce it from static types stored into Setup.
 *
 * Conscious refactoring to revert follows the first reasonable request for feature to rely on optional
 * parameter instead of passing context directly.
 */

namespace Match3.Game
{
	/// <summary>
	/// Power-up unlocking that depends on a context of type C. There is one independent provider
	/// per C.
	/// </summary>
	public static class PowerUps<C>
	{
		public interface IExtensionProvider
		{
			C DefaultContext { get; }
			List<PowerUpType> GetUnlocked(C context);
			void ShowPowerUpAvailableInfo(PowerUpType powerUpType, Widget view);
		}

		/// <summary>
		/// The provider must be set before any call, otherwise calls throw NullReferenceException.
		/// </summary>
		public static IExtensionProvider ExtensionProvider { private get; set; }

		public static List<PowerUpType> GetUnlocked(C context = default)
		{
			// A null or default context falls back to the provider's own. For value types,
			// default(C) compares as non-null and is passed through unchanged.
			return ExtensionProvider.GetUnlocked(Equals(context, null) ? ExtensionProvider.DefaultContext : context);
		}

		public static void ShowPowerUpAvailableInfo(PowerUpType type, Widget view)
		{
			ExtensionProvider.ShowPowerUpAvailableInfo(type, view);
		}
	}

	/// <summary>
	/// Power-up counts, spending and investment levels, delegated to a single provider. It must be
	/// set before use.
	/// </summary>
	public static class PowerUps
	{
		public interface IExtensionProvider
		{
			event System.Action<PowerUpType> CountChanged;

			int GetCount(PowerUpType type);
			int GetInvestmentLevel(PowerUpType type);
			void Spend(PowerUpType type);
		}

		public static IExtensionProvider ExtensionProvider { private get; set; }

		/// <summary>
		/// Handlers attach to the current provider. Replacing the provider leaves them attached to
		/// the old one.
		/// </summary>
		public static event System.Action<PowerUpType> CountChanged
		{
			add => ExtensionProvider.CountChanged += value;
			remove => ExtensionProvider.CountChanged -= value;
		}

		public static int GetInvestmentLevel(this PowerUpType type) => ExtensionProvider.GetInvestmentLevel(type);

		public static void Spend(this PowerUpType type) => ExtensionProvider.Spend(type);

		public static int GetCount(this PowerUpType type) => ExtensionProvider.GetCount(type);
	}
}
