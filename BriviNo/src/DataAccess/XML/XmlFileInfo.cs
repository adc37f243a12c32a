/*
 * Header metadata for each XML file. The VersionEntity base holds the file name and version, and
 * CreatedBy records the user, the creation time and the tool. Parameterless constructors exist for
 * XML deserialization and leave every value unset.
 */
using System;
using System.IO;
using BriviNo.Entities;
using BriviNo.Extensions;

namespace BriviNo.DataAccess.XML
{
    using System.Xml.Serialization;

    [Serializable]
    public class XmlFileInfo : VersionEntity
    {
        public XmlFileInfo()
        {
        }

        public XmlFileInfo(String name, UInt32 version)
            :base(FileName(name), version)
        {
            // The parameterless CreateInfo leaves UserName and Tool null and Created at its
            // default value.
            CreatedBy = new CreateInfo();
        }

        public XmlFileInfo(String name, UInt32 version, String ToolName, UInt32 ToolRevision)
            : base( FileName( name ), version )
        {
            CreatedBy = new CreateInfo( ToolName, ToolRevision);
        }

        [XmlElement]
        public CreateInfo CreatedBy
        {
            get;
            set;
        }

        protected static String FileName(String _FileName)
        {
            // Strips any directory, so "dir\a.xml" becomes "a.xml"; a null or empty name becomes
            // an empty string.
            if( !String.IsNullOrEmpty( _FileName ) )
                return new FileInfo( _FileName ).Name;
            return String.Empty;
        }

        [Serializable]
        public class CreateInfo
        {
            private const String DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

            public CreateInfo()
            {
            }

            public CreateInfo(String ToolName, UInt32 ToolRevision)
            {
                UserName = System.Environment.UserName;
                Created = DateTime.Now;
                Tool = new VersionEntity(ToolName, ToolRevision);
            }

            [XmlAttribute("Id")]
            public String UserName
            {
                get;
                set;
            }

            /// <summary>
            /// Only this string form round-trips, as the "Date" attribute in the fixed format. The
            /// setter parses with DateTime.TryParse under the current culture and throws when the
            /// text does not parse.
            /// </summary>
            [XmlAttribute("Date")]
            public String created
            {
                get { return Created.ToString( DateTimeFormat ); }
                set
                {
                    DateTime dt;
                    if( DateTime.TryParse( value, out dt ) )
                        Created = dt;
                    else
                        throw new InvalidOperationException( "Invalid DateTime parse operation", new Exception( value ) );
                }
            }

            /// <summary>
            /// XmlIgnore keeps this out of the XML, and the private setter means deserialization
            /// can only fill it through created.
            /// </summary>
            [XmlIgnore]
            public DateTime Created
            {
                get;
                private set;
            }

            [XmlElement("CreateTool")]
            public VersionEntity Tool
            {
                get;
                set;
            }

        }
    }
}
