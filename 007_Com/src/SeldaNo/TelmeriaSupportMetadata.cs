/*
 * Carries a metadata dictionary and an optional tag array, stored as the caller gives them, for
 * use as custom metadata in SeldaNoConfig.
 */
using System.Collections.Generic;

namespace SeldaNo
{
	public class TelmeriaSupportMetadata
	{
		Dictionary<string, object> metadata = new Dictionary<string, object>();
		/// <summary>
		/// The empty tag array is the default only with the one-argument constructor. The metadata
		/// initializer is always replaced by the constructor argument, even when that argument is
		/// null.
		/// </summary>
		string[] tags = new string[0];

        public TelmeriaSupportMetadata(Dictionary<string, object> metadata)
        {
            this.metadata = metadata;
        }

        public TelmeriaSupportMetadata(Dictionary<string, object> metadata, string[] tags)
        {
            this.metadata = metadata;
            this.tags = tags;
        }

        public Dictionary<string, object> GetMetadata()
        {
            return this.metadata;
        }

        public string[] GetTags()
        {
            return this.tags;
        }
    }
}
