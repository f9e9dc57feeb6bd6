/*
 * TelmeRiaManager is initialized through QuareniaInitializer with an Android service and one
 * conversation setting. The test then calls login, help, contact-us and unread-count on the
 * instance. A second direct Initialize with the same arguments must throw
 * InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Quarenia.Common.Initializer;
using Quarenia.TelmeRia;
using Quarenia.TelmeRia.Android;
using Xunit;

namespace TelmeRia.Tests
{
	/// <summary>
	/// This shares the collection with the analytics tests so the two never touch the shared
	/// initializer concurrently.
	/// </summary>
	[Collection("QuareniaInitializer")]
	public class TelmeRiaManagerTests
	{
		[Fact]
		public void SupportCallsReachTheSdkAndASecondInitializeIsRejected()
		{
			var settings = new TelmeRiaApplicationSettings("key", "support.example", "app", "secret", false, true, true, 1);
			var conversations = new[] { new TelmeRiaConversationSettings("Bug", new[] { "bug" }, "Hello") };
			// The factory returns a new Activity each time the service asks for one.
			var service = new AndroidTelmeRiaServiceImpl(() => new Activity());

			QuareniaInitializer.Instance.TelmeRia(service, settings, conversations);

			var manager = TelmeRiaManager.Instance;
			Assert.NotNull(manager);
			manager.Login("id", "name", "mail@support.example");
			var fields = new Dictionary<string, string[]> { ["platform"] = new[] { "dropdown", "Android" } };
			manager.ShowHelp(new Dictionary<string, object> { ["level"] = 3 }, fields, new List<string> { "vip" }, new List<string> { "opened help" });
			// Contact-us is called with null for its first argument and empty tag and action
			// lists.
			manager.ShowContactUs(null, fields, new List<string>(), new List<string>());
			manager.RequestUnreadMessagesCount();

			// The manager was already initialized through QuareniaInitializer, so initializing it
			// again is rejected.
			Assert.Throws<InvalidOperationException>(() => TelmeRiaManager.Initialize(service, settings, conversations));
		}
	}
}
