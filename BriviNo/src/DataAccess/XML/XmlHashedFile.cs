/*
 * Adds a SHA-1 check to XmlFile. Save first hashes the serialized form and then writes it. Open
 * re-reads the file, hashes it the same way and compares the result after the name check. Hash is
 * an attribute of the root element, so it stays outside the InnerXml being hashed.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace BriviNo.DataAccess.XML
{

    [Serializable]
    public abstract class XmlHashedFile : XmlFile
    {
        protected override void CheckFileValidity(string path)
        {
            base.CheckFileValidity( path );
            CheckFileHash( path );
        }

        protected virtual void CheckFileHash(String path)
        {
            XmlDocument doc = new XmlDocument();
            SHA1Managed sha1 = new SHA1Managed();
            doc.Load( path );
            // The hash covers only the root's InnerXml, so the root's own attributes, Hash
            // included, are left out.
            sha1.ComputeHash( new UTF8Encoding().GetBytes( doc.DocumentElement.InnerXml ) );
            // The hex form is uppercase with no dashes (40 characters), and the comparison is
            // case-sensitive.
            String hash = BitConverter.ToString( sha1.Hash ).Replace("-", "");
            if( Hash != hash )
                throw new InvalidOperationException( "File " + new FileInfo( path ).Name + " HASH is not valid.", new Exception( path ) );
        }

        [XmlAttribute]
        public string Hash
        {
            get;
            set;
        }

        public XmlHashedFile()
        {
        }
        
        public XmlHashedFile(String ToolName, UInt32 ToolRevision) : base(ToolName, ToolRevision)
        {
        }


        String GetHash()
        {
            // Serializes in memory with the hash input built the same way as in CheckFileHash, so
            // the two values match for an unchanged file.
            XmlDocument doc = Serialiser.ToXML( this );

            SHA1Managed sha1 = new SHA1Managed();
            sha1.ComputeHash( new UTF8Encoding().GetBytes( doc.DocumentElement.InnerXml ) );
            return BitConverter.ToString( sha1.Hash ).Replace( "-", "" );
        }

        public override void Save()
        {
            // The hash is computed before writing so the value stored in the file describes the
            // content written with it.
            Hash = GetHash();
            base.Save();
        }

        public override void Save(string _path)
        {
            Hash = GetHash();
            base.Save( _path );
        }
    }
}
