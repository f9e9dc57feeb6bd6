/*
 * Click handler for a button that starts authorization through the configured service provider.
 */
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Components;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.Extensions;
using Lime;
using Yuzu;


namespace CyvaNex.Common.Authorization
{
	[TangerineMenuPath("Authorization/")]
	[TangerineRegisterComponent]
	[TangerineAllowedParentTypes(typeof(Button))]
	[TangerineTooltip("Нужен для того чтоб вызвать авторизацию в социальной сети по нажатию на виджет.\n\nIt is needed in order to call authorization in the social network by clicking on the widget.")]
	public class AuthorizationButtonComponent : BaseOnClickComponent<AuthorizationButtonComponent>
	{
		private IAuthorizationServiceProvider		authorizationType;

		[YuzuMember]
		[TangerineStaticProperty]
		public IAuthorizationServiceProvider		AuthorizationType
		{
			get { return authorizationType; }
			[System.Obsolete("Yuzu Only")]
			set { authorizationType = value; }
		}


		protected override void OnClick()
		{
			// Each link is null-checked, so a missing provider or a provider without a service
			// makes the click do nothing; null as preferred account makes the dummy Apple service
			// fall back to its environment's default test account.
			AuthorizationType?.GetAuthorization()?.Authorize(null);
		}
	}
}
