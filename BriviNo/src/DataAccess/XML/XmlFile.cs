/*
 * Base for objects stored as XML files, where the FileInfo header is written as the "File"
 * element. Each constructor stamps that header with the name from GetFileName and a revision
 * derived from the current time. Save turns the whole object into XML through Serialiser and
 * writes it as indented UTF-8. Open reads it back, runs CheckFileValidity and then AfterOpen, in
 * that order.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using BriviNo.Extensions;

namespace BriviNo.DataAccess.XML
{

    [Serializable]
    public abstract class XmlFile
    {
        protected abstract String GetFileName();
        
        public XmlFile()
        {
            // GetFileName is a virtual call made from the base constructor, so an override runs
            // before the derived constructor body and must not rely on fields that constructor
            // sets.
            FileInfo = new XmlFileInfo( GetFileName(), _DateTime.ToHMHrevision( DateTime.Now ) );
        }

        public XmlFile(String ToolName, UInt32 ToolRevision)
        {
            FileInfo = new XmlFileInfo( GetFileName(), _DateTime.ToHMHrevision( DateTime.Now ), ToolName, ToolRevision );
        }

        [XmlElement("File")]
        public XmlFileInfo FileInfo
        {
            get;
            set;
        }

        protected virtual void CheckFileName(String path)
        {
            // Only the bare name is compared, so "a.xml" against "C:\data\a.xml" passes.
            if( FileInfo.Name != new FileInfo( path ).Name )
                throw new InvalidOperationException( String.Format( "File name is not valid. {0}!={1}", FileInfo.Name, new FileInfo( path ).Name ), new Exception( path ) );
        }

        public virtual void AfterOpen()
        {
        }

        protected virtual void CheckFileValidity(String path)
        {
            CheckFileName( path );
        }

        public virtual void Save()
        {
            // FileInfo.Name holds no directory, so this overload writes relative to the current
            // working directory.
            Save( FileInfo.Name );
        }

        public virtual void Save(string _path)
        {
            var settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;
            settings.Indent = true;
            using( var writer = XmlWriter.Create( _path, settings ) )
            {
                Serialiser.ToXML( this ).Save( writer );
            }
        }

        public static T Open<T>(String path)
            where T: XmlFile
        {
            // Validation runs before AfterOpen, so AfterOpen only ever sees a file that passed the
            // checks.
            T xmlFile = Serialiser.FromXml<T>( path );
            xmlFile.CheckFileValidity( path );
            xmlFile.AfterOpen();
            return xmlFile;
        }
    }
}
