using System.Reflection;
using Cyvinix.Core1.Common.SettingsProvider;

namespace Robot.Layer2.Common
{
	/// <summary>
	/// Settings file whose keys are plain strings; it can also fill a configuration's public fields
	/// from the keys named after them.
	/// </summary>
	public class StringSettingsProvider : SettingsProvider<string>
	{
		private static readonly MethodInfo TryGetValueMethod = typeof(SettingsProvider<string>).GetMethod(nameof(TryGetValue));

		public StringSettingsProvider(string pathJson, Lime.Persistence persistence, bool observesChanges)
			: base(pathJson, persistence, observesChanges)
		{
		}

		/// <summary>
		/// Each public instance field takes the value stored under its name. A field whose key is
		/// missing, or whose value does not convert to the field's type, keeps what it had.
		/// </summary>
		public void AutoAssignTo<T>(ref T target)
		{
			// Boxed once, so the fields of a struct are set on one copy that is written back.
			object boxed = target;
			foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				var arguments = new object[] { field.Name, null };
				if ((bool)TryGetValueMethod.MakeGenericMethod(field.FieldType).Invoke(this, arguments))
				{
					field.SetValue(boxed, arguments[1]);
				}
			}

			target = (T)boxed;
		}
	}
}
