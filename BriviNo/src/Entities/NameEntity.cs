/*
 * Abstract serializable base whose single Name property is written as the "Id" XML attribute.
 */
namespace BriviNo.Entities
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    public abstract class NameEntity
    {
        public NameEntity() { }

        public NameEntity(string name)
        {
            Name = name;
        }

        [XmlAttribute("Id")]
        public string Name { get; set; }
    }
}
