namespace Cyvinix.Core1.Common.Registrator
{
	public interface IRegistrator<TKey, TValue>
	{
		void Register(TKey key, TValue value);
		void Unregister(TKey key, TValue value);
	}

	/// <summary>
	/// The values registered under one key; Include and Exclude return the proxy that replaces it.
	/// </summary>
	public interface IDataProxy<TKey, TValue, TDataProxy>
	{
		TKey Id { get; }
		int ValueCount { get; }
		TDataProxy Include(TValue value);
		TDataProxy Exclude(TValue value);
	}

	public interface ISimpleDataProxy<TKey, TValue> : IDataProxy<TKey, TValue, ISimpleDataProxy<TKey, TValue>>
	{
		void ProcessValue(System.Action<TValue> processor);
	}
}
