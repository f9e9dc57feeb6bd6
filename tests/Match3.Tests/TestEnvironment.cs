// Test helper: a host provider for the match-3 game that hands out default settings and the level board provider, and no window, sound or scene.
using System;
using System.Collections.Generic;
using System.Reflection;
using Lime;
using Match3.Game;

namespace Match3.Tests
{
	public class TestEnvironment : DispatchProxy
	{
		private readonly Dictionary<Type, object> settings = new Dictionary<Type, object>();

		private readonly LevelInfoEnsureBoardProvider boardProvider = new LevelInfoEnsureBoardProvider();

		private static bool installed;

		public static void Install()
		{
			if (!installed) {
				Match3GlobalEnvironment.Instance.ExtensionProvider = Create<Match3GlobalEnvironment.IExtensionProvider, TestEnvironment>();
				installed = true;
			}
		}

		protected override object Invoke(MethodInfo method, object[] args)
		{
			var type = method.ReturnType;
			if (type == typeof(void)) {
				return null;
			}
			if (type == typeof(Match3GlobalEnvironment.IBoardProvider)) {
				return boardProvider;
			}
			if (type == typeof(string)) {
				return string.Empty;
			}
			if (type.IsValueType) {
				return Activator.CreateInstance(type);
			}
			if (type.IsClass && !typeof(Node).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null) {
				if (!settings.TryGetValue(type, out var value)) {
					settings[type] = value = Activator.CreateInstance(type);
				}
				return value;
			}
			return null;
		}
	}
}
