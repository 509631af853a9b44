/*
 * Drives a running Photoshop through COM late binding: the lazily connected App property is the
 * single entry point, and every other member goes through it or through the versioned ProgID
 * helpers. On first access, App calls GetApplication, which creates the application object, maps
 * its version string to a ProgID suffix stored in m_Version, and returns a state that
 * ReportConnectionState logs and shows in dialogs. Document helpers read and write a file name
 * kept in the active document's Instructions metadata, and WriteToPreviewerCache runs a script
 * that saves an 8-bit TGA copy of the document to a cache folder. Failures show up as
 * COMException, empty strings, zero or false.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;


namespace EllaLor
{
    public class EvvezoPSWrapper
    {
        /// <summary>
        /// Result codes that GetApplication hands to ReportConnectionState; only INSTANCE_OK stops
        /// the default guide dialog from being shown.
        /// </summary>
        private enum PhotoshopConnectionState : int
        {
            PS_CONNECTION_INSTANCE_OK = 0,
            PS_CONNECTION_COMPATIBLE_FAILED = 2,
            PS_CONNECTION_INSTANCE_ALLOCATION_FAILED = 5,
            PS_CONNECTION_FAILED = 6
        };

        /// <summary>
        /// Cached application object shared by all members; it stays null after a failed
        /// connection, so the next App access tries again.
        /// </summary>
        static dynamic m_App = null;
        /// <summary>
        /// Dotted ProgID suffix such as ".60" or ".17", set by GetApplication; it is empty before a
        /// successful connection, so the object factories then build unsuffixed ProgIDs.
        /// </summary>
        static string m_Version = "";

        /// <summary>
        /// App throws COMException when it cannot connect, so a connection failure also gives 0
        /// here.
        /// </summary>
        public static int OpenDocuments()
        {
            try
            {
                return App.Documents.Count;
            }
            catch (COMException)
            {
                return 0;
            }
        }

        /// <summary>
        /// Any COM failure is treated the same as a bit depth other than 8.
        /// </summary>
        public static bool Has8BitChannel()
        {
            try
            {
                if (App.ActiveDocument.BitsPerChannel == 8)
                {
                    return true;
                }
            }
            catch (COMException)
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Builds the target path from the name stored in the document metadata. For example,
        /// folder "C:\cache", stored name "foo" and tag "_n" give "C:\cache\foo_n.tga". Returns
        /// that path on success and "" when no name is stored or the script fails.
        /// </summary>
        public static string WriteToPreviewerCache(string CacheFolder, string OutputTag)
        {
            var contextFilename = GetContextFilename();
            if (contextFilename.Length > 0)
            {
                contextFilename = CacheFolder + "\\" + contextFilename + OutputTag + ".tga";

                try
                {
                    // Documents that are not 8-bit are flattened and converted so they can be
                    // saved as TGA, and the saved history state is then restored to undo both
                    // steps. The third saveAs argument saves a copy, so the open document keeps
                    // its own file. The path is turned into forward slashes and has its quote and
                    // line breaks escaped so it stays inside the single-quoted script literal.
                    string PsExecSaveScript = @"
                        var bitsPerChannel = activeDocument.bitsPerChannel;
                        var isEightBit = true;
                        var activeHistoryState = null;

                        if (bitsPerChannel != BitsPerChannelType.EIGHT)
                        {
                            isEightBit = false;
                            activeHistoryState = activeDocument.activeHistoryState;
                            activeDocument.flatten();
                            activeDocument.bitsPerChannel = BitsPerChannelType.EIGHT;
                        }

                        activeDocument.saveAs(new File('" + contextFilename.Replace("\\","/").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n") + @"'), new TargaSaveOptions(), true, null);

                        if (!isEightBit)
                        {
                            activeDocument.activeHistoryState = activeHistoryState;
                        }
                    ";

                    App.DoJavaScript(PsExecSaveScript, null, null);
                }
                catch (COMException EvvezoCEHException)
                {
                    CEHWindowUtils.m_CallbackLogger.EHError(EvvezoCEHException.ToString());
                    return "";
                }

                return contextFilename;
            }
            return "";
        }

        /// <summary>
        /// Keeps the name in the Instructions field of the document info, where GetContextFilename
        /// and WriteToPreviewerCache read it back. A failure is only written to the console and
        /// reported as false.
        /// </summary>
        public static bool SetContextFilename(string ContextFilename)
        {
            try
            {
                App.ActiveDocument.Info.Instructions = ContextFilename;
            }
            catch (COMException COMException)
            {
                System.Console.WriteLine("Failed to apply meta data: " + System.Environment.NewLine + COMException.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// A COM failure is logged and gives "", which callers such as WriteToPreviewerCache treat
        /// as no stored name.
        /// </summary>
        public static string GetContextFilename()
        {
            try
            {
                return App.ActiveDocument.Info.Instructions;
            }
            catch (COMException COMException)
            {
                CEHWindowUtils.m_CallbackLogger.EHError("Failed to retrieve meta data: " + System.Environment.NewLine + COMException.ToString());
                System.Console.WriteLine("Failed to retrieve meta data: " + System.Environment.NewLine + COMException.ToString());
            }
            return "";
        }

        /// <summary>
        /// These factories use m_Version, so they should run after App has connected. Otherwise the
        /// ProgID has no version suffix.
        /// </summary>
        public static dynamic GetActionDescriptor()
        {
            return CreateObject("Photoshop.ActionDescriptor" + m_Version);
        }
        public static dynamic GetActionReference()
        {
            return CreateObject("Photoshop.ActionReference" + m_Version);
        }
        public static dynamic GetActionList()
        {
            return CreateObject("Photoshop.ActionList" + m_Version);
        }
        /// <summary>
        /// Connects on first use and reports the outcome on every attempt, so each failed access
        /// can show dialogs again before it throws.
        /// </summary>
        public static dynamic App
        {
            get
            {
                if (m_App == null)
                {
                    string ExtendedInfo = "";
                    PhotoshopConnectionState State = PhotoshopConnectionState.PS_CONNECTION_FAILED;
                    m_App = GetApplication(out State, out ExtendedInfo);
                    ReportConnectionState(State, ExtendedInfo);
                    if (m_App == null)
                    {
                        throw new COMException("Failed to connect to photoshop");
                    }
                }
                return m_App;
            }
        }

        /// <summary>
        /// Major number of the suffix: ".60.1" gives "60.1", then "60", then 60. Before a
        /// connection m_Version is empty, so TryParse fails and the result is 0.
        /// </summary>
        public static dynamic Version
        {
            get
            {
                int Major;
                int.TryParse(m_Version.TrimStart('.').Split('.')[0], out Major);
                return Major;
            }
        }

        public static dynamic GetPhotoshopSaveOptions()
        {
            return CreateObject("Photoshop.PhotoshopSaveOptions" + m_Version);
        }

        /// <summary>
        /// Unlike the other factories, a failure here is logged with the current suffix and returns
        /// null instead of throwing.
        /// </summary>
        private static dynamic GetTargaSaveOptions()
        {
            dynamic TargaSaveOptions = null;
            try
            {
                TargaSaveOptions = CreateObject("Photoshop.TargaSaveOptions" + m_Version);
            }
            catch (COMException EvvezoEHException)
            {
                CEHWindowUtils.m_CallbackLogger.EHError(EvvezoEHException.ToString() + System.Environment.NewLine + "Version: " + m_Version);
                return null;
            }
            return TargaSaveOptions;
        }

        /// <summary>
        /// Non-COM failures are wrapped in a COMException that carries the ProgID, so callers that
        /// catch only COMException handle every creation error. Existing COMExceptions pass through
        /// unchanged because of the filter.
        /// </summary>
        private static dynamic CreateObject(string ProgId)
        {
            try
            {
                return Microsoft.VisualBasic.Interaction.CreateObject(ProgId);
            }
            catch (Exception CreateException) when (!(CreateException is COMException))
            {
                throw new COMException(CreateException.Message + " (" + ProgId + ")", CreateException);
            }
        }




        /// <summary>
        /// Sets up a flat, interleaved TIFF with no alpha channels, transparency, annotations,
        /// embedded profile or layers. A creation failure is thrown to the caller.
        /// </summary>
        private static dynamic GetTiffSaveOptions()
        {
            dynamic TiffSaveOptions = CreateObject("Photoshop.TiffSaveOptions" + m_Version);
            TiffSaveOptions.AlphaChannels = false;
            TiffSaveOptions.Transparency = false;
            TiffSaveOptions.Annotations = false;
            TiffSaveOptions.EmbedColorProfile = false;
            TiffSaveOptions.Layers = false;
            TiffSaveOptions.InterleaveChannels = true;
            return TiffSaveOptions;
        }

        /// <summary>
        /// Logs the text, then blocks on a modal dialog and returns once it is closed.
        /// </summary>
        public static void PSErrorDialog(string ExceptionText)
        {
            CEHWindowUtils.m_CallbackLogger.EHError(ExceptionText);
            var ModalDlg = new CEHModalDialog("Failed to execute command to photoshop, indicating a failed connection to Photoshop. \n\nPlease contact support. Press OK to terminate nDo2.", "Photoshop Connection Error", true);
            ModalDlg.ShowDialog();
            return;
        }

        private static void ReportConnectionState(PhotoshopConnectionState State, string ExtendedInfo)
        {
            // The default guide dialog follows every state except INSTANCE_OK. A compatibility
            // failure therefore shows two dialogs in a row.
            var bShowDefaultMsg = true;
            switch (State)
            {
                case PhotoshopConnectionState.PS_CONNECTION_COMPATIBLE_FAILED:
                    // ExtendedInfo holds the raw version string that GetApplication could not map.
                    if (ExtendedInfo.Length > 0)
                    {
                        var ErrorStr = "Was unable to locate a compatible version of Photoshop. Found the following installed version of Photoshop: " + ExtendedInfo;
                        CEHWindowUtils.m_CallbackLogger.EHError(ErrorStr);
                        var ModalDlg = new CEHModalDialog(ErrorStr, "Photoshop connection error", true);
                        ModalDlg.ShowDialog();
                    }
                    else
                    {
                        var ErrorStr = "Was unable to locate a compatible version of photoshop.";
                        CEHWindowUtils.m_CallbackLogger.EHError(ErrorStr);
                        var ModalDlg = new CEHModalDialog(ErrorStr, "Photoshop connection error", true);
                        ModalDlg.ShowDialog();
                    }
                    break;
                case PhotoshopConnectionState.PS_CONNECTION_FAILED:
                    CEHWindowUtils.m_CallbackLogger.EHError("Failed to connect to photoshop, Version: " + m_Version);
                    CEHWindowUtils.m_CallbackLogger.EHError(ExtendedInfo);
                    break;
                case PhotoshopConnectionState.PS_CONNECTION_INSTANCE_OK:
                    CEHWindowUtils.m_CallbackLogger.EHInfo("Getting PS Version through running instance");
                    CEHWindowUtils.m_CallbackLogger.EHInfo("Found compatible photoshop version ( application version ): " + ExtendedInfo);
                    bShowDefaultMsg = false;
                    break;
                case PhotoshopConnectionState.PS_CONNECTION_INSTANCE_ALLOCATION_FAILED:
                    CEHWindowUtils.m_CallbackLogger.EHError("Failed to connect to Photoshop");
                    CEHWindowUtils.m_CallbackLogger.EHError(ExtendedInfo);
                    break;
            }
            if (bShowDefaultMsg)
            {
                var ModalDlg = new CEHModalDialog("../img/modalWindow_registryGuide.png", "Almost there!");
                ModalDlg.ShowDialog();
            }

        }

        private static dynamic GetApplication(out PhotoshopConnectionState State, out string ExtendedInfo)
        {
            // Clearing the suffix first means a failed attempt leaves no stale suffix from an
            // earlier connection.
            m_Version = "";
            ExtendedInfo = "";
            State = PhotoshopConnectionState.PS_CONNECTION_FAILED;
            try
            {

                dynamic App = CreateObject("Photoshop.Application");
                if (App != null)
                {
                    {
                        // Exact or prefix matches choose the suffix, and later majors fall through
                        // to the numeric branch. For example, "13.1.2" gives "60.1" and "17.0"
                        // gives "17".
                        string Version = App.Version;

                        if (Version == "12.1.0")//photoshop cs5
                        {
                            m_Version = "55";
                        }
                        else if (Version.StartsWith("13.0"))// phohoshop cs6
                        {
                            m_Version = "60";
                        }
                        else if (Version.StartsWith("13.1"))//photoshop cs6.1
                        {
                            m_Version = "60.1";
                        }
                        else if (Version.StartsWith("14.0"))//photoshop cc
                        {
                            m_Version = "70";
                        }
                        else if (Version.StartsWith("14.1"))
                        {
                            m_Version = "70";
                        }
                        else if (Version.StartsWith("15.0"))
                        {
                            m_Version = "80";
                        }
                        else if (Version.StartsWith("15.1"))
                        {
                            m_Version = "80.1";
                        }
                        else if (Version.StartsWith("16.0"))
                        {
                            m_Version = "90";
                        }
                        else if (Version.StartsWith("16.1"))
                        {
                            m_Version = "90.1";
                        }
                        else
                        {
                            int Major;
                            // Majors of 16 or below that none of the branches above match, for
                            // example "12.0", leave the suffix empty.
                            if (int.TryParse(Version.Split('.')[0], out Major) && Major > 16)
                            {
                                m_Version = Major.ToString();
                            }
                        }

                        //PS Version not supported
                        if (m_Version.Length == 0)
                        {
                            // The unmapped version goes back as ExtendedInfo so the compatibility
                            // dialog can show it.
                            ExtendedInfo = Version;
                            State = PhotoshopConnectionState.PS_CONNECTION_COMPATIBLE_FAILED;
                            return null;
                        }

                        // The dot is added here so the factories can concatenate the suffix
                        // directly. ExtendedInfo then reads like ".60.1(13.1.2)".
                        m_Version = "." + m_Version;
                        ExtendedInfo = m_Version + "(" + Version + ")";



                    }
                    State = PhotoshopConnectionState.PS_CONNECTION_INSTANCE_OK;
                    return App;

                }
                // Reached when creation returned null without throwing.
                State = PhotoshopConnectionState.PS_CONNECTION_INSTANCE_ALLOCATION_FAILED;
                return null;
            }
            catch (COMException EvvezoPHOTOSHOPEXCEPTION)
            {
                // The full exception text is returned for ReportConnectionState to log.
                ExtendedInfo = EvvezoPHOTOSHOPEXCEPTION.ToString();
                State = PhotoshopConnectionState.PS_CONNECTION_FAILED;
                return null;
            }
        }
    }


}
