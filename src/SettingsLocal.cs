/*
 * Stores a SettingsToSave object as an XML file in a folder under the user's roaming application
 * data folder, and reads it back from there. Save builds the folder path, creates the folder, then
 * serializes the object. Read deserializes from the same path and returns a default SettingsToSave
 * when anything goes wrong, writing the error to the console.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Raumplaner2
{
    public class SettingsLocal
    {
        /// <summary>
        /// Starts and ends with a backslash because it is appended directly to the folder path,
        /// which has no trailing separator.
        /// </summary>
        public static string sFileSettingsLocalDir = @"\TorbeTro-Software\Planer\";
        static string sFileSettingsLocal = "SettingsLocal.xml";

        public SettingsLocal()
        {
        }

        static string MakeApplicationDataPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + sFileSettingsLocalDir;
        }

        public static void Save(SettingsToSave settings)
        {
            string sFileSettingsLocalPath = MakeApplicationDataPath();

            // StreamWriter does not create missing folders, so the folder is made first; the call
            // does nothing if the folder already exists.
            Directory.CreateDirectory(sFileSettingsLocalPath);

            Save(settings, sFileSettingsLocalPath + sFileSettingsLocal);
        }

        static void Save(object obj, string file)
        {
            try
            {
                // The serializer is built from the object's runtime type, so the XML root element
                // matches the object passed in.
                XmlSerializer s = new XmlSerializer(obj.GetType());
                TextWriter w = new StreamWriter(file);
                s.Serialize(w, obj);
                w.Close();

            }
            catch (Exception e)
            {
                Console.WriteLine("SettingsLocal: Save failed: {0}", e.ToString());
            }
        }

        public static SettingsToSave Read()
        {
            return (SettingsToSave)Read(typeof(SettingsToSave), MakeApplicationDataPath() + sFileSettingsLocal);
        }

        static object Read(Type t, string file)
        {
            // This default is what the caller receives when the file is missing, cannot be read or
            // does not deserialize.
            object obj = new SettingsToSave();
            try
            {
                XmlSerializer s = new XmlSerializer(t);
                TextReader r = new StreamReader(file);
                // A DTD in the file makes the read fail and return defaults. No external resources
                // are resolved. Disposing the reader also closes the file, even when the read fails.
                using (XmlReader reader = XmlReader.Create(r, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null, CloseInput = true }))
                {
                    obj = s.Deserialize(reader);
                }
                r.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine("SettingsLocal: Read failed: {0}", e.ToString());
            }
            return obj;
        }
    }
}
