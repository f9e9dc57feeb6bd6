using System;
using System.IO;
using System.Text;
using Lime;
using Exception = System.Exception;

namespace Cyvinix.Core1.Common.Extensions
{
	public static class PersistenceLibraryExtensions
	{
		// READ:

		/// <exception cref="T:System.Exception">Different from the `TryRead*` variants, this method may throw an exception, thus it is not safe.</exception>
		public static T Read<T>(this Persistence persistence, string data)
		{
			// Strings are read as UTF-8. WriteToString produces UTF-8 too, so the two round-trip.
			return Read<T>(persistence, Encoding.UTF8.GetBytes(data));
		}

		/// <exception cref="T:System.Exception">Method may throw an exception, thus it is not safe. Please consider using during error checking.</exception>
		public static T Read<T>(this Persistence persistence, byte[] bytes)
		{
			using var stream = StreamFrom(bytes);
			return Read<T>(persistence, (Stream)stream);
		}

		/// <exception cref="T:System.Exception">Method may throw an exception, thus it is not safe. Please consider using during error checking.</exception>
		public static T Read<T>(this Persistence persistence, Stream stream)
		{
			if (TryRead(persistence, stream, out T result, out Exception error))
			{
				return result;
			}
			// The original exception is rethrown with this frame as part of its stack trace.
			throw error;
		}

		/// <exception cref="T:System.Exception">Method may throw an exception, thus it is not safe. Please consider using during error checking.</exception>
		public static bool TryRead<T>(this Persistence persistence, string data, out T @object)
		{
			return TryRead(persistence, Encoding.UTF8.GetBytes(data), out @object);
		}

		/// <param name="object">`default(T)` in case of an error.</param>
		/// <returns><c>true</c>, if the object from the `data` has been read successfully, otherwise <c>false</c>.</returns>
		public static bool TryRead<T>(this Persistence persistence, byte[] bytes, out T @object)
		{
			using var stream = StreamFrom(bytes);
			return TryRead(persistence, (Stream)stream, out @object, out Exception _);
		}

		/// <param name="object">`default(T)` in case of an error.</param>
		/// <returns><c>true</c>, if the object from the `stream` has been read successfully, otherwise <c>false</c>.</returns>
		public static bool TryRead<T>(this Persistence persistence, Stream stream, out T @object)
		{
			return TryRead(persistence, stream, out @object, out Exception _);
		}

		// WRITE:

		/// <exception cref="T:System.Exception">Method may throw an exception, thus it is not safe. Please consider using during error checking.</exception>
		public static string WriteToString<T>(this Persistence persistence, T @object, Persistence.Format format = Persistence.Format.Json)
		{
			// The stream is disposed after use, and the bytes are copied out by ToArray first.
			using var stream = WriteToStream(persistence, @object, format);
			return StringFrom(stream);
		}

		/// <exception cref="T:System.Exception">Method may throw an exception, thus it is not safe. Please consider using during error checking.</exception>
		public static byte[] WriteToBuffer<T>(this Persistence persistence, T @object, Persistence.Format format)
		{
			using var stream = WriteToStream(persistence, @object, format);
			return BytesFrom(stream);
		}

		/// <exception cref="T:System.Exception">Method may throw an exception, thus it is not safe. Please consider using during error checking.</exception>
		public static MemoryStream WriteToStream<T>(this Persistence persistence, T @object, Persistence.Format format)
		{
			// The stream is owned by the caller on success. If writing fails, it is not disposed
			// before the throw.
			var stream = new MemoryStream();
			if (TryWrite(persistence, (Stream)stream, @object, format, out Exception error))
			{
				return stream;
			}
			throw error;
		}

		/// <param name="data">
		/// The exact type of the `data` depends on the actual used serialization format.
		/// Usually that is `byte[]` or `string`.
		/// `null` in case of an error (and return value of `false`).
		/// </param>
		/// <returns><c>true</c>, if the `data` has been written successfully, otherwise <c>false</c>.</returns>
		public static bool TryWrite<T>(
			this Persistence persistence,
			T @object,
			Persistence.Format format,
			out string data)
		{
			if (TryWrite(persistence, @object, format, out MemoryStream stream))
			{
				data = StringFrom(stream);
				return true;
			}
			data = null;
			return false;
		}

		/// <inheritdoc cref="TryWrite{T}(Lime.Persistence, T, Lime.Persistence.Format, out string)"/>
		public static bool TryWrite<T>(
			this Persistence persistence,
			T @object,
			Persistence.Format format,
			out byte[] data)
		{
			if (TryWrite(persistence, @object, format, out MemoryStream stream))
			{
				data = BytesFrom(stream);
				return true;
			}
			data = null;
			return false;
		}

		/// <param name="stream">You will be provided with access to a stream that is dynamic size.</param>
		/// <inheritdoc cref="TryWrite{T}(Lime.Persistence, T, Lime.Persistence.Format, out string)"/>
		public static bool TryWrite<T>(
			this Persistence persistence,
			T @object,
			Persistence.Format format,
			out MemoryStream stream)
		{
			stream = new MemoryStream();
			// On failure the stream is set to null. It is not disposed here.
			if (TryWrite(persistence, (Stream)stream, @object, format, out Exception _))
			{
				return true;
			}
			stream = null;
			return false;
		}

		// UTILITY FUNCTIONS:

		private static bool TryRead<T>(Persistence persistence, Stream stream, out T @object, out Exception error)
		{
			try
			{
				// An empty string is passed as the path argument of the Persistence read call.
				@object = persistence.ReadObject<T>(string.Empty, stream);
				error = null;
				return true;
			}
			catch (Exception e)
			{
				@object = default;
				error = e;
				return false;
			}
		}

		private static bool TryWrite<T>(
			Persistence persistence,
			Stream stream,
			T @object,
			Persistence.Format format,
			out Exception error
		)
		{
			try
			{
				persistence.WriteObject(string.Empty, stream, @object, format);
				error = null;
				return true;
			}
			catch (Exception e)
			{
				error = e;
				return false;
			}
		}

		private static MemoryStream StreamFrom(byte[] bytes)
		{
			// The stream is read-only, so reading cannot modify the caller's array.
			return new MemoryStream(bytes, false);
		}

		private static byte[] BytesFrom(MemoryStream stream)
		{
			return stream.ToArray();
		}

		private static string StringFrom(MemoryStream stream)
		{
			var bytes = BytesFrom(stream);
			return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
		}
	}
}
