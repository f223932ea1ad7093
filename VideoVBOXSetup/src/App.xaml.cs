using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Text;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography;
using System.Xml;
using System.Windows.Markup;
using System.Threading;
using System.Globalization;

namespace VideoVBOXSetup
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Array holding which functions are supported on the current PC
        /// </summary>
        private int[] supportedFunctions = new int[0];

        /// <summary>
        /// Gets or sets an array holing the supported functions (seen in permission.xml)
        /// </summary>
        public int[] SupportedFunctions
        {
            // Never null. It starts empty and is replaced by the result of
            // CheckForSupportedFunctions, which is empty when no permission file validates.
            get { return supportedFunctions; }
            private set { supportedFunctions = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="App"/> class.
        /// </summary>
        public App()
        {
            #region Check for required files
            // Each name is looked up in the folder holding this executable, not the working
            // directory, and must match the file name exactly.
            string[] dlls = new string[] { "Globalised Enums.dll", "Melmevo.AssemblyInformation.dll", "Melmevo.Comms.LowLevel.dll", "Melmevo.Comms.ModuleLowLevel.dll",
                    "Melmevo.DataTypes.dll", "Melmevo.FileRoutines.dll", "Melmevo.Global.dll", "Melmevo.Maths.dll", "Melmevo.ModuleDefinitions.dll"};

            //Holding variables
            Process currentProcess = new Process();
            Assembly assembly = Assembly.GetExecutingAssembly();
            FileInfo fileInfo = new FileInfo(assembly.Location);
            StringBuilder errorLog = new StringBuilder();

            foreach (string file in dlls)
            {
                //Check that the files exist, if not, generate an exception
                if (!File.Exists(Path.Combine(fileInfo.DirectoryName, file)))
                {
                    //Create the variables for the exception and the log file (messagebox)
                    errorLog.AppendLine("Cannot find " + file);
                }
            }

            //If any of the files does not exist, stop the processing and display
            if (errorLog.Length > 0)
            {
                errorLog.AppendLine();
                errorLog.AppendLine("VBOX HD Set-up will now shut down");
                errorLog.AppendLine("-------------------------------------------------------------------------");
                // error.log is a relative path, so it lands in the current working directory. That
                // need not be the folder checked above.
                if (File.Exists("error.log")) //Check if there is an existing error file - copy the contents if so
                {
                    // The old log is read before FileMode.Create truncates the file, so the newest
                    // report ends up above the earlier ones.
                    string errorLogFile = File.ReadAllText("error.log");
                    errorLog.AppendLine();
                    errorLog.Append(errorLogFile);
                }

                //Write the error log file
                using (TextWriter log = new StreamWriter(File.Open("error.log", FileMode.Create, FileAccess.Write)))
                {
                    log.WriteLine(DateTime.Now.ToLongDateString() + "   " + DateTime.Now.ToLongTimeString());
                    log.WriteLine(errorLog.ToString());
                }
              
                //Display the message box
                Process p = new Process();
                // Notepad gets the same relative name and resolves it against the inherited
                // working directory, so it opens the file just written.
                p.StartInfo.FileName = "notepad.exe";
                p.StartInfo.Arguments = "error.log";
                p.Start();                

                //Close the application
                Application.Current.Shutdown();
            }

            //Perform the permissions check for locked functions
            SupportedFunctions = CheckForSupportedFunctions();
            
            UserSettings userSettings = new UserSettings();

            // Upgrade runs only while CallUpgrade is set, and the flag is cleared right after it.
            if (userSettings.CallUpgrade)
            {
                userSettings.Upgrade();
                userSettings.CallUpgrade = false;
            }

            //Check if the user has specified a language
            if (userSettings.Language != string.Empty)
            {
                // A stored language name is used as it is. An unknown name makes the CultureInfo
                // constructor throw.
                Thread.CurrentThread.CurrentCulture = new CultureInfo(userSettings.Language);
            }
            else //No language selection, get the default from the Windows culture
            {
                //Set the culture
                List<string> supportedCultures = new List<string>() { "en-GB", "de", "fr", "it", "ja", "ko", "zh-Hans", "zh-Hant" };
                // The Windows culture is kept when it or its parent is in the list. For example
                // de-AT (parent de) and fr-CA (parent fr) are kept, while en-US (parent en) falls
                // back to en-GB.
                if (supportedCultures.IndexOf(Thread.CurrentThread.CurrentCulture.Name) == -1 && supportedCultures.IndexOf(Thread.CurrentThread.CurrentCulture.Parent.Name) == -1)
                {
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
                }
            }
            
            // The UI culture follows the formatting culture, so resources load in the same
            // language that numbers and dates are shown in.
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            // WPF elements default to en-US for formatting whatever the thread culture is.
            // Overriding the default makes them use the chosen culture. Metadata can be overridden
            // only once per type, so this must stay a single call.
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(Thread.CurrentThread.CurrentCulture.IetfLanguageTag)));
            #endregion
        }

        /// <summary>
        /// Permissions check for products supported on the current pc (from permission.xml)
        /// </summary>
        /// <returns>An array containing all the valid function IDs</returns>
        internal int[] CheckForSupportedFunctions(bool showError = false)
        {
            // Create our local variables.
            List<int> SupportedFunctions = new List<int>();

            // Load the current running assembly.
            Assembly assembly = Assembly.GetExecutingAssembly();

            // Get all xml files in the installation directory.
            string[] xmlFiles = Directory.GetFiles(new FileInfo(assembly.Location).DirectoryName, "*.xml");

            // Every XML file in the folder is tried, and the IDs from all files that validate are
            // merged.
            foreach (string file in xmlFiles)
            {
                // Process each file in turn.
                int[] functions = ReadXmlFile(assembly, file, showError);

                // Add any new supported functions.
                foreach (int function in functions)
                {
                    // Duplicates across files are dropped and IDs keep the order they were first
                    // seen in. For example, files giving {3,5} and {5,7} yield {3,5,7}.
                    if (SupportedFunctions.IndexOf(function) == -1)
                    {
                        SupportedFunctions.Add(function);
                    }
                }
            }

            // Return the supported functions.
            return SupportedFunctions.ToArray();
        }

        /// <summary>
        /// Gets the list of supported functions defined in the specified xml file.
        /// </summary>
        /// <param name="assembly">The executing assemlby.</param>
        /// <param name="filename">The xml filename to be processed.</param>
        /// <param name="showError">If an error situation should be reported.</param>
        /// <returns>An array of supported functions defined in the xml file or an empty array</returns>
        private int[] ReadXmlFile(Assembly assembly, string filename, bool showError)
        {
            int[] SupportedFunctions = new int[0];

            if (File.Exists(filename))
            {
                string[] userName = null;

                // Load the permissions file.
                XmlDocument xmlDoc = new XmlDocument();
                // Whitespace must stay exactly as it was signed. Dropping it changes the canonical
                // form and makes the signature check fail.
                xmlDoc.PreserveWhitespace = true;
                // The null resolver stops the loader from fetching external DTDs or entities that
                // the file refers to.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(filename);

                // Validate the permissions file.
                if (VerifyPermissionsFile(xmlDoc) == true)
                {
                    // The first Assembly element anywhere in the document is used, and the text of
                    // its last child is taken as the name list.
                    XmlNode node = xmlDoc.DocumentElement.SelectSingleNode(@"descendant::Assembly");

                    if (node != null)
                    {
                        userName = node.LastChild.InnerText.Split(new char[] { ',' });

                        // Check the Assembly name matches the current Assembly we are running.
                        if (userName.Length == 1)
                        {
                            // Exactly one name is accepted, and it must equal this assembly's
                            // short name, case-sensitively. A list containing a comma gives no
                            // functions and no message.
                            if (String.Equals(userName[0], assembly.GetName().Name) == true)
                            {
                                userName = null;

                                node = xmlDoc.DocumentElement.SelectSingleNode(@"descendant::UserName");

                                if (node != null)
                                {
                                    userName = node.LastChild.InnerText.Split(new char[] { ',' });

                                    bool userValid = false;

                                    // Check the username of the current user.
                                    foreach (string name in userName)
                                    {
                                        // Only the All Users entry is compared ignoring spaces and
                                        // case, so allusers or ALL USERS also match. Other entries
                                        // must equal the Windows user name exactly, so a space
                                        // left after a comma stops a match.
                                        if (String.Equals(RemoveSpaces(name), RemoveSpaces("All Users")) || String.Equals(name, System.Environment.UserName))
                                        {
                                            userValid = true;
                                            break;
                                        }
                                    }

                                    if (userValid)
                                    {
                                        // The Customer element must be present, but its content is
                                        // not read.
                                        node = xmlDoc.DocumentElement.SelectSingleNode(String.Format(@"descendant::{0}", "Customer"));

                                        if (node != null)
                                        {
                                            List<int> functions = new List<int>();

                                            node = xmlDoc.DocumentElement.SelectSingleNode(@"descendant::SupportedFunctions");

                                            foreach (XmlElement supportedFunctionNode in node.ChildNodes)
                                            {
                                                if (supportedFunctionNode.Name == "Identifier")
                                                {
                                                    // Only Identifier children count. A non-numeric
                                                    // identifier makes Convert.ToInt32 throw
                                                    // FormatException.
                                                    functions.Add(Convert.ToInt32(supportedFunctionNode.LastChild.InnerText));
                                                }
                                            }

                                            SupportedFunctions = functions.ToArray();
                                        }
                                    }
                                    else if (showError == true)
                                    {
                                        // The message names only the first listed user, even when
                                        // several are listed.
                                        string str = String.Format("Permissions file error{0}{0}{3}{0}{0}User information is not valid {0}Current user is {1}{0}File is for {2}", System.Environment.NewLine, System.Environment.UserName, userName[0], filename);

                                        MessageBox.Show(str);
                                    }
                                }
                            }
                            else if (showError == true)
                            {
                                string str = String.Format("Permissions file error{0}{1}Permissions file is not for this application", filename, System.Environment.NewLine);

                                MessageBox.Show(str);
                            }
                        }
                    }

                    xmlDoc = null;
                }
                else if (showError == true)
                {
                    string str = String.Format("Permissions file error{1}{0} is not valid", filename, System.Environment.NewLine);
                    MessageBox.Show(str);
                }
            }

            // Return the supported functions.
            return SupportedFunctions;
        }
        
        /// <summary>
        /// Permissions file verification method. Checks xml file valid and is signed with correct certificate
        /// </summary>
        /// <param name="xmlDoc">XML file to verify</param>
        /// <returns>Verification result</returns>
        public static bool VerifyPermissionsFile(XmlDocument xmlDoc)
        {
            // Valid flag.
            bool valid = true;

            // Load the XML document.
            if (xmlDoc == null)
            {
                valid = false;
            }

            // Get the public key from the current assembly.
            AsymmetricAlgorithm key = GetPublicKeyFromAssembly();

            if (key == null)
            {
                valid = false;
            }

            // Create a new SignedXml object and pass it
            // the XML document class.
            SignedXml signedXml = new SignedXml(xmlDoc);

            // Find the "Signature" node and create a new
            // XmlNodeList object.
            XmlNodeList nodeList = xmlDoc.GetElementsByTagName("Signature");

            // Exactly one Signature element is required, so the element checked is the only one in
            // the document. None or several means the file is invalid.
            if (nodeList.Count < 1)
            {
                valid = false;
            }

            if (nodeList.Count > 1)
            {
                valid = false;
            }

            if (valid == true)
            {
                // Load the signature node.
                signedXml.LoadXml((XmlElement)nodeList[0]);

                // The signature is checked against the key carried by this assembly, not any key
                // in the signature's KeyInfo. Only files signed with the matching private key
                // pass.
                valid = signedXml.CheckSignature(key);
            }

            // Return the valid flag to the caller.        
            return valid;
        }

        /// <summary>
        /// Gets the public key from the current assembly.
        /// </summary>
        /// <returns>Returns the public key from the current assembly</returns>
        private static RSA GetPublicKeyFromAssembly()
        {
            // Reads public key from assembly.   ;
            Byte[] key = Assembly.GetExecutingAssembly().GetName().GetPublicKey();

            // Converts to public RSACryptoServiceProvider key.
            int length = key.Length - 12;
            // A strong-name public key starts with a 12-byte header (signature algorithm, hash
            // algorithm, blob length) before the CSP PUBLICKEYBLOB. For a 1024-bit key, the
            // 160-byte array gives a 148-byte blob.
            byte[] publicKey = new byte[length];
            Buffer.BlockCopy(key, 12, publicKey, 0, length);
            RSACryptoServiceProvider publicOnlyKey = new RSACryptoServiceProvider();
            // The assembly must be strong-name signed for there to be a key to import.
            publicOnlyKey.ImportCspBlob(publicKey);

            // Returns public key.
            return publicOnlyKey;
        }

        /// <summary>
        /// Method to remove all spaces from a string
        /// </summary>
        /// <param name="userName">String to remove spaces</param>
        /// <returns>Converted string</returns>
        private static string RemoveSpaces(string userName)
        {
            // Create our holding variables.            
            String[] subStrings = userName.Split(' ');

            // Loop through the subStrings and append these to the first string
            for (int i = 1; i < subStrings.Length; i++)
            {
                // Joins the pieces back without the spaces, so "All Users" becomes "AllUsers" and
                // then "allusers". Runs of spaces leave empty pieces that add nothing.
                subStrings[0] += subStrings[i];
            }

            // Convert the username to lowercase
            return subStrings[0].ToLower();
        }
    }
}
