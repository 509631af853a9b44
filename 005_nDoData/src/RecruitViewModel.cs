/*
 * Checks a typed license key, then either activates it through EllaLor.CEHRecruiter or exports a
 * license file through a save dialog. Both commands first require a non-empty data path and then
 * call the private VerifyLicenseKey, which trims the key, splits it on dashes into exactly four
 * numeric parts and returns them as 64-bit values by ref. Activation runs the started and ended
 * handlers around the recruiter call and maps the returned state to a Status message and an
 * optional callback. The public VerifyLicenseKey overload checks only the key's format.
 */
using System;
using System.Windows;
using EllaLor;

namespace nDo.Data
{
    public class RecruitViewModel : ViewModelBase
    {
        /// <summary>
        /// Optional callbacks, one per activation outcome; each is null-checked before use, and SQL
        /// errors and unlisted states have none.
        /// </summary>
        public OnRecruitOk m_OnRecruitOK;
        public OnAlreadyRecruited m_OnAlreadyRecruited;
        public OnFailedConnection m_OnFailedConnection;
        public OnNoTableEntry m_OnNoTableEntry;
        public OnFailedFileWrite m_OnFailedFileWrite;
        public OnFailedSecurity m_OnFailedSecurity;

        /// <summary>
        /// Created lazily on first get and then reused; both lambdas ignore the command parameter.
        /// </summary>
        RelayCommand m_RecruitApplicationCmd;
        RelayCommand m_CreateRecruitFileCmd;

        String m_DataPath = "";
        /// <summary>
        /// Initial text in the key box; it has no dashes, so verifying it unchanged fails.
        /// </summary>
        String m_LicenseKey = "[Serial key goes here]";

        /// <summary>
        /// Set from the constructor; RecruitApplication invokes both without a null check, so both
        /// must be non-null.
        /// </summary>
        EventHandler m_OnRecruitStarted;
        EventHandler m_OnRecruitEnded;

        String m_Status = "Initialized...";

        public RecruitViewModel(EventHandler OnRecruitStarted, EventHandler OnRecruitEnded, String DataPath)
        {
            m_OnRecruitStarted += OnRecruitStarted;
            m_OnRecruitEnded += OnRecruitEnded;

            m_DataPath = DataPath;
        }

        public System.Windows.Input.ICommand RecruitApplicationCmd 
        {
            get
            {
                if (m_RecruitApplicationCmd == null)
                {
                    m_RecruitApplicationCmd = new RelayCommand(param => this.RecruitApplication());;
                }

                return m_RecruitApplicationCmd;
            }
        }

        public System.Windows.Input.ICommand CreateRecruitFileCmd 
        {
            get
            {
                if (m_CreateRecruitFileCmd == null)
                {
                    m_CreateRecruitFileCmd = new RelayCommand(param => this.CreateRecruitFile()); ;
                }

                return m_CreateRecruitFileCmd;
            }
        }

        public String LicenseKey 
        {
            get
            {
                return m_LicenseKey;
            }

            set
            {
                m_LicenseKey = value;
                OnPropertyChanged("LicenseKey");
            }
        }

        public String Status
        {
            get
            {
                return m_Status;
            }

            set
            {
                m_Status = value;
                OnPropertyChanged("Status");
            }
        }

