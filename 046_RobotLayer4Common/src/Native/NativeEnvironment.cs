using System;

namespace Robot.Layer4.Common.Native
{
	/// <summary>
	/// Используется для хранения раличных классов, через которые приложение
	/// взаимодействует с нативом.
	/// </summary>
	public static class NativeEnvironment
	{
		/// <summary>
		/// Доступ к <see cref="INativeEnvironment"/>.
		/// </summary>
		/// <value>Экземпрял реализующий нативные вызовы.</value>
		public static INativeEnvironment Instance { get; private set; } = null;

		/// <summary>
		/// Должно быть вызвано в начале приложения, до доступа к <see cref="Instance"/>.
		/// </summary>
		/// <param name="instance">Экземпляр <see cref="INativeEnvironment"/>.</param>
		public static void Initialize(INativeEnvironment instance)
		{
			// Allows one initialization only; a second call throws rather than replacing the
			// native link.
			if (Instance != null)
			{
				throw new InvalidOperationException("NativeEnvironment already initialized");
			}
			// A null argument is accepted and leaves Initialize callable again.
			Instance = instance;
		}
	}
}
