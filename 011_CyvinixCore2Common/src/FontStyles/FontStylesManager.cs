/*
 * Holds one process-wide set of text styles, read from a Frame whose path comes from settings.
 * Activate must run once before Instance is used, and a second call throws. The first GetStyle or
 * GetStyleIds call loads the container and indexes each direct SimpleText child by Id, paired with
 * its first SignedDistanceFieldComponent, and later calls reuse that index. If the path yields
 * nothing, an empty Frame is used instead, which gives no styles.
 */
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.SettingsProvider;
using Lime;

namespace Cyvinix.Core2.Common.FontStyles;

public class FontStylesManager
{
	public enum Setting
	{
		FontStylesContainerPath,
	}

	public static FontStylesManager Instance { get; private set; }
	
	private bool isInitialized;
	private Node stylesContainer;
	private Dictionary<string, (SimpleText text, SignedDistanceFieldComponent component)> styles;
	private readonly SettingsProvider<Setting> settingsProvider;

	private FontStylesManager(SettingsProvider<Setting> settingsProvider)
	{
		this.settingsProvider = settingsProvider;
	}

	public (SimpleText text, SignedDistanceFieldComponent component) GetStyle(string styleId)
	{
		if (!isInitialized) {
			Initialize();
		}

		if (styleId == null) {
			// A null id would make the dictionary lookup throw, so the method returns the default
			// pair with both parts null, the same result as an unknown id.
			return default;
		}
		styles.TryGetValue(styleId, out var style);
		return style;
	}

	// для TangerineListStyles, нужен для выпадающих списков
	public IEnumerable<string> GetStyleIds()
	{
		if (!isInitialized) {
			Initialize();
		}

		return styles.Keys;
	}

	private void Initialize()
	{
		isInitialized = true;
		RefreshStylesCollection();
	}

	private void RefreshStylesCollection()
	{
		stylesContainer = settingsProvider.GetValue<string>(Setting.FontStylesContainerPath).LoadOrDefault<Frame>() ?? new Frame();
		styles = new Dictionary<string, (SimpleText text, SignedDistanceFieldComponent component)>();
		foreach (var node in stylesContainer.Nodes) {
			if (node is SimpleText text) {
				// Children with the same Id overwrite each other, so the last one wins. The
				// component part is null when the text has no such component.
				styles[text.Id] = (text, text.Components.OfType<SignedDistanceFieldComponent>().FirstOrDefault());
			}
		}
	}

	public static void Activate(SettingsProvider<Setting> settings)
	{
		if (Instance != null) {
			throw new System.InvalidOperationException($"{nameof(FontStylesManager)} already activated");
		}
		Instance = new FontStylesManager(settings);
	}
}
