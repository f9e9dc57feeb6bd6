/*
 * Shared Yuzu JSON serializer and deserializer, used by the request bodies and by AuthManager,
 * with identical option sets.
 */
using Yuzu;
using Yuzu.Json;
using Yuzu.Metadata;

namespace Quarenia.Solvelix.Server
{
	internal static class Utils
	{
		public static readonly JsonSerializer JsonSerializer;
		public static readonly JsonDeserializer JsonDeserializer;

		static Utils()
		{
			// Fields are named by their aliases, unknown fields are allowed and no class name is
			// saved; output is tab-indented, written with a BOM, and field order is not required.
			JsonSerializer = new JsonSerializer()
			{
				Options = new CommonOptions()
				{
					TagMode = TagMode.Aliases,
					AllowEmptyTypes = true,
					CheckForEmptyCollections = true,
					AllowUnknownFields = true,
				},
				JsonOptions = new JsonSerializeOptions()
				{
					ArrayLengthPrefix = false,
					Indent = "\t",
					FieldSeparator = "\n",
					SaveClass = JsonSaveClass.None,
					Unordered = true,
					MaxOnelineFields = 8,
					BOM = true,
				},
			};

			// Because the deserializer uses the same options, bodies written above use the same
			// alias names it reads.
			JsonDeserializer = new JsonDeserializer()
			{
				Options = new CommonOptions()
				{
					TagMode = TagMode.Aliases,
					AllowEmptyTypes = true,
					CheckForEmptyCollections = true,
					AllowUnknownFields = true,
				},
				JsonOptions = new JsonSerializeOptions()
				{
					ArrayLengthPrefix = false,
					Indent = "\t",
					FieldSeparator = "\n",
					SaveClass = JsonSaveClass.None,
					Unordered = true,
					MaxOnelineFields = 8,
					BOM = true,
				},
			};

		}
	}
}
