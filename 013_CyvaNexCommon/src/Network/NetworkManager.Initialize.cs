using System.Threading.Tasks;
using CyvaNex.Common.Quarenia;
using Quarenia.Network;
using Quarenia.Network.RequestActions;

namespace CyvaNex.Common.Network
{
	public partial class NetworkManager
	{
		/// <summary>
		/// Follows the platform network manager and the external environment, and asks the IPv6
		/// address service once now and again every IpV6UpdateIntervalSeconds.
		/// </summary>
		private void Initialize()
		{
			QuareniaInitializer.Instance.UseNetwork();
			DirectManager.Changed += OnModelChanged;
			externalEnvironment?.Changed.Subscribe(ref externalEnvironmentSubscription, null, Changed.Notify);
			fillStateHelper.Start();
			if (string.IsNullOrEmpty(environment?.IpV6ServerAddress)) {
				return;
			}
			var action = HttpRequestActionBuilder.Create()
				.SetUrl(environment.IpV6ServerAddress)
				.SetRequestType(HttpRequestType.Get)
				.Build();
			ipV6Request = DirectManager.ExecuteRequest(action, environment.IpV6ResponseHandler, RequestParams.Default);
			ipV6Request.Changed += OnIpV6ChangedChanged;
			_ = RepeatIpV6RequestAsync();
		}

		private async Task RepeatIpV6RequestAsync()
		{
			while (!ipV6Request.IsDisposed) {
				await Task.Delay(environment.IpV6UpdateIntervalSeconds);
				ipV6Request.Repeat();
			}
		}
	}
}
