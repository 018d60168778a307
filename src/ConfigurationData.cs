/*
 * Holds installer settings as a flat set of flags, integers and strings that XmlSerializer writes
 * to and reads from one XML file. WriteToXmlFile creates any missing folders, serializes the given
 * object and returns true. Every failure is rethrown rather than reported through the return
 * value, so it never returns false. ReadFromXmlFile opens the file read-only and deserializes it.
 * ToString gives a short three-value summary.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Obrotro.Ica.Tools.IcaConfiguration
{
    [XmlRoot]
    public class ConfigurationData
    {
        [XmlElement]
        public bool EnableFirewallPorts { get; set; }
        [XmlElement]
        public bool EnableUDPPorts { get; set; }

        [XmlElement]
        public bool EnableRealTimeTransport { get; set; }

        [XmlElement]
        public bool EnableSSLPort { get; set; }
        [XmlElement]
        public int SSLEnabled { get; set; }
        [XmlElement]
        public int SSLCipherSuite { get; set; }
        [XmlElement]
        public int SSLMinVersion { get; set; }
        [XmlElement]
        public int SSLPort { get; set; }

        /// <summary>
        /// XmlSerializer stores a byte array as base64 text inside this element.
        /// </summary>
        [XmlElement]
        public byte[] SSLThumbprint { get; set; }

        [XmlElement]
        public bool EnableDTLSPort { get; set; }

        [XmlElement]
        public bool EnableSsPort { get; set; }

        /// <summary>
        /// With XmlElement on an array, each string is written as its own repeated
        /// HdxRegistryConfigFiles element with no wrapping parent.
        /// </summary>
        [XmlElement]
        public string[] HdxRegistryConfigFiles { get; set; }

        [XmlElement]
        public int AnonymousUserIdleTime { get; set; }

        [XmlElement]
        public int MaxAnonymousUsers { get; set; }

        [XmlElement]
        public int vd3d_MaxVideoMemoryBytes { get; set; }

        [XmlElement]
        public int vbdenum_MaxVideoMemoryBytes { get; set; }

        [XmlElement]
        public int SetDisplayRequiredMode { get; set; }

        [XmlElement]
        public int LogoffCheckerStartupDelayInSeconds { get; set; }

        [XmlElement]
        public int RegSeamlessFlags { get; set; }

        [XmlElement]
        public int ApplicationLaunchWaitTimeoutMS { get; set; }

        [XmlElement]
        public string RegLogoffCheckSysModules { get; set; }

        [XmlElement]
        public int SmartCardHookFlag { get; set; }

        [XmlElement]
        public int ObrotroDoD { get; set; }

        [XmlElement]
        public int EnableVistaMousePointers { get; set; }

        [XmlElement]
        public int EnforceUserPolicyEvaluationSuccess { get; set; }

        [XmlElement]
        public int SaveRsopToFile { get; set; }

        [XmlElement]
        public int SaveRsopToMemory { get; set; }

        [XmlElement]
        public int SaveRsopToRegistry { get; set; }

        [XmlElement]
        public bool ObrotroFilesPresent { get; set; }

        [XmlElement]
        public bool EnableUpsServerPort { get; set; }

        [XmlElement]
        public string InstalledVdaVersion { get; set; }

        /// <summary>
        /// XmlSerializer handles only instance members, so this static value is not written to or
        /// read from the file. It is shared process-wide, and ToString reads it through the class
        /// name.
        /// </summary>
        [XmlElement]
        public static bool InstallationResuming { get; set; }

        public static bool WriteToXmlFile(ConfigurationData preferences, string filePath)
        {
            bool bWriteToXmlFileResult = false;
            TextWriter writer = null;
            try
            {
                // For a path such as x\y\cfg.xml, CreateDirectory builds every missing level of
                // x\y in one call.
                string fileDir = Path.GetDirectoryName(filePath);
                if (fileDir != null && !Directory.Exists(fileDir))
                {
                    Directory.CreateDirectory(fileDir);
                }

                // This StreamWriter constructor creates the file or overwrites an existing one,
                // writing UTF-8.
                writer = new StreamWriter(filePath);
                var serializer = new XmlSerializer(typeof(ConfigurationData));
                serializer.Serialize(writer, preferences);
                writer.Close();
                bWriteToXmlFileResult = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (writer != null)
                {
                    // The finally block still closes the writer when Serialize throws. After the
                    // normal Close above, closing again is harmless.
                    writer.Close();
                }
            }

            return bWriteToXmlFileResult;
        }

        public static ConfigurationData ReadFromXmlFile(string filePath)
        {
            FileStream fs = null;
            
            try
            {
                // FileMode.Open throws if the file is absent, and that exception reaches the
                // caller.
                fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(ConfigurationData));
                // Elements absent from the file leave their properties at default values (false, 0
                // or null). Malformed XML makes Deserialize throw InvalidOperationException.
                return (ConfigurationData)xmlSerializer.Deserialize(fs);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (fs != null)
                {
                    // The stream is closed after the deserialized object has been produced, before
                    // the method returns it.
                    fs.Close();
                }
            }
        }

        public override string ToString()
        {
            StringBuilder sbInstallationState = new StringBuilder();

            sbInstallationState.Append("InstallationResuming = " + ConfigurationData.InstallationResuming.ToString() + Environment.NewLine);
            sbInstallationState.Append("EnableFirewallPorts = " + this.EnableFirewallPorts.ToString() + Environment.NewLine);
            // A null InstalledVdaVersion prints as nothing after "= ", because string
            // concatenation treats null as empty.
            sbInstallationState.Append("InstalledVdaVersion = " + this.InstalledVdaVersion + Environment.NewLine);
            sbInstallationState.Append(Environment.NewLine);
            return sbInstallationState.ToString();
        }

    }
}
