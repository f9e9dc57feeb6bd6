using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Components
{
	/// <summary>
	/// Открывает страницу в браузере при нажатие на Widget.
	/// 
	/// Opens the page in the browser when clicking on the Widget.
	/// </summary>
	[TangerineRegisterComponent]
	[TangerineAllowedParentTypes(typeof(Widget))]
	[TangerineMenuPath("Input/")]
	[TangerineTooltip("Открывает страницу в браузере при нажатие на Widget." +
		"\n\nOpens the page in the browser when clicking on the Widget.")]
	public class UrlOnClickComponent : BaseOnClickComponent<UrlOnClickComponent>
	{
		private string _url;

		/// <summary>
		/// Url goes through Localize on every click rather than once when set.
		/// </summary>
		protected override void OnClick()
		{
			Environment.OpenUrl(Url.Localize());
		}

		[YuzuMember]
		public string Url
		{
			get => _url;
            [System.Obsolete("Yuzu Only")]
            set => _url = value;
		}
	}
}
