/*
 * Loads a keyed settings dictionary from a main asset and an optional override asset beside it,
 * and converts stored values to the requested type when read. Initialize runs once from the read
 * paths. It can subscribe to changes in both assets, then starts a fill-state helper whose
 * callback runs Reload to rebuild the merged dictionary. Reads look up key.ToString() and convert
 * scalars, arrays, lists or dictionaries element by element.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using Lime;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Assets;

using Cyvinix.Core1.Common.Yuzu;

namespace Cyvinix.Core1.Common.SettingsProvider
{
  public class SettingsProvider<TKey>
  {
    private const string OverrideSuffix = "Override";

    private readonly string path;
    private readonly bool observesChanges;
    private readonly AssetsManager.LoadingDescriptor loadingDescriptor;
    private readonly AssetsManager.LoadingDescriptor overrideLoadingDescriptor;
    private readonly FillStateHelper fillStateHelper;

    private bool isInitialized;

    private Dictionary<string, object> dictionary;
    private ISubscription subscription;
    private ISubscription overrideSubscription;

    public SettingsProvider(string pathJson, Lime.Persistence persistence, bool observesChanges)
    {
      path = pathJson;
      this.observesChanges = observesChanges;

      var extension = Path.GetExtension(path);
      // Path.ChangeExtension puts a dot before an extension that lacks one, so "Settings.json"
      // becomes "Settings.Override.json".
      var pathOverride = Path.ChangeExtension(path, OverrideSuffix + extension);

      fillStateHelper = new FillStateHelper(
        false,
        true,
        false,
        (animated) => Reload());

      loadingDescriptor = PersistenceLibrary.BuildLoadingDescriptor<Dictionary<string, object>>(persistence,
        path, AssetsManager.CachePolicy.Immutable, true);

      overrideLoadingDescriptor = PersistenceLibrary.BuildLoadingDescriptor<Dictionary<string, object>>(persistence,
        pathOverride, AssetsManager.CachePolicy.Immutable, false);
    }

    public TValue GetValue<TValue>(TKey key)
    {
      // Returns the value unchanged when it already has the target type. Otherwise
      // Convert.ChangeType can throw InvalidCast, Format or Overflow exceptions, which TryGetValue
      // catches.
      object ConvertIfNeed(object value, Type targetType)
      {
        return targetType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, targetType);
      }

      Initialize();

      // Keys are matched by their string form, so an enum key matches by its name.
      if (!dictionary.TryGetValue(key.ToString(), out var value))
      {
        throw new KeyNotFoundException($"Missing settings key '{key}' in {path}");
      }

      var targetType = typeof(TValue);

      // For example, a stored collection of two longs read as int[] yields a new int[2], with each
      // element converted.
      if (targetType.IsArray)
      {
        var elementType = targetType.GetElementType();
        var collection = (ICollection)value;
        var array = Array.CreateInstance(elementType, collection.Count);
        var index = 0;
        foreach (var element in collection)
        {
          array.SetValue(ConvertIfNeed(element, elementType), index++);
        }
        return (TValue)(object)array;
      }
      else if (targetType.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(List<>))
      {
        var elementType = targetType.GetGenericArguments()[0];
        var collection = (ICollection)value;
        // Needs a parameterless constructor; the cast to IList lets untyped elements be added.
        var list = (TValue)Activator.CreateInstance(targetType);
        foreach (var element in collection)
        {
          ((IList)(object)list).Add(ConvertIfNeed(element, elementType));
        }
        return list;
      }
      else if (targetType.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(Dictionary<,>))
      {
        var keyType = targetType.GetGenericArguments()[0];
        var valueType = targetType.GetGenericArguments()[1];
        var collection = (IDictionary)value;
        // This local hides the merged-settings field within this branch.
        var dictionary = (TValue)Activator.CreateInstance(targetType);
        foreach (DictionaryEntry entry in collection)
        {
          ((IDictionary)(object)dictionary).Add(ConvertIfNeed(entry.Key, keyType), ConvertIfNeed(entry.Value, valueType));
        }
        return dictionary;
      }
      else
      {
        return (TValue)ConvertIfNeed(value, targetType);
      }
    }

    public TValue GetValueOrDefault<TValue>(TKey key)
    {
      Initialize();
      TryGetValue<TValue>(key, out var value);
      return value;
    }

    /// <summary>
    /// Only these four exceptions become a false result with a default value; any other exception
    /// escapes to the caller.
    /// </summary>
    public bool TryGetValue<TValue>(TKey key, out TValue value)
    {
      try
      {
        value = GetValue<TValue>(key);
        return true;
      }
      catch (InvalidCastException)
      {
      }
      catch (FormatException)
      {
      }
      catch (OverflowException)
      {
      }
      catch (KeyNotFoundException)
      {
      }
      value = default;
      return false;
    }

    public void Initialize()
    {
      if (isInitialized)
      {
        return;
      }
      // The flag is set before subscribing, so a nested call made during setup returns at once.
      isInitialized = true;

      if (observesChanges)
      {
        AssetsManager.Instance.Subscribe(ref subscription, loadingDescriptor, (descriptor) => fillStateHelper.ModelChanged());
        AssetsManager.Instance.Subscribe(ref overrideSubscription, overrideLoadingDescriptor, (descriptor) => fillStateHelper.ModelChanged());
      }

      fillStateHelper.Start();
    }

    private void Reload()
    {
      var main = AssetsManager.Instance.Get<Dictionary<string, object>>(loadingDescriptor, true);
      // When the main asset is absent, the error is logged and the earlier dictionary, if any, is
      // left as it was.
      if (main.Value == null)
      {
        Log.Instance.Error($"Missing settings provider '{path}'");
        return;
      }
      var @override = AssetsManager.Instance.Get<Dictionary<string, object>>(overrideLoadingDescriptor, true);

      dictionary = new Dictionary<string, object>();

      // The override comes last, so its entries win. For example, main {a:1,b:2} with override
      // {b:5} gives {a:1,b:5}. A missing override is skipped.
      foreach (var provider in new[] { main, @override }.Where(p => p.Value != null))
      {
        foreach (var (key, value) in provider.Value)
        {
          dictionary[key] = value;
        }
      }
    }
  }
}
