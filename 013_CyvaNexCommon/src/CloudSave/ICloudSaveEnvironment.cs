using System;

namespace CyvaNex.Common.CloudSave
{
	/// <summary>
	/// Each (ConfigName, Fallback) pair here names a config value and gives the number used in its
	/// place.
	/// </summary>
	public interface ICloudSaveEnvironment
	{
		/// <summary>
		/// Информация о временном окне выполнения операций по синхронизации сохранений
		/// (после разрешения конфликта сохранений синхронизация сохранений некоторое время не происходит,
		/// чтобы не создать зацикленную цепочку загрузок и не попасть в бесконечный цикл).
		/// </summary>
		(string ConfigName, int Fallback) ResolveSaveConflictWindowInfo { get; } 

		/// <summary>
		/// В какой временной промежуток необходимо производить синхронизацию сохранений?
		/// </summary>
		TimeSpan ServerSaveValidateInterval { get; }
	}
}
