/*
 * Extends LevelInfo with a LevelMetadata object kept in XML files beside the level data. Each
 * level's metadata file is named after its statistics key inside a metadata directory. Its root is
 * "level-metadata", with a child element named from the level Hash, and other children in the same
 * file are kept on save. Metadata loads lazily on first read, is dropped when the statistics key
 * changes, and OnSave writes it back when present. LevelMetadata clones itself by copying public
 * property values through reflection.
 */
using System;
using System.Xml.Linq;
using System.IO;
using Match3.Game;

namespace Match3.Meta
{
    public class LevelMetadata: XmlSerializableObject
    {
        public string Comment{ get; set; }

        /// <summary>
        /// Copies each public property value by reflection; values of reference type are shared,
        /// not duplicated.
        /// </summary>
        public virtual LevelMetadata Clone()
        {
            var result = new LevelMetadata();
            foreach (var j in GetType().GetProperties())
            {
                j.SetValue(result, j.GetValue(this, null), null);
            }
            return result;
        }
    }

    public class MetadataLevelInfo: LevelInfo
    {
        static MetadataLevelInfo()
        {
            // Sets the process's current directory to the assembly folder, so the relative default
            // below, four levels up and then LevelsMeta, resolves from there.
            var execPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            System.Environment.CurrentDirectory = System.IO.Path.GetDirectoryName(execPath);

			DefaultMetadataDirectory = $"..{System.IO.Path.DirectorySeparatorChar}..{System.IO.Path.DirectorySeparatorChar}..{System.IO.Path.DirectorySeparatorChar}..{System.IO.Path.DirectorySeparatorChar}LevelsMeta{System.IO.Path.DirectorySeparatorChar}";
        }

        public MetadataLevelInfo()
        {}
        public MetadataLevelInfo(Guid statisticsKey) : base(statisticsKey)
        {}

        public static string DefaultMetadataDirectory { get; set; }
    
        public string MetadataDirectory
        {
            // A per-instance directory overrides the shared default.
            get { return metadataDirectory ?? DefaultMetadataDirectory; }
            set { metadataDirectory = value; }
        }
        public LevelMetadata Metadata
        {
            get
            {
                // If the file is missing or fails to load, metadata stays null and the next read
                // tries again.
                if (metadata == null)
                    UpdateMetadata();
                return metadata;
            }
            set
            {
                metadata = value;
            }
        }

        public override Guid StatisticsKey
        {
            get
            {
                return base.StatisticsKey;
            }
            set
            {
                // Cleared only on a real change, so the next read loads the metadata for the new
                // key.
                if (base.StatisticsKey != value)
                {
                    base.StatisticsKey = value;
                    Metadata = null;
                }
            }
        }

        public override void OnSave()
        {
            base.OnSave();
            // Reading Metadata here may itself trigger a load from disk.
            if(Metadata != null)
            {
                SaveMetadata(GetMetadataFileName());
            }
        }

        public virtual string GetMetadataFileName()
        {
            if (!string.IsNullOrWhiteSpace(MetadataDirectory))
            {
                // Example: a key Guid gives "<MetadataDirectory>/<Guid>.xml".
                return Path.Combine(MetadataDirectory, StatisticsKey.ToString() + ".xml");
            }
            else
            {
                throw new System.InvalidOperationException("MetadataDirectory is not defined");
            }
        }

        public LevelMetadata LoadMetadata(XDocument xml)
        {
            if (string.IsNullOrWhiteSpace(MetadataDirectory))
            {
                throw new System.InvalidOperationException("Cannot load level metadata. MetadataDirectory is not specified");
            }
            if (xml.Root.Name != xmlRootName)
            {
                throw new System.Xml.XmlException(string.Format(
                    "xml root name is {0} (expected: {1})",
                    xml.Root.Name,
                    xmlRootName));
            }

            // Hash is recalculated so the node name matches the level's current contents.
            OnLoad(); // recalc Hash
            var node = xml.Root.Element(GetXmlNodeName());

            var result = new LevelMetadata();
            // A file without this level's node yields an empty LevelMetadata, not null.
            if (node != null)
            {
                result.Load(node);
            }
            return result;
        }

        public LevelMetadata LoadMetadata(string fileName)
        {
            using (var fs = new FileStream(fileName, FileMode.Open))
            {
                return LoadMetadata(XDocument.Load(fs));
            }
        }

        public void UpdateMetadataSafe()
        {
            // Exceptions from this call propagate; UpdateMetadata is the version that swallows
            // them.
            metadata = LoadMetadata(GetMetadataFileName());
        }

        public void UpdateMetadata()
        {
            try
            {
                // Any exception is suppressed, leaving metadata unchanged.
                if(File.Exists(GetMetadataFileName()))
                    UpdateMetadataSafe();
            }catch{}
        }

        public void SaveMetadata(XDocument xml)
        {
            if (string.IsNullOrWhiteSpace(MetadataDirectory))
            {
                throw new System.InvalidOperationException("Cannot save level metadata. MetadataDirectory is not specified");
            }
            if (xml.Root.Name != xmlRootName)
            {
                throw new System.Xml.XmlException(string.Format(
                    "xml root name is {0} (expected: {1})",
                    xml.Root.Name,
                    xmlRootName));
            }
            if(Metadata == null)
            {
                throw new System.InvalidOperationException("Cannot save metadata. Metadata is null");
            }

            // This creates MetadataDirectory, which is not necessarily the folder of the file
            // being written.
            var path = Path.GetFullPath(MetadataDirectory);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // Only this level's node is replaced; nodes for other hashes in the same document
            // stay.
            var node = xml.Root.Element(GetXmlNodeName());
            if (node != null)
            {
                node.Remove();
            }

            node = Metadata.Save(GetXmlNodeName());
            xml.Root.Add(node);
        }

        public void SaveMetadata(string fileName)
        {
            XDocument xml;
            // An existing file is loaded and updated so the other levels' nodes survive the
            // rewrite.
            if (File.Exists(fileName))
            {
                using (var fs = new FileStream(fileName, FileMode.Open))
                {
                    xml = XDocument.Load(fs);
                }
                if (xml.Root.Name != xmlRootName)
                {
                    throw new System.Xml.XmlException(string.Format(
                        "xml root is {0} (expected: {1}) - {2}",
                        xml.Root.Name,
                        xmlRootName,
                        fileName));
                }
            }
            else
            {
                xml = new XDocument(
                    new XElement(xmlRootName));
            }

            SaveMetadata(xml);

            // The target file's own folder is created before saving.
            var dir = Path.GetDirectoryName(fileName);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            xml.Save(fileName);
        }

        public void SaveMetadata()
        {
            SaveMetadata(Path.GetFullPath(GetMetadataFileName()));
        }

        string GetXmlNodeName()
        {
            OnLoad(); // recalc Hash
            // Example: the node name is "level-" followed by the Hash value.
            return string.Format("level-{0}", Hash);
        }

        private const string xmlRootName = "level-metadata";
        string metadataDirectory;
        LevelMetadata metadata;
    }
}
