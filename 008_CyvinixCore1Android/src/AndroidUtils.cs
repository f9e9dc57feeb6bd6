/*
 * Reaches the hidden android.os.SystemProperties class through Java reflection to read and write
 * system properties, and reads a file's text by running /system/bin/cat as a child process. The
 * class and its get and set methods are looked up lazily, once each, and cached, so only the first
 * property call pays the reflection cost.
 */
using System;
using System.IO;
using System.Text;
using Android.OS;
using Java.IO;
using Java.Lang;
using Java.Lang.Reflect;
using Double = System.Double;
using Exception = Java.Lang.Exception;
using File = Java.IO.File;
using String = Java.Lang.String;

namespace Cyvinix.Core1.Android
{
	public static class AndroidUtils
	{
		public static string GetSystemProperty(string propertyName)
		{
			// Returns null when the class or method lookup produced null; otherwise the Java
			// result is converted to a .NET string.
			var value = SystemPropertiesGetMethod.Value?.Invoke(null, new String(propertyName));
			return value == null ? null : value.ToString();
		}
		
		public static string SetSystemProperty(string propertyName, string propertyValue)
		{
			var value = SystemPropertiesSetMethod.Value?.Invoke(null, new String(propertyName), new String(propertyValue));
			return value == null ? null : value.ToString();
		}
		
		public static bool TryReadFileBySystemProcess(string path, out string content)
		{
			content = null;
			try {
				// Any failure, including a process that cannot start, is caught and logged, and
				// the method returns false with content left null.
				var stream = new ProcessBuilder("/system/bin/cat", path).Start()?.InputStream;
				if (stream == null) {
					Common.Log.Instance.Info("Can not create system process to read file " + path);
					return false;
				}
				using var streamReader = new StreamReader(stream, Encoding.UTF8);
				content = streamReader.ReadToEnd();
			} catch (System.Exception e) {
				Common.Log.Instance.Info("Failed to read " + path + ". Error " + e.Message);
				return false;
			}

			return true;
		}

		static readonly Lazy<Class> SystemPropertiesClass = new(() => Class.ForName("android.os.SystemProperties"));
		
		static readonly Lazy<Method> SystemPropertiesSetMethod = new(() => SystemPropertiesClass.Value?.GetDeclaredMethod("set", Class.FromType(typeof(String)), Class.FromType(typeof(String))));

		static readonly Lazy<Method> SystemPropertiesGetMethod = new(() => SystemPropertiesClass.Value?.GetDeclaredMethod("get", Class.FromType(typeof(String))));
	}
}
