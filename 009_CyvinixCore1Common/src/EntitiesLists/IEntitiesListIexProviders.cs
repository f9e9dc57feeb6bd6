using System.Collections.Generic;
using Cyvinix.Core1.Common.Utils;
namespace Cyvinix.Core1.Common.EntitiesLists;

/// <summary>
/// Интерфейс провайдера списка сущностей <br />
/// Provider interface entities list.
/// </summary>
public interface IEntitiesListProvider
{
	/// <summary>
	/// Raised when the enumerated entities change; readers should enumerate again.
	/// </summary>
	SubscriptionHelper Changed { get; }

	IEnumerable<IListEntity> EnumerateEntities();
}

/// <summary>
/// Интерфейс компонента списка сущностей, принимающего провайдер во время работы <br/>
/// Entities list component interface accepting a runtime provider.
/// </summary>
public interface IEntitiesListComponent : IEntitiesListProvider, IObjectAcceptor<IEntitiesListProvider>
{
	/// <summary>
	/// Replaces the list source at run time while the component keeps acting as a provider itself.
	/// </summary>
	void ProvideRuntimeListProvider(IEntitiesListProvider provider);
}
