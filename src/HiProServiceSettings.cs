/*
 * Keeps two service settings, a preferred device version and a log level, in an XML file inside a
 * folder under the common application data directory. LoadSettings and SaveSettings move whole
 * instances to and from that file with XmlSerializer. The file path is a static field shared by
 * all instances, so a constructor call or LoadSettings must set it before SaveSettings can write.
 * ISerializable support writes and reads the same two values under fixed keys.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Security.Permissions;
using HiProMonitor.SharedUtilities;

namespace HiProMonitor.HiProMonitorService
{
    [Serializable]
    public class HiProServiceSettings : ISerializable
    {
        private const string settingsFileName = "hiprosettings.xml";
        private const string hiproPath = "Hi-Pro";

        /// <summary>
        /// Set by every constructor call and by LoadSettings. Until one of them runs it is null,
        /// and SaveSettings has nowhere to write.
        /// </summary>
        private static string settingsFilePath;

        /// <summary>
        /// These defaults remain when the XML file lacks the element.
        /// </summary>
        private DeviceVersions preferredHiProVersion = DeviceVersions.Indeterminant;
        private JalvetroTraceLevel logLevel = JalvetroTraceLevel.Warning;

        private static readonly string DefaultSettingsFolderPath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), hiproPath);

        public HiProServiceSettings()
        {
            // XmlSerializer also runs this constructor when it deserializes, so loading a file
            // sets the path again to the same value and makes sure the folder exists.
            settingsFilePath = Path.Combine(DefaultSettingsFolderPath, settingsFileName);
            if (!Directory.Exists(Path.GetDirectoryName(settingsFilePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(settingsFilePath));
            }
        }

        /// <summary>
        /// The keys must match the ones written in GetObjectData.
        /// </summary>
        public HiProServiceSettings(SerializationInfo info, StreamingContext ctxt)
        {
            PreferredHiProVersion = (DeviceVersions)info.GetValue("PreferredHiProVersion", typeof(DeviceVersions));
            LogLevel = (JalvetroTraceLevel)info.GetValue("LogLevel", typeof(JalvetroTraceLevel));
        }

        public DeviceVersions PreferredHiProVersion
        {
            get { return preferredHiProVersion; }
            set { preferredHiProVersion = value; }
        }

        public JalvetroTraceLevel LogLevel
        {
            get { return logLevel; }
            set { logLevel = value; }
        }

        public static HiProServiceSettings LoadSettings()
        {
            // Lets LoadSettings be called before any instance exists. It builds the path and
            // creates the folder the same way the constructor does.
            if (settingsFilePath == null)
            {
                settingsFilePath = Path.Combine(DefaultSettingsFolderPath, settingsFileName);
                if (!Directory.Exists(Path.GetDirectoryName(settingsFilePath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(settingsFilePath));
                }
            }

            if (File.Exists(settingsFilePath))
            {
                HiProServiceSettings hiProServiceSettings;

                XmlSerializer mySerializer = new XmlSerializer(typeof(HiProServiceSettings));
                using (TextReader settingsFileReader = new StreamReader(settingsFilePath))
                {
                    XmlReaderSettings readerSettings = new XmlReaderSettings();
                    // Turning off DTD processing and removing the resolver stops the reader from
                    // handling document type declarations and from fetching external resources
                    // named in the file.
                    readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                    readerSettings.XmlResolver = null;
                    XmlReader settingsXmlReader = XmlReader.Create(settingsFileReader, readerSettings);
                    hiProServiceSettings = (HiProServiceSettings)mySerializer.Deserialize(settingsXmlReader);
                }

                return hiProServiceSettings;
            }

            // Callers get null, not a default instance, when the file does not exist yet.
            return null;
        }

        public static void SaveSettings(HiProServiceSettings hiProServiceSettings)
        {
            // A null argument writes nothing and leaves any existing file as it is.
            if (hiProServiceSettings != null)
            {
                XmlSerializer mySerializer = new XmlSerializer(typeof(HiProServiceSettings));
                // This StreamWriter constructor replaces any existing file, so each save rewrites
                // it in full.
                using (TextWriter settingsFileWriter = new StreamWriter(settingsFilePath))
                {
                    mySerializer.Serialize(settingsFileWriter, hiProServiceSettings);
                }
            }
        }

        /// <summary>
        /// These keys must stay the same as the ones the serialization constructor reads.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("PreferredHiProVersion", PreferredHiProVersion);
            info.AddValue("LogLevel", LogLevel);
        }
    }
}
