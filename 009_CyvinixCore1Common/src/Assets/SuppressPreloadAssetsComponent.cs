using Lime;

namespace Cyvinix.Core1.Common.Assets;

/// <summary>
/// Если этот компонент встречается на пути в иераррхии, то дальше предзагрузка ассетов не пойдет
/// If this component occurs on the way in the hierarchy, then the preloading of assets will not go further
/// </summary>
[TangerineRegisterComponent]
[TangerineMenuPath("Assets/")]
[TangerineTooltip("Если этот компонент встречается на пути в иераррхии, то дальше предзагрузка ассетов не пойдет\nIf this component occurs on the way in the hierarchy, then the preloading of assets will not go further")]
public class SuppressPreloadAssetsComponent : NodeComponent, Extensions.WidgetExtensions.IAssetsPreloadSuppressor
{ }
