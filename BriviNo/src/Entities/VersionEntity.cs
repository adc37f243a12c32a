namespace BriviNo.Entities
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// A name with a version number, serialized as the attributes Id and Version.
    /// </summary>
    [Serializable]
    public class VersionEntity : NameEntity
    {
        public VersionEntity() { }

        public VersionEntity(string name, uint version)
            : base(name)
        {
            Version = version;
        }

        [XmlAttribute("Version")]
        public uint Version { get; set; }
    }
}
