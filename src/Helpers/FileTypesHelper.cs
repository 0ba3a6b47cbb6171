/*
 * Maps application types to Office Open XML content types and file extensions, and builds
 * image-list keys from a file name or from a page/folder flag. The 2007 and 2010 variants of each
 * application map to the same values. Any other enum value yields an empty string.
 */
using CynoNo.Domain.Enums;
using System.IO;

namespace CynoNo.Helpers
{
    public static class FileTypesHelper
    {
        /// <summary>
        /// Returns the MIME type of the package format. For example, Excel2007 and Excel2010 both
        /// give the spreadsheetml sheet type.
        /// </summary>
        public static string GetContentType(ApplicationTypes application)
        {
            // Stays empty for any value without a case, so callers get an empty string rather than
            // an exception.
            string contentType = string.Empty;

            switch (application)
            {
                case ApplicationTypes.Word2010:
                    contentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                    break;
                case ApplicationTypes.PowerPoint2010:
                    contentType = "application/vnd.openxmlformats-officedocument.presentationml.presentation";
                    break;
                case ApplicationTypes.Excel2010:
                    contentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                    break;
                case ApplicationTypes.Word2007:
                    contentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                    break;
                case ApplicationTypes.PowerPoint2007:
                    contentType = "application/vnd.openxmlformats-officedocument.presentationml.presentation";
                    break;
                case ApplicationTypes.Excel2007:
                    contentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                    break;
            }

            return contentType;
        }

        public static string GetExtension(ApplicationTypes application)
        {
            string extension = string.Empty;

            switch (application)
            {
                case ApplicationTypes.Word2010:
                    extension = ".docx";
                    break;
                case ApplicationTypes.Excel2010:
                    extension = ".xlsx";
                    break;
                case ApplicationTypes.PowerPoint2010:
                    extension = ".pptx";
                    break;
                case ApplicationTypes.Word2007:
                    extension = ".docx";
                    break;
                case ApplicationTypes.Excel2007:
                    extension = ".xlsx";
                    break;
                case ApplicationTypes.PowerPoint2007:
                    extension = ".pptx";
                    break;
            }

            return extension;
        }

        /// <summary>
        /// The key is the extension including its dot, such as ".docx" for "report.docx". It is
        /// empty when the name has no extension.
        /// </summary>
        public static string GetFileImageKey(string fileName)
        {
            return Path.GetExtension(fileName);
        }

        /// <summary>
        /// Picks between the two fixed keys "Page" and "Folder" by the flag.
        /// </summary>
        public static string GetImageKey(bool isPage)
        {
            return isPage ? "Page" : "Folder";
        }
    }
}