        /// <summary>
        /// Exports a license file: verifies the key, lets the recruiter write a file and return its
        /// path, then copies that file to wherever the user saves.
        /// </summary>
        private void CreateRecruitFile()
        {
            if (m_DataPath.Length <= 0)
            {
                Status = "Technical Error: The datapath is not specified.";
                return;
            }

            UInt64 A = 0;
            UInt64 B = 0;
            UInt64 C = 0;
            // VerifyLicenseKey zeroes all four parts first, so after a true return they hold the
            // parsed values regardless of these starting values.
            UInt64 D = 999999999;

            if (VerifyLicenseKey(ref A, ref B, ref C, ref D) == true)
            {
                // A key that parses but has 0 in any of the first three parts, or 999999999 as the
                // fourth, leaves the method with no dialog or status message.
                if (A != 0 && B != 0 && C != 0 && D != 999999999)
                {
                    // If we are able to transform the licensekey into bytes, write the recruit file.
                    EllaLor.CEHRecruiter Recruiter = new EllaLor.CEHRecruiter();

                    // VerifyLicenseKey stored the trimmed key back, so the recruiter gets it
                    // without surrounding whitespace; an empty returned path skips the dialog.
                    String SeedFile = Recruiter.WriteRecruitFile(m_LicenseKey);

                    // Verify that the file exist.
                    if (SeedFile.Length > 0)
                    {
                        // The file dialog may change the process working directory, so it is saved
                        // here and restored right after.
                        String PrevPath = System.Environment.CurrentDirectory;

                        Microsoft.Win32.SaveFileDialog ExportDialog = new Microsoft.Win32.SaveFileDialog();

			            ExportDialog.Title = "Save license file";

                        // Specify the initial directory.
                        ExportDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory); 

                        // Filename
                        ExportDialog.FileName = "ndo_license";
                        ExportDialog.DefaultExt = ".ndo";
                        ExportDialog.Filter = "nDo License file (.ndo)|*.ndo";

                        // ShowDialog returns a nullable bool; only true copies the file, while
                        // false or null skip the copy.
                        bool? Result = ExportDialog.ShowDialog();

                        System.Environment.CurrentDirectory = PrevPath;

                        if (Result == true)
                        {
                            // Overwrites any existing file at the chosen path; IO or permission
                            // exceptions from the copy are not caught here.
                            System.IO.File.Copy(SeedFile, ExportDialog.FileName, true);
                        }
                    }

                    return;
                }
            }
            else
            {
                // Only a key that fails the format check reaches this dialog.
                CEHModalDialog Dialog = new CEHModalDialog("Failed to write licenses file. The specified license is not valid.", "License Error", true);
                Dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Activates the key and reports the outcome both in Status and through the matching
        /// optional callback.
        /// </summary>
        private void RecruitApplication() 
        {
            if (m_DataPath.Length <= 0)
            {
                Status = "Technical Error: The datapath is not specified.";
                return;
            }
            
            UInt64 A = 0;
            UInt64 B = 0;
            UInt64 C = 0;
            UInt64 D = 999999999;

            if (VerifyLicenseKey(ref A, ref B, ref C, ref D) == true)
            {
                if (A != 0 && B != 0 && C != 0 && D != 999999999)
                {
                    // If we are able to transform the licensekey into bytes, try to recruit the application.
                    m_OnRecruitStarted(this, EventArgs.Empty);
                    // Blocks the calling thread for one second after the started handler; if this
                    // runs on the UI thread, nothing redraws during the wait or the recruiter
                    // call.
                    System.Threading.Thread.Sleep(1000);

                    EllaLor.CEHRecruiter Recruiter = new EllaLor.CEHRecruiter();
                    // The ended handler below runs whatever state comes back, but not if this call
                    // throws.
                    EllaLor.EEHRECRUITERSTATE RecruitState = Recruiter.RecruitApplication(A, B, C, D, m_DataPath, true);

                    m_OnRecruitEnded(this, EventArgs.Empty);

                    // Each handled state runs its callback, if set, and sets Status; only the
                    // already-recruited case sets Status first, so the other callbacks see the
                    // previous Status text.
                    switch (RecruitState)
                    {
                        case EllaLor.EEHRECRUITERSTATE.EHERS_ALREADY_RECRUITED:
                        {
                            Status = "This license has already been activated on another machine.";

                            if (m_OnAlreadyRecruited != null)
                            {
                                m_OnAlreadyRecruited();
                            }
                            break;
                        }
                        case EllaLor.EEHRECRUITERSTATE.EHERS_CONNECTION_FAILED:
                        {
                            if (m_OnFailedConnection != null)
                            {
                                m_OnFailedConnection();
                            }

                            Status = "Failed to activate license. No Internet connection was found or your firewall is blocking http://www.activation.example.";

                            break;
                        }
                        case EllaLor.EEHRECRUITERSTATE.EHERS_FORBIDDEN_REQUEST:
                        {
                            if (m_OnFailedSecurity != null)
                            {
                                m_OnFailedSecurity();
                            }

                            Status = "Failed to activate license. A security exception occurred during proxy setup.";
                            break;
                        }
                        case EllaLor.EEHRECRUITERSTATE.EHERS_NO_TABLE_ENTRY:
                        {
                            if (m_OnNoTableEntry != null)
                            {
                                m_OnNoTableEntry();
                            }

                            Status = "No entry in the license table found, this serial is invalid.";
                            break;
                        }
                        case EllaLor.EEHRECRUITERSTATE.EHERS_OK:
                        {
                            if (m_OnRecruitOK != null)
                            {
                                m_OnRecruitOK();
                            }

                            Status = "Your license has been successfully activated!";
                            break;
                        }
                        case EllaLor.EEHRECRUITERSTATE.EHERS_WRITE_FAILURE:
                        {
                            if (m_OnFailedFileWrite != null)
                            {
                                m_OnFailedFileWrite();
                            }

                            Status = "Failed to activate license. Could not write license file.";
                            break;
                        }
                        // SQL errors set a message but have no callback.
                        case EllaLor.EEHRECRUITERSTATE.EHERS_SQL_ERROR:
                            Status = "Internal SQL error during activation process.";
                            break;
                        // Any other state reuses the invalid-key text, so it reads the same as a
                        // format failure.
                        default:
                            Status = "The serial key is invalid.";
                            break;
                    }

                    return;
                }
                else
                {
                    // Reached when the key parses but a first-three part is 0 or the fourth is
                    // 999999999.
                    Status = "The serial key is valid, but the verification process failed.";
                    return;
                }
            }

            // Every format failure, including an empty key, ends here.
            Status = "The serial key is invalid.";
        }

        /// <summary>
        /// Splits the key field into four dash-separated digit groups and parses each to UInt64.
        /// For example, '12-34-56-78' yields 12, 34, 56, 78 and true; an early rejection leaves all
        /// four at 0.
        /// </summary>
        private bool VerifyLicenseKey(ref UInt64 PartA, ref UInt64 PartB, ref UInt64 PartC, ref UInt64 PartD)
        {
            PartA = PartB = PartC = PartD = 0;

            // This check runs before Trim, so an all-space key gets past it and is rejected later
            // by the empty-tail check.
            if (m_LicenseKey.Length == 0)
            {
                return false;
            }

            // The trimmed key is stored back into the field without raising a LicenseKey change,
            // and later uses of the field see this value.
            m_LicenseKey = m_LicenseKey.Trim();

            int Current = 0;
            int Index = 0;
            int Pos = 0;

            // Split the string into pieces.
            String[] Strings = new string[4];

            // Each pass stores the text between the previous dash and this one; for '12-34-56-78'
            // it stores '12', '34' and '56' and ends with Index 3 and Current 9.
            while ((Pos = m_LicenseKey.IndexOf("-", Pos)) != -1)
            {
                // we should not be here if Pos == Start
                if ((Pos - Current) == 0)
                {
                    // A leading dash or two dashes in a row give an empty piece, as in '-1-2-3' or
                    // '1--2-3-4'.
                    return false;
                }

                // More than 4 pieces.
                if (Index > 3)
                {
                    // Reached only at a fifth dash, when four pieces are already stored.
                    return false;
                }
                
                Strings[Index] = m_LicenseKey.Substring(Current, Pos - Current);
                
                Pos++;
                Index++;
                Current = Pos;
            }

             // With exactly four dashes, e.g. '1-2-3-4-5', the loop ends with Index 4 and this
             // check rejects the key.
             if (Index > 3)
            {
                // It should not be possible to have more than 4.. see above.
                // Note.. this should never happen.
                return false;
            }
                            
             // We should not have an empty string.
            if ((m_LicenseKey.Length - Current) == 0)
            {
                // A trailing dash, as in '1-2-3-', leaves nothing after it; a key that was all
                // spaces also ends here, with Length 0.
                return false;
            }
            
            // The tail after the last dash becomes the fourth piece, '78' in the trace above.
            Strings[Index] = m_LicenseKey.Substring(Current, m_LicenseKey.Length - Current);

             // String is not the right size.
            if (Index != 3)
            {
                // Fewer than three dashes, e.g. '1-2-3', leave Index below 3.
                return false;
            }

             if (Strings[0].Length <= 0 || Strings[1].Length <= 0 || Strings[2].Length <= 0 || Strings[3].Length <= 0)
            {
                return false;
            }
            
            for (int i = 0; i < Strings.Length; i++)
            {
                for (int j = 0; j < Strings[i].Length; j++)
                {
                    // Any non-numeric character rejects the key, including spaces around dashes as
                    // in '1 - 2 - 3 - 4'.
                    if (!Char.IsNumber(Strings[i][j]))
                    {
                        return false;
                    }
                }
            }

            try
            {
                // Parts are assigned one by one, so if a later piece fails to parse, earlier parts
                // keep their parsed values while false is returned.
                PartA = UInt64.Parse(Strings[0]);
                PartB = UInt64.Parse(Strings[1]);
                PartC = UInt64.Parse(Strings[2]);
                PartD = UInt64.Parse(Strings[3]);

            }
            catch (FormatException FormatEx)
            {
                // Reached when a piece passed Char.IsNumber with a non-ASCII numeric character
                // such as '²', which UInt64.Parse rejects.
                CNdoLogger.Error(FormatEx.ToString());
                return false;
            }

            catch (OverflowException OverflowEx)
            {
                // A piece above UInt64.MaxValue, 18446744073709551615, lands here.
                CNdoLogger.Error(OverflowEx.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs the same split and digit rules on the given string but parses nothing, so a
        /// 25-digit group still returns true; the key field is left as it was, and null throws from
        /// Trim.
        /// </summary>
        public bool VerifyLicenseKey(String _licenseKey) 
        {
            // Here the trim comes before the empty check, so an all-space key is rejected at once.
            _licenseKey = _licenseKey.Trim();
            
            if (_licenseKey.Length == 0)
            {
                return false;
            }

            int Current = 0;
            int Index = 0;
            int Pos = 0;

            // Split the string into pieces.
            String[] Strings = new string[4];

            while ((Pos = _licenseKey.IndexOf("-", Pos)) != -1)
            {
                // we should not be here if Pos == Start
                if ((Pos - Current) == 0)
                {
                    return false;
                }

                // More than 4 pieces.
                if (Index > 3)
                {
                    return false;
                }
                
                Strings[Index] = _licenseKey.Substring(Current, Pos - Current);
                
                Pos++;
                Index++;
                Current = Pos;
            }

             if (Index > 3)
            {
                // It should not be possible to have more than 4.. see above.
                // Note.. this should never happen.
                return false;
            }
                            
             // We should not have an empty string.
            if ((_licenseKey.Length - Current) == 0)
            {
                return false;
            }
            
            Strings[Index] = _licenseKey.Substring(Current, _licenseKey.Length - Current);

             // String is not the right size.
            if (Index != 3)
            {
                return false;
            }

            if (Strings[0].Length <= 0 || Strings[1].Length <= 0 || Strings[2].Length <= 0 || Strings[3].Length <= 0)
            {
                return false;
            }
            
            for (int i = 0; i < Strings.Length; i++)
            {
                for (int j = 0; j < Strings[i].Length; j++)
                {
                    if (!Char.IsNumber(Strings[i][j]))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
