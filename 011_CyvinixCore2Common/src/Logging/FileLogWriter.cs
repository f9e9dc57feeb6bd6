/*
 * Writes each log message to a text file through a background helper. Activate subscribes to
 * Log.Instance.OnNewMessage and each message is queued. The worker then appends each batch,
 * opening the file lazily and flushing after every batch.
 */
namespace Cyvinix.Core2.Common.Logging
{
	using System.IO;

	using Cyvinix.Core2.Common.GameSystem;
	using Cyvinix.Core1.Common;
	using Cyvinix.Core1.Common.SettingsProvider;
	using Cyvinix.Core1.Common.Utils;

	public class FileLogWriter
	{
		readonly SettingsProvider<Setting> settingsProvider;
		string filePath;
		volatile StreamWriter streamWriter;
		readonly BackgroundProcessingHelper<string> backgroundProcessingHelper;

		public enum Setting
		{
			LogFilePath,
		}

		public FileLogWriter(SettingsProvider<Setting> settingsProvider) : this()
		{
			this.settingsProvider = settingsProvider;
		}

		public FileLogWriter(string logFilePath) : this()
		{
			filePath = logFilePath;
		}

		FileLogWriter()
		{
			backgroundProcessingHelper = new BackgroundProcessingHelper<string>(
				messages =>
				{
					try
					{
						// The file is opened only at the first batch, so filePath must be set by
						// then, and later path changes are not picked up. If opening fails, the
						// writer stays null and the next batch retries.
						if (streamWriter == null)
							streamWriter = File.AppendText(GameEnvironment.GetDataCustomFilePath(filePath));

						foreach (string message in messages)
						{
							streamWriter.WriteLine(message);
						}

						streamWriter.Flush();
					}
					catch (System.Exception e)
					{
						System.Console.WriteLine(e);
					}
				}
			);
		}

		public void Activate()
		{
			if (settingsProvider == null)
			{
				Log.Instance.OnNewMessage += OnNewMessage;
				return;
			}

			// When a settings provider is given but holds no LogFilePath, nothing is subscribed
			// and no file is written.
			if (settingsProvider.TryGetValue<string>(Setting.LogFilePath, out string logFilePath))
			{
				this.filePath = logFilePath;
				Log.Instance.OnNewMessage += OnNewMessage;
			}
		}

		public void Deactivate()
		{
			Log.Instance.OnNewMessage -= OnNewMessage;
		}

		void OnNewMessage(Log.Level level, string message, string rawMessage)
		{
			backgroundProcessingHelper.ProcessData(message);
		}
	}
}
