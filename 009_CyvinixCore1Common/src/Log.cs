using System;
using System.Collections.Generic;

namespace Cyvinix.Core1.Common
{
	/// <summary>
	/// The game's log. Each message goes to the OnNewMessage handlers twice over: as given (raw) and
	/// formatted with its level and the marks of the registered providers.
	/// </summary>
	public class Log
	{
		public enum Level
		{
			Debug,
			Info,
			Warning,
			Error,
			Critical,
		}

		/// <summary>
		/// Gives a short mark (such as the player or the scene) that is put before each message.
		/// </summary>
		public interface IMarkProvider
		{
			string GetMark();
		}

		public delegate void NewMessageHandler(Level level, string message, string rawMessage);

		public static Log Instance { get; } = new Log();

		public event NewMessageHandler OnNewMessage;

		private readonly List<IMarkProvider> markProviders = new List<IMarkProvider>();
		private bool isConnectedToLime;

		public void RegProvider(IMarkProvider provider)
		{
			lock (markProviders)
			{
				markProviders.Add(provider);
			}
		}

		/// <summary>
		/// Passes every message on to the engine's log as well; a second call changes nothing.
		/// </summary>
		public void ConnectBasicToLime()
		{
			if (isConnectedToLime)
			{
				return;
			}
			isConnectedToLime = true;
			var limeLogger = new Lime.Logger();
			OnNewMessage += (level, message, rawMessage) =>
			{
				if (level >= Level.Error)
				{
					limeLogger.Error(message);
				}
				else if (level == Level.Warning)
				{
					limeLogger.Warning(message);
				}
				else
				{
					limeLogger.Info(message);
				}
			};
		}

		public void Write(Level level, string rawMessage)
		{
			string marks;
			lock (markProviders)
			{
				marks = string.Concat(markProviders.ConvertAll(provider => "[" + provider.GetMark() + "]"));
			}
			OnNewMessage?.Invoke(level, $"[{level}]{marks} {rawMessage}", rawMessage);
		}

		public void Debug(string message) => Write(Level.Debug, message);

		public void Info(string message) => Write(Level.Info, message);

		public void Warning(string message) => Write(Level.Warning, message);

		public void Error(string message) => Write(Level.Error, message);

		public void Error(string message, Exception exception) => Write(Level.Error, message + ": " + exception);
	}
}
