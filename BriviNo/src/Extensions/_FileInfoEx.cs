/*
 * Formats a file length with an MB, kB or B suffix, using integer division; a unit is chosen only
 * above one, so 1536 bytes still prints as bytes.
 */
using System.IO;

namespace BriviNo.Extensions
{
    public static class _FileInfoEx
    {
        public static string GetSize ( this FileInfo fileInfo )
        {
            long fileSize = fileInfo.Length;

            if ( fileSize / 1024 / 1024 > 1 )
                return ( fileSize / 1024 / 1024 ).ToString ( "N2" ) + "MB";
            if ( fileSize / 1024 > 1 )
                return ( fileSize / 1024 ).ToString ( "N2" ) + "kB";

            return fileSize.ToString ( "N2" ) + "B";
        }
    }
}
