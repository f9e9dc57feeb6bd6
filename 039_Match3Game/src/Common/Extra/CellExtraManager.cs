/*
 * Turns a cell's extra data into text lines and reads them back, in two forms. The plain form is
 * "Extra: <data> at <X>x<Y>". The JSON form is the "JsonExtra:" marker followed by data written by
 * the persistence library. Both format methods return an empty string for empty input or a failed
 * write. When reading, TryExtractJsonFromLines first joins a multi-line JSON block into one
 * string, and TryParseJsonExtra then deserializes that string into CellExtrasData.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Yuzu;
using Lime;

#endregion


namespace Match3.Game.Common.Extra
{
	public static class CellExtraManager
	{
		private const string MarkerPosition = " at ";
		private const char PositionPartsSeparator = 'x';

		public const string MarkerExtra = "Extra:";
		public const string MarkerJsonExtra = "JsonExtra:";

		/// <summary>
		/// Example: position (3,5) and data "Ice" produce "Extra: Ice at 3x5". Null or
		/// whitespace-only data produces an empty string.
		/// </summary>
		public static string FormatExtra(IntVector2 position, string data)
		{
			if (string.IsNullOrWhiteSpace(data))
			{
				return string.Empty;
			}

			var sb = new StringBuilder();
			sb.Append(MarkerExtra);
			sb.Append(" ");
			sb.Append(data);
			sb.Append(MarkerPosition);
			sb.Append(position.X);
			sb.Append(PositionPartsSeparator);
			sb.Append(position.Y);

			return sb.ToString();
		}

		public static string FormatJsonExtra(IntVector2 position, List<ICellExtraData> extras)
		{
			if (extras.Count == 0)
			{
				return string.Empty;
			}

			var result = PersistenceLibrary.ForAlterFormattedSettings.TryWrite(
				new CellExtrasData(position, extras),
				Persistence.Format.Json,
				out string content
			);

			if (!result)
			{
				return string.Empty;
			}

			return MarkerJsonExtra + content;
		}

		/// <summary>
		/// Trace for "Extra: Ice at 3x5": the suffix after the marker is trimmed to "Ice at 3x5". "
		/// at " is found at index 3, the tail "3x5" splits into 3 and 5, and data becomes "Ice".
		/// Any other split count or a non-integer part returns false.
		/// </summary>
		public static bool TryParseExtra(string line, out IntVector2 position, out string data)
		{
			position = default(IntVector2);
			data = null;

			if (!line.StartsWith(MarkerExtra))
			{
				return false;
			}

			var suffix = line.Substring(MarkerExtra.Length).Trim();

			var markerPosIndex = suffix.IndexOf(MarkerPosition);
			if (markerPosIndex == -1)
			{
				return false;
			}

			var line2Split = suffix.Substring(markerPosIndex + MarkerPosition.Length)
								   .Split(PositionPartsSeparator);

			if (line2Split.Length == 2 && int.TryParse(line2Split[0], out var posX) && int.TryParse(line2Split[1], out var posY))
			{

				position = new IntVector2(posX, posY);
				data = suffix.Remove(markerPosIndex);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Appends lines starting at fromIndex until the counted '{' and '}' are equal, with at
		/// least one '{' seen. Lines are joined with no separator. endIndex ends one past the last
		/// line consumed. Example: ["JsonExtra: {", "\"a\":1", "}"] from index 0 succeeds with
		/// endIndex 3. Running out of lines returns false and leaves jsonText null.
		/// </summary>
		public static bool TryExtractJsonFromLines(List<string> lines, int fromIndex, out int endIndex, out string jsonText)
		{
			jsonText = null;

			var line = lines[fromIndex];
			endIndex = fromIndex;

			if (!line.StartsWith(MarkerJsonExtra))
			{
				return false;
			}

			var sb = new StringBuilder();
			var openedCurlyBraces = 0;
			var closedCurlyBraces = 0;

			while (true)
			{
				openedCurlyBraces += line.Count(c => c == '{');
				closedCurlyBraces += line.Count(c => c == '}');
				sb.Append(line);
				endIndex++;

				if (openedCurlyBraces > 0 && openedCurlyBraces == closedCurlyBraces)
				{
					jsonText = sb.ToString();
					return true;
				}
				else if (endIndex >= lines.Count)
				{
					return false;
				}

				line = lines[endIndex];
			}
		}

		public static bool TryParseJsonExtra(string text, out CellExtrasData cellExtras)
		{
			// The text must still carry the marker; only the part after it is handed to the
			// reader.
			if (!text.StartsWith(MarkerJsonExtra))
			{
				cellExtras = null;
				return false;
			}

			return PersistenceLibrary.ForAlterFormattedSettings.TryRead(
				text.Substring(MarkerJsonExtra.Length),
				out cellExtras
			);
		}
	}
}
