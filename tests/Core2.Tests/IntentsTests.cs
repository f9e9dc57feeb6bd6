/*
 * Checks that a registered intent is handled by the first FireAll and then dropped, so the second
 * FireAll handles nothing, and that TryRegister with null adds no intent.
 */
using System.Collections.Generic;
using Cyvinix.Core2.Common.IntentSystem;
using Xunit;
using Yuzu;

[Collection("Game")]
public class IntentsTests
{
	private class Greeting : IIntent
	{
		public static readonly List<Greeting> Handled = new List<Greeting>();
		[YuzuMember]
		public string Text = "Hello";
		public void Handle() => Handled.Add(this);
	}

	[Fact]
	public void RegisteredIntentsFireOnceAndAreThenForgotten()
	{
		TestGame.Ensure();
		var greeting = new Greeting();
		IntentManager.Instance.TryRegister(null);
		IntentManager.Instance.Register(greeting);
		IntentManager.Instance.FireAll();
		IntentManager.Instance.FireAll();
		Assert.Equal(new[] { greeting }, Greeting.Handled);
	}
}
