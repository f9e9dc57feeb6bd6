using Com.Telmeria.Xamarin.Flows;

namespace SeldaNo
{
	/// <summary>
	/// An entry of the contact-us screen; each kind turns itself into its platform flow.
	/// </summary>
	public abstract class Flow
	{
		public string Label { get; }

		protected Flow(string label)
		{
			Label = label;
		}

		internal abstract IFlow ToApiFlow();
	}

	/// <summary>
	/// Opens a conversation with its own config when its label is chosen.
	/// </summary>
	public class ConversationFlow : Flow
	{
		public SeldaNoConfig Config { get; }

		public ConversationFlow(string label, SeldaNoConfig config) : base(label)
		{
			Config = config;
		}

		internal override IFlow ToApiFlow()
		{
			return new TelmeriaConversationFlow(Label, TelmeriaSupport.ToApiConfig(Config));
		}
	}
}
