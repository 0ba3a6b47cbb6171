/*
 * Stores, reads and deletes a single FentaVik record kept as a custom XML part of a document that
 * is reached through dynamic late binding. A part counts as a FentaVik record when its root
 * element's base name equals ConfigHelper.CustomXmlNodeName. GetFentaVik deserializes the first
 * such part, AddOrUpdateFentaVik deletes every match before adding freshly serialized XML, and
 * RemoveFentaVik only deletes matches. Errors are logged through LogHelper.CurrentLog and not
 * rethrown, so callers get null, default or empty results instead of exceptions.
 */
using CynoNo.Domain.Xml;
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace CynoNo.Helpers
{
    /// <summary>
    ///     XML Helper.
    /// </summary>
    public static class XmlHelper
    {
        #region GetFentaVik(From CustomXMLParts)

        /// <summary>
        ///     Get FentaVik XML In CustomXMLParts.
        /// </summary>
        /// <param name="document">Actve Document</param>
        /// <returns>FentaVik</returns>
        public static FentaVik GetFentaVik(dynamic document)
        {
            dynamic fentaVikElement = null;
            // Stays null when no part matches, so null means "no record" as well as "unreadable
            // record".
            FentaVik fentaVik = null;

            dynamic customXMLParts = null;
            // Reading CustomXMLParts has its own catch, so a document whose property access throws
            // leaves customXMLParts null and the method returns null.
            try
            {
                customXMLParts = document.CustomXMLParts;
            }
            catch(Exception)
            {
            }

            if (CheckingHelper.IsNull(customXMLParts)) return fentaVik;
            try
            {
                // The collection is indexed from 1 to Count inclusive; with Count 3, parts 1, 2
                // and 3 are checked.
                for (int i = 1; i <= customXMLParts.Count; i++)
                {
                    dynamic customXMLPart = customXMLParts[i];
                    // Parts are matched only by the local name of their root element, so any
                    // namespace on FentaVik is ignored.
                    if (customXMLPart.DocumentElement.BaseName == ConfigHelper.CustomXmlNodeName)
                    {
                        // The matched part is remembered before deserializing so the catch block
                        // below can delete it if reading fails.
                        fentaVikElement = customXMLPart;
                        XmlSerializer xmlSerializer = new XmlSerializer(typeof(FentaVik));

                        using (MemoryStream memoryStream = new MemoryStream())
                        {
                            // The part's XML string is written into a memory stream so
                            // XmlSerializer can read it; the stream is rewound to position 0
                            // first, or the reader would start at the end and find nothing.
                            StreamWriter streamWriter = new StreamWriter(memoryStream);
                            streamWriter.Write(customXMLPart.XML);
                            streamWriter.Flush();
                            memoryStream.Position = 0;

                            StreamReader streamReader = new StreamReader(memoryStream);
                            fentaVik = xmlSerializer.Deserialize(streamReader) as FentaVik;
                            streamReader.Close();
                            streamWriter.Close();
                        }

                        // Only the first FentaVik part is read; any later ones are left in place.
                        break;
                    }
                }
            }
            catch(Exception ex)
            {
                // A matching part that cannot be read back as FentaVik is deleted from the
                // document, so a later call finds no record instead of failing on it again.
                if (CheckingHelper.IsNotNull(fentaVikElement))
                    fentaVikElement.Delete();
                LogHelper.CurrentLog.WriteError(ex);
            }

            return fentaVik;
        }
        #endregion

        #region AddOrUpdateFentaVik
        public static void AddOrUpdateFentaVik(dynamic customXMLParts,FentaVik fentaVik)
        {
            try
            {
                // Walking from Count down to 1 keeps the indices still to be visited valid while
                // parts are deleted, because a deletion can only shift parts that have already
                // been checked.
                for (int i = customXMLParts.Count; i >= 1; i--)
                {
                    dynamic customXMLPart = customXMLParts[i];
                    if (customXMLPart.DocumentElement.BaseName == ConfigHelper.CustomXmlNodeName)
                    {
                        // Every existing FentaVik part is removed before the new one is added, so
                        // the document keeps a single record.
                        customXMLPart.Delete();
                    }
                }

                // GetFentaVikString logs its own errors and returns an empty string instead of
                // throwing, so this line does not throw on a serialization failure.
                string xmlStr = GetFentaVikString(fentaVik);

                customXMLParts.Add(xmlStr);
            }
            catch (Exception ex)
            {
                LogHelper.CurrentLog.WriteError(ex);
            }
        }
        #endregion

        #region RemoveFentaVik(From CustomXMLParts)
        /// <summary>
        ///     Remove FentaVik XML In CustomXMLParts.
        /// </summary>
        /// <param name="customXMLParts">CustomXMLParts</param>
        public static void RemoveFentaVik(dynamic customXMLParts)
        {
            // An exception on any part stops the loop, leaving the remaining matches in place, and
            // is only logged.
            try
            {
                for (int i = customXMLParts.Count; i >= 1; i--)
                {
                    dynamic customXMLPart = customXMLParts[i];
                    if (customXMLPart.DocumentElement.BaseName == ConfigHelper.CustomXmlNodeName)
                    {
                        customXMLPart.Delete();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.CurrentLog.WriteError(ex);
            }
        }
        #endregion

        #region GetDeserializeObject
        /// <summary>
        /// 反序列化类
        /// </summary>
        public static T GetDeserializeObject<T>(string xmlStr)
        {
            // Stays default(T), which is null for reference types, when the string cannot be
            // parsed as T.
            T ti = default(T);
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

                // The string is encoded to UTF-8 bytes and wrapped in a memory stream for the
                // serializer.
                ti = (T)xmlSerializer.Deserialize(new MemoryStream(Encoding.UTF8.GetBytes(xmlStr)));
               
            }
            catch (Exception ex)
            {
                LogHelper.CurrentLog.WriteError(ex);
            }

            return ti;
        }
        #endregion

        /// <summary>
        /// 序列化
        /// </summary>
        /// <param name="fentaVik"></param>
        /// <returns></returns>
        private static string GetFentaVikString(FentaVik fentaVik)
        {
            // The builder stays empty if serialization throws, so the method then returns an empty
            // string.
            StringBuilder stringBuilder = new StringBuilder();
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(FentaVik));

                using (MemoryStream memoryStream = new MemoryStream())
                using (StreamWriter streamWriter = new StreamWriter(memoryStream))
                {
                    xmlSerializer.Serialize(streamWriter, fentaVik);
                    streamWriter.Flush();
                    // The writer uses UTF-8 by default; rewinding to 0 lets ReadToEnd return the
                    // whole serialized text rather than nothing.
                    memoryStream.Position = 0;

                    StreamReader streamReader = new StreamReader(memoryStream);
                    stringBuilder.Append(streamReader.ReadToEnd());
                    streamWriter.Close();
                    streamReader.Close();
                }
            }
            catch (Exception ex)
            {
                LogHelper.CurrentLog.WriteError(ex);
            }

            return stringBuilder.ToString();
        }
    }
}
