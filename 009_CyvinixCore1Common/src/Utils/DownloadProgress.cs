namespace Cyvinix.Core1.Common.Utils
{
	/// <summary>
	/// Структура инкапсулирует прогресс загрузки файла
	/// </summary>
	public readonly struct DownloadProgress
	{
		/// <summary>
		/// Количество загруженных байт
		/// </summary>
		public readonly long DownloadedBytes;
		/// <summary>
		/// Общее количество байт для загрузки
		/// </summary>
		public readonly long TotalBytes;
		/// <summary>
		/// Свойство, показывает, был ли загружен файл полностью
		/// </summary>
		public bool IsComplete => DownloadedBytes >= TotalBytes;
		/// <summary>
		/// Конструктор, принимает в себя <paramref name="downloadedBytes"/> - количество загруженных байт, и
		/// <paramref name="totalBytes"/> - общее количество байт для загрузки
		/// </summary>
		public DownloadProgress(long downloadedBytes, long totalBytes)
		{
			DownloadedBytes = downloadedBytes;
			TotalBytes = totalBytes;
		}

		/// <summary>
		/// Метод преобразовывает прогресс к строке (загружено байтов / всего байтов)
		/// </summary>
		public override string ToString()
		{
			return $"{DownloadedBytes}/{TotalBytes}"; 
		}

		/// <summary>
		/// Перегрузка оператора плюс, для сложения двух объектов типа <see cref="DownloadProgress"/> работает через оператор +
		/// </summary>
		public static DownloadProgress operator +(DownloadProgress lhs, DownloadProgress rhs)
		{
			return new DownloadProgress(lhs.DownloadedBytes + rhs.DownloadedBytes, lhs.TotalBytes + rhs.TotalBytes);
		}
	}
}
