/*
 * Stores the user's interface language in an XML file next to the executable, encrypting the value
 * with a fixed password. SaveConfiguration writes an All root that holds a WiseDetector element
 * with one Language child, and LoadConfiguration reads that layout back and decrypts Language. On
 * load, a stored Auto is turned into Korean or English according to the current UI culture. Both
 * methods report their outcome as an EnumList.FuncResult instead of throwing. The value lives in
 * this instance, so UserLanguage must be set before saving and is read after loading.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using WiseDetector.Common;
using EnumList = WiseDetector.Common.EnumList;

namespace WiseDetector
{
    public class WDConfig
    {
        /// <summary>
        /// Built from Application.StartupPath, so the file is always read and written in the
        /// executable's folder.
        /// </summary>
        private string _configFilePath = Application.StartupPath + @"\WDConfig.xml";

        private string _userLanguage = "";
        /// <summary>
        /// The same password feeds Encription on both save and load; the two must match for the
        /// stored language to come back intact.
        /// </summary>
        private string _password = "4321";

        public WDConfig()
        {
        }
       
        public virtual string UserLanguage
        {
            get { return _userLanguage; }
            set { _userLanguage = value; }
        }
        #region Public Function

        public EnumList.FuncResult SaveConfiguration()
        {
            XmlTextWriter xmlWriter = null;

            try
            {

                // Only argument exceptions from opening the file map to InvalidArgument; passing a
                // null encoding makes the writer use UTF-8.
                xmlWriter = new XmlTextWriter(_configFilePath, null);
            }
            catch (ArgumentNullException)
            {
                return EnumList.FuncResult.InvalidArgument;
            }
            catch (ArgumentException)
            {
                return EnumList.FuncResult.InvalidArgument;
            }

            xmlWriter.Formatting = System.Xml.Formatting.Indented;

            try
            {
                xmlWriter.WriteStartDocument();

                xmlWriter.WriteStartElement("All");

                // The resulting nesting is All, then WiseDetector, then Language, which is the
                // layout LoadConfiguration expects.
                WriteData(xmlWriter, _password);

                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndDocument();


                xmlWriter.Flush();
            }
            catch (Exception exc)
            {
                Trace.WriteLine(exc);
                return EnumList.FuncResult.Error;
            }
            finally
            {
                // Runs on both success and error, so the file handle is released even when writing
                // fails.
                if (xmlWriter != null)
                {
                    xmlWriter.Close();
                }
            }

            return EnumList.FuncResult.Success;
        }

        private void WriteData(XmlTextWriter writer, string password)
        {
            var encrypt = new Encription(password);

            writer.WriteStartElement("WiseDetector");
            writer.WriteElementString("Language", encrypt.EncryptXml(UserLanguage));
            writer.WriteEndElement();
        }

        public EnumList.FuncResult LoadConfiguration()
        {
            XmlDocument myDoc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities referenced by the
            // file.
            myDoc.XmlResolver = null;

            try
            {
                if (new FileInfo(_configFilePath).Exists)
                {
                    myDoc.Load(_configFilePath);

                    var rootElement = myDoc.DocumentElement;
                    // A document with no root element counts as Fail rather than Error.
                    if (rootElement == null) return EnumList.FuncResult.Fail;

                    var encrypt = new Encription(_password);

                    // If the WiseDetector element is missing, control falls through to the final
                    // Fail return.
                    if (rootElement["WiseDetector"] != null && rootElement["WiseDetector"].ChildNodes != null)
                    {
                        try
                        {
                            foreach (XmlNode node in rootElement["WiseDetector"].ChildNodes)
                            {
                                // Empty child elements are skipped, so an empty Language entry
                                // leaves UserLanguage unchanged.
                                // DecryptXml returns null instead of throwing when it fails.
                                if (string.IsNullOrEmpty(node.InnerText) == false)
                                {
                                    // Child elements with other names are ignored, and a failed
                                    // decryption stores English instead of null.
                                    if (node.Name == "Language") UserLanguage = encrypt.DecryptXml(node.InnerText) ?? "English";
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            Trace.WriteLine(exc);
                            // Any error while reading the children resets the language to English.
                            UserLanguage = "English";
                        }
                        finally
                        {
                            // This finally block runs on every path, so a stored Auto is replaced
                            // by a concrete language before Success is returned: with culture
                            // ko-KR it becomes Korean, and with en-US it becomes English.
                            CultureInfo systemCulture = CultureInfo.CurrentUICulture;
                            if (UserLanguage.Equals("Auto"))
                            {
                                if (systemCulture.Name.Equals("ko-KR"))
                                {
                                    UserLanguage = "Korean";
                                }
                                else
                                {
                                    UserLanguage = "English";
                                }
                            }
                        }

                        return EnumList.FuncResult.Success;
                    }
                }else
                {
                    // With no config file, the culture check only writes to the console;
                    // UserLanguage stays unchanged and Fail tells the caller nothing was loaded.
                    CultureInfo systemCulture = CultureInfo.CurrentUICulture;
                    if (systemCulture.Name.Equals("ko-KR"))
                    {
                        Console.WriteLine("Test::::: " + systemCulture.Name);
                    }
                    return EnumList.FuncResult.Fail;
                }
                
            }
            catch (Exception)
            {
                // Failures from loading or parsing the file are reported as Error.
                return EnumList.FuncResult.Error;
            }

            return EnumList.FuncResult.Fail;
        }
        #endregion
    }
}
