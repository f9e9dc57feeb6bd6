using System;
using Lime;
using Exception = System.Exception;

namespace Cyvinix.Core1.Common.Assets;
using Cit = Cyvinix.Core1.Common.Assets.AssetsManager;

/// <summary>
/// This class is basically equivalent to Asset from Tangerine. However, it has several differences:
/// - It is not tied to a component. This means that an object can be declared without an owner and describe
///  in what manner this element should: be fetched. This is analogous to the Tangerine editor where the Asset
///  object as such is just a resource data structure that can be placed in the document and stored as a property
///  reference
/// - It has an optional factory, which, together with the asset ID, notes that it is a single instance within the scene
/// - We have removed the isRequired, if it is no longer ignored
/// </summary>
/// <typeparam name="T">Тип загружаемой сущности</typeparam>
public class LoadOnceAssetNode<T> where T : Node
{
	private readonly string path;
	private readonly Func<T> factory;
	private readonly bool ignoreExternals;
	private readonly Cit.PreloadAssetsType preloadAssets;
	private T value;
	private bool valueLoaded = false;

	/// <summary>
	/// Загруженная сущность.
	/// </summary>
	public T Value
	{
		get
		{
			// Only a completed load sets the flag, so a load that throws is retried on the next
			// read; a null result is cached like any other.
			if (valueLoaded == true)
			{
				return value;
			}

			// Loaded lazily on first access with a mutable cache policy; the optional factory and
			// preload choice pass through unchanged.
			value = Cit.Instance.Get<T>(
				new Cit.LoadingDescriptor(path,
					Cit.CachePolicy.Mutable,
					preloadAssets,
					factory,
					null,
					ignoreExternals,
					true),
				true,
				false).Value;
			// Set after assignment so later reads return the same instance without calling the
			// manager again.
			valueLoaded = true;

			return value;
		}
	}

	/// <summary>
	/// Конструктор.
	/// </summary>
	/// <param name="path">Путь к ассету (тому же, что и для обычных ассетов).</param>
	/// <param name="preloadAssets">Добавить ли ассет в preload list (также, как и для обычных ассетов).</param>
	/// <param name="factory">Фабрика, которая создаёт инстанс (также, как и для обычных ассетов).</param>
	/// <param name="ignoreExternals">Запретить внешние ссылки? (также, как и для обычных ассетов)</param>
	public LoadOnceAssetNode(
		string path,
		Cit.PreloadAssetsType preloadAssets,
		Func<T> factory = null,
		bool ignoreExternals = false)
	{
		// A null path fails here at construction rather than later inside the first Value read.
		this.path = path ?? throw new Exception("path can not be null");
		this.factory = factory;
		this.ignoreExternals = ignoreExternals;
		this.preloadAssets = preloadAssets;
	}
}
