/*
 * Decides a license state for the application by combining a local license file, a trial record
 * and a request to a web licensing service. Create stores the license file path, data directory
 * and verbose flag, and it must run before Impulse. Impulse lazily builds the shared
 * CEHDistinguishObject and falls back to TrialIsValid when the license file cannot be loaded.
 * Otherwise it sends the license identifiers in a query string and parses the reply text as an
 * EEHDISTINGUISHSTATE name. Caught network failures are turned into the offline state's name, so
 * they pass through the same parsing step as a server reply.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.IO;

namespace EllaLor
{
    /// <summary>
    /// Manages license, verification and products. Fully functional license management solution.
    /// </summary>
    public sealed class CEHDistinguisher
    {
        #region PUBLIC

            /// <summary>
            /// Distinguishes local license file data.
            /// </summary>
            /// <param name="DistinguishObject">File containing license file data.</param>
            /// <param name="DataPath">The path to the data directory.</param>
            /// <param name="Verbose">Enable or disable verbose mode.</param>
            public void Create(string DistinguishObject, string DataPath, bool Verbose = false)
            {
                // Only stores the values and reads no file, so Impulse must come after this call:
                // it passes m_DistinguishObjectName to the license object, and TrialIsValid builds
                // the template path from m_DataPath.
                m_DataPath = DataPath;
                m_DistinguishObjectName = DistinguishObject;
                m_Verbose = Verbose;
            }

            /// <summary>
            /// Declares that a license has been invalidated.
            /// </summary>
            public void InvalidateObject()
            {
                // Acts on the instance built by Impulse, so at least one Impulse call is expected
                // first; the state change itself happens inside CEHDistinguishObject.
                WriteVerbose("License was invalidated");
                m_DistinguishObject.Invalidate();
            }
            
            /// <summary>
            /// Pings the specified address with a licensing request and processes the result.
            /// </summary>
            /// <param name="Param">Number of days left of trial.</param>
            /// <param name="ForceOffLine">Forces the plugin to work in offline mode.</param>
            /// <returns>The state the license is in.</returns>
            public EEHDISTINGUISHSTATE Impulse(ref object Param, bool ForceOffLine)
            {
                // Check if there's an exists a valid license file.
                if (m_DistinguishObject == null)
                {
                    // Built once and kept across calls, including the recursive retries made after
                    // an insular mismatch.
                    m_DistinguishObject = new ehmodulebridge.CEHDistinguishObject();
                }
                // Create runs on every call, so the license file is reloaded each time; a false
                // result sends the method to the trial path and no request is made.
                if (!m_DistinguishObject.Create(m_DistinguishObjectName))
                {
                    WriteVerbose("Failed to load license file");
                    if (m_Verbose)
                    {
                        // Verbose mode only: dumps the raw license file to the error log. Any read
                        // exception is logged in its place and never stops the trial check that
                        // follows.
                        TextReader fileReader = null;
                        try
                        {
                            fileReader = new StreamReader(m_DistinguishObjectName);
                            string FileContents = fileReader.ReadToEnd();
                            CEHWindowUtils.m_CallbackLogger.EHError(FileContents);
                        }
                        catch (FileNotFoundException exception)
                        {
                            CEHWindowUtils.m_CallbackLogger.EHError(exception.ToString());
                        }
                        catch (FileLoadException exception)
                        {
                            CEHWindowUtils.m_CallbackLogger.EHError(exception.ToString());
                        }
                        catch (DirectoryNotFoundException exception)
                        {
                            CEHWindowUtils.m_CallbackLogger.EHError(exception.ToString());
                        }
                        catch (IOException exception)
                        {
                            CEHWindowUtils.m_CallbackLogger.EHError(exception.ToString());
                        }
                        catch (System.Exception exception)
                        {
                            CEHWindowUtils.m_CallbackLogger.EHError(exception.ToString());
                        }
                        finally
                        {
                            if (fileReader != null) { fileReader.Close(); }
                        }
                        // Still verbose only: logs the path and the object's create state after
                        // the file dump.
                        CEHWindowUtils.m_CallbackLogger.EHError("Failed to load license file: " + m_DistinguishObjectName);
                        CEHWindowUtils.m_CallbackLogger.EHError("Create State: " + m_DistinguishObject.GetCreateState());
                    }
                    // With no loadable license the trial decides: TRIALENDED when TrialIsValid
                    // fails, otherwise TRIALOK with the remaining days boxed into Param. Param is
                    // left untouched on every other path.
                    int NumberOfDaysLeft = 0;
                    if (!TrialIsValid(ref NumberOfDaysLeft))
                    {
                        WriteVerbose("Traial not valid: " + NumberOfDaysLeft);
                        return EEHDISTINGUISHSTATE.EH_DISTINGUISH_TRIALENDED;
                    }
                    Param = NumberOfDaysLeft;
                    return EEHDISTINGUISHSTATE.EH_DISTINGUISH_TRIALOK;
                }
                    

                // Compile Query and Get License Data
                string BaseAdress = "apps.evvezo.example";
                // The request goes over plain HTTP to a fixed path on the licensing host.
                string ConnectType = "http" + "://" + BaseAdress + "/user/public/index.php";
                string Unexclusive = m_DistinguishObject.GetUnexclusiveDistinguish();
                string LicenseId = m_DistinguishObject.GetID();
                string VolumeId = m_DistinguishObject.GetVID();
                // Fetched on each call, so a retry after an insular mismatch asks for it again;
                // the same value is later handed to HasValidDisunite.
                uint Insular = ehmodulebridge.CEHDistinguishObject.NextInsularDistinguish();

                // The id parameter carries the application tag, l joins a fixed prefix and the
                // three license identifiers with dashes, and i carries the insular value. For
                // example, identifiers A1, 7 and C3 with insular 42 give l=prefix-A1-7-C3&i=42.
                string ImpulseCommand = ConnectType +                       /* address     */
                    "?id=" + "APP_ID_PLACEHOLDER" +                         /* application */
                    "&l=" + "LICENSE_PREFIX_PLACEHOLDER" + "-" +
                    Unexclusive + "-" + LicenseId + "-" + VolumeId +        /* data        */
                    "&i=" + Insular;                                        /* insular     */

                // Verbose output lists the full request URL and each identifier that went into it.
                WriteVerbose("ImpulseCommand: " + ImpulseCommand);
                WriteVerbose("BaseAdress: " + ConnectType);
                WriteVerbose("Insular: " + Insular);
                WriteVerbose("Unexclusive: " + Unexclusive);
                WriteVerbose("LicenseId: " + LicenseId);
                WriteVerbose("VolumeId: " + VolumeId);

                // Check valid Information
                if (Unexclusive.Length == 0 || LicenseId.Length == 0 || VolumeId.Length == 0)
                {
                    // Any empty identifier fails verification before any network traffic.
                    WriteVerbose("Invalid license parameters");
                    return EEHDISTINGUISHSTATE.EH_DISTINGUISH_VERIFICATION_FAILED;
                }

                // Defaults to failure and is overwritten only by a successful parse of the
                // response text.
                EEHDISTINGUISHSTATE State = EEHDISTINGUISHSTATE.EH_DISTINGUISH_VERIFICATION_FAILED;
                string LicenseDataFromServer = "";

                StreamReader reader = null;
                try
                {
                    // Setup Web connection
                    HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(ImpulseCommand);

                    // Setup proxy
                    Uri proxyUri = webRequest.Proxy.GetProxy(webRequest.RequestUri);
                    // Wraps the system proxy chosen for this URI in a WebProxy that sends the
                    // logged-on user's default credentials; when no proxy applies, GetProxy
                    // returns the request URI itself.
                    WebProxy proxy = new WebProxy(proxyUri);
                    proxy.UseDefaultCredentials = true;
                    webRequest.Proxy = proxy;
                    string ProxyCredentials = "";
                    if (proxy.Credentials != null)
                    {
                        WriteVerbose("Found proxy");
                        NetworkCredential credential = proxy.Credentials.GetCredential(webRequest.RequestUri, "Basic");
                        if (credential != null)
                        {
                            WriteVerbose("Found Proxy Credentials");
                            // Credential text, domain and user name are gathered only for the log
                            // line below.
                            ProxyCredentials = credential.ToString() + Environment.NewLine + credential.Domain + Environment.NewLine + credential.UserName;
                        }
                    }
                    string ProxyAddress = proxy.GetProxy(webRequest.RequestUri).ToString();
                    // When no proxy applies, the address is the service host itself, so the
                    // settings are logged only when a separate proxy sits in the path.
                    if (ProxyAddress.IndexOf("evvezo") == -1)
                    {
                        CEHWindowUtils.m_CallbackLogger.EHInfo("Using the following proxy settings: " + ProxyCredentials + Environment.NewLine + ProxyAddress);
                    }

                    // Get response information
                    HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse();
                    // GetResponse throws WebException for error statuses, so this branch sees only
                    // statuses it lets through, such as other 2xx codes; the body is still read
                    // and parsed afterwards.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        ReportResponse(response);
                    }
                    // Create Stream to read server response from
                    reader = new StreamReader(response.GetResponseStream());
                    // The whole body is taken as the state name, and the finally block closes the
                    // reader before it is parsed.
                    LicenseDataFromServer = reader.ReadToEnd();
                }
                catch (System.Security.SecurityException exception)
                {
                    CEHWindowUtils.m_CallbackLogger.EHError("Exception during impulse: " + Environment.NewLine + exception.ToString());
                    // Each caught failure stores the offline state's name as text, so the parse
                    // below yields EH_DISTINGUISH_OFFLINE and the offline check applies.
                    // Exceptions of other types are not caught here and leave the method.
                    LicenseDataFromServer = EEHDISTINGUISHSTATE.EH_DISTINGUISH_OFFLINE.ToString();
                }
                catch (WebException exception)
                {
                    CEHWindowUtils.m_CallbackLogger.EHError("Exception during impulse: " + Environment.NewLine + exception.ToString());
                    LicenseDataFromServer = EEHDISTINGUISHSTATE.EH_DISTINGUISH_OFFLINE.ToString();

                    CEHWindowUtils.m_CallbackLogger.EHError("Exception Status: " + exception.Status.ToString());
                    // For these statuses the server may still have sent a response, such as a 404
                    // or 500 under ProtocolError, and that response is logged in full when
                    // present.
                    if (exception.Status == WebExceptionStatus.ProtocolError ||
                        exception.Status == WebExceptionStatus.SendFailure ||
                        exception.Status == WebExceptionStatus.ReceiveFailure ||
                        exception.Status == WebExceptionStatus.TrustFailure ||
                        exception.Status == WebExceptionStatus.SecureChannelFailure ||
                        exception.Status == WebExceptionStatus.ServerProtocolViolation ||
                        exception.Status == WebExceptionStatus.Timeout ||
                        exception.Status == WebExceptionStatus.RequestProhibitedByCachePolicy ||
                        exception.Status == WebExceptionStatus.RequestProhibitedByProxy)
                    {
                        HttpWebResponse response = ((exception.Response as HttpWebResponse));
                        if (response != null)
                        {
                            ReportResponse(response);
                        }
                    }

                }
                catch (System.IO.IOException exception)
                {
                    CEHWindowUtils.m_CallbackLogger.EHError("Exception during impulse: " + Environment.NewLine + exception.ToString());
                    LicenseDataFromServer = EEHDISTINGUISHSTATE.EH_DISTINGUISH_OFFLINE.ToString();
                }
                finally
                {
                    // Closes the reader even when reading failed.
                    if (reader != null)
                    {
                        reader.Close();
                    }
                }
            
                // Decode Server Response
                try
                {
                    // The parse ignores case, so eh_distinguish_verification_success matches. An
                    // empty body or a name outside the enum throws ArgumentException, which
                    // becomes VERIFICATION_FAILED below. Enum.Parse also accepts numeric text.
                    State = (EEHDISTINGUISHSTATE)Enum.Parse(typeof(EEHDISTINGUISHSTATE), LicenseDataFromServer, true);
                    if (State == EEHDISTINGUISHSTATE.INSULAR_MISMATCH)
                    {
                        // Retries after a ten-second pause, recursing until IsLastInsular reports
                        // true. Each level reloads the license, makes a full new request and
                        // returns its result directly.
                        if (!ehmodulebridge.CEHDistinguishObject.IsLastInsular())
                        {
                            // Try next key
                            WriteVerbose("Insular mismatch, checking next.");
                            Thread.Sleep(10000);
                            return Impulse(ref Param, ForceOffLine);
                        }
                        // At the last insular value the mismatch is kept and returned.
                        State = EEHDISTINGUISHSTATE.INSULAR_MISMATCH;
                    }
                    else if (State == EEHDISTINGUISHSTATE.EH_DISTINGUISH_OFFLINE)
                    {
                        // An offline state, whether sent by the server or produced by a caught
                        // network failure, stands only if the license object holds a valid offline
                        // record for this insular value. Otherwise it is downgraded to
                        // VERIFICATION_FAILED.
                        if (!m_DistinguishObject.HasValidDisunite(Insular))
                        {
                            CEHWindowUtils.m_CallbackLogger.EHError("Could not detect offline mode. Application could have been registered with another network adapter?");
                            State = EEHDISTINGUISHSTATE.EH_DISTINGUISH_VERIFICATION_FAILED;
                        }
                    }
                }
                catch (ArgumentException exception)
                {
                    // Reached when the response text is not a state name, for example an HTML page
                    // or an empty body; the raw text is logged.
                    CEHWindowUtils.m_CallbackLogger.EHError("Exception during impulse: " + Environment.NewLine + exception.ToString());
                    CEHWindowUtils.m_CallbackLogger.EHError("Impulse process returned unexpected value: " + LicenseDataFromServer);
                    State = EEHDISTINGUISHSTATE.EH_DISTINGUISH_VERIFICATION_FAILED; 
                }
                
                // Process Received State
                if (State != EEHDISTINGUISHSTATE.EH_DISTINGUISH_VERIFICATION_SUCCESS)
                {
                    // Every state other than VERIFICATION_SUCCESS, including OFFLINE and
                    // INSULAR_MISMATCH, is logged as an error but still returned as is.
                    CEHWindowUtils.m_CallbackLogger.EHError("Verification failed with code: " + State.ToString());
                }
                else
                {
                    // size is the character length of the state name, for example 35 for
                    // EH_DISTINGUISH_VERIFICATION_SUCCESS.
                    WriteVerbose("Impulse Ended with: " + State.ToString() + " size(" + State.ToString().Length + ") ");
                }
                return State;
            }

        #endregion

        #region PRIVATE

            /// <summary>
            /// Builds one multi-line dump of status, server, content metadata, cookies, headers and
            /// response URI, and logs it as a single info entry.
            /// </summary>
            private void ReportResponse(HttpWebResponse response)
            {
                string Out = "StatusCode : " + response.StatusCode + Environment.NewLine;
                Out += "Server: " + response.Server + Environment.NewLine;
                Out += "ContentType: " + response.ContentType + Environment.NewLine;
                Out += "ContentLength: " + response.ContentLength + Environment.NewLine;
                Out += "LastModified: " + response.LastModified + Environment.NewLine;
                Out += "Method: " + response.Method + Environment.NewLine;

                Out += "Cookies: " + Environment.NewLine;
                for (int i = 0; i < response.Cookies.Count; ++i)
                {
                    System.Net.Cookie cookie = response.Cookies[i];
                    Out += cookie.Name + "," + cookie.Value + "," + Environment.NewLine;
                }

                // Indexing the header collection by position yields header values without their
                // names.
                for (int i = 0; i < response.Headers.Count; ++i)
                {
                    Out += "Header: " + response.Headers[i] + Environment.NewLine;
                }

                Out += "OriginalString: " + response.ResponseUri.OriginalString + Environment.NewLine;
                Out += "Port: " + response.ResponseUri.Port + Environment.NewLine;
                Out += "Query: " + response.ResponseUri.Query + Environment.NewLine;
                
                // ContentLength is -1 when the length is unknown, so bodies without a length
                // header are not included; reading here consumes the response stream.
                if (response.ContentLength > 0)
                {
                    StreamReader reader = null;
                    reader = new StreamReader(response.GetResponseStream());
                    string LicenseDataFromServer = reader.ReadToEnd();
                    reader.Close();
                    Out += "Content: " + Environment.NewLine;
                    Out += LicenseDataFromServer;
                    
                }

                CEHWindowUtils.m_CallbackLogger.EHInfo("Response contains: " + Environment.NewLine + Out);
            }

            /// <summary>
            /// Looks up the timeframe id linked to a license by public key and license id. It
            /// returns true and sets TimeframeId only when a row was read, and it uses the first
            /// row only. The ulong arguments become digit text in the WHERE clause.
            /// </summary>
            private bool SelectTimeFrameID(ref uint TimeframeId, CEHSQLConnection Connection, ulong Unexclusive, ulong LicenseId)
            {
                CEHSelectStatement statement = new CEHSelectStatement();
                statement.Column = "timeframe_id";
                statement.Table = "ndo_license";
                statement.Where = "public_key = " + Unexclusive +
                                    " and license_id = " + LicenseId;
                if (statement.Execute(Connection))
                {
                    MySql.Data.MySqlClient.MySqlDataReader reader = statement.GetReader();
                    if (!reader.HasRows)
                    {
                        return false;
                    }
                    if (reader.Read())
                    {
                        TimeframeId = reader.GetUInt32("timeframe_id");
                        reader = null;
                        statement.Close();
                        return true;
                    }
                }
                statement.Close();
                return false;
            }

            /// <summary>
            /// Reads the start date and frame value of the timeframe row with the given id, which
            /// can come from SelectTimeFrameID. Like that method, it returns true only when a row
            /// was actually read.
            /// </summary>
            private bool SelectTimeData(ref DateTime Start, ref uint Frame, CEHSQLConnection Connection, uint TimeFrameId)
            {
                CEHSelectStatement statement = new CEHSelectStatement();
                statement.Column = "start, frame";
                statement.Table = "ndo_license_timeframe";
                statement.Where = "id = " + TimeFrameId;
                if (statement.Execute(Connection))
                {
                    MySql.Data.MySqlClient.MySqlDataReader reader = statement.GetReader();
                    if (!reader.HasRows)
                    {
                        return false;
                    }
                    if (reader.Read())
                    {
                        Start = reader.GetDateTime("start");
                        Frame = reader.GetUInt32("frame");
                        reader = null;
                        statement.Close();
                        return true;
                    }
                }
                statement.Close();
                return false;
            }

            /// <summary>
            /// Reads the private_key column of the row matching all three license identifiers into
            /// Insular; returns false when no row matches or the statement fails.
            /// </summary>
            private bool SelectInsular(ref uint Insular, CEHSQLConnection Connection, ulong Unexclusive, ulong LicenseId, ulong VolumeId)
            {
                CEHSelectStatement statement = new CEHSelectStatement();
                statement.Column = "private_key";
                statement.Table = "ndo_license";
                statement.Where = "public_key = " + Unexclusive +
                                    " and license_id = " + LicenseId +
                                    " and volume_id = " + VolumeId;
                if (statement.Execute(Connection))
                {
                    MySql.Data.MySqlClient.MySqlDataReader reader = statement.GetReader();
                    if (!reader.HasRows)
                    {
                        return false;
                    }
                    if (reader.Read())
                    {
                        Insular = reader.GetUInt32("private_key");
                        reader = null;
                        statement.Close();
                        return true;
                    }
                }
                statement.Close();
                return false;
            }

            /// <summary>
            /// Has two paths. When the local trial file exists, its stored start and last-seen
            /// dates are checked and the last-seen date is refreshed. Otherwise the trial is
            /// started by stamping the start time into a template record and copying it to the
            /// local path. True means the trial is running; NumberOfDaysLeft is set on both success
            /// paths and on the expiry path.
            /// </summary>
            private bool TrialIsValid(ref int NumberOfDaysLeft)
            {
                // we may not have created our settings path.

                ehmodulebridge.CEHAscertain ascertain = null;

                string localSettingsAscertainFilePath = CEHWindowUtils.GetAFile();

                if (File.Exists(localSettingsAscertainFilePath))
                {
                    ascertain = new ehmodulebridge.CEHAscertain();
                    if (ascertain.Open(localSettingsAscertainFilePath))
                    {
                        WriteVerbose("Ascertain: started/opened");

                        // Logic
                        string birthStr = ascertain.Get(0);
                        // Slot 0 holds the trial start, and slot 1 holds the date last seen by a
                        // successful check.
                        string lastDateStr = ascertain.Get(1);

                        DateTime currentTime = DateTime.Now;
                        // Taken before validation but written only on success, so a failed check
                        // leaves the stored last-seen date unchanged. ToString and Parse both use
                        // the current culture, so a record written under another culture can end
                        // in the FormatException path.
                        string newWriteStr = currentTime.ToString();

                        DateTime birth;
                        DateTime lastDate;
                        TimeSpan lastDateSpan;
                        try
                        {
                            birth = DateTime.Parse(birthStr);
                            lastDate = DateTime.Parse(lastDateStr);
                            lastDateSpan = DateTime.Now - lastDate;
                        }
                        catch (FormatException exception)
                        {
                            WriteVerbose("Exception during Trial verification: " + Environment.NewLine + exception.ToString() + Environment.NewLine);
                            WriteVerbose("One: " + birthStr);
                            WriteVerbose("Two: " + lastDateStr);
                            WriteVerbose("Ascertan 1.4");
                            return false;
                        }

                        // A negative span means the stored last-seen date lies after now, for
                        // example after the clock was set back, and the trial is refused.
                        if (lastDateSpan.ToString()[0] == '-')
                        {
                            WriteVerbose("Ascertain: Negative range");
                            return false;
                        }

                        TimeSpan timeSpan = DateTime.Now - birth;
                        // Counts whole elapsed days: a start 12 days 5 hours ago gives 30 - 12 =
                        // 18. A start 31 days ago gives 0 and fails the check below, while exactly
                        // 30 days passes with 0 left.
                        NumberOfDaysLeft = Math.Max(30 - timeSpan.Days, 0);
                        if (timeSpan > new TimeSpan(30, 0, 0, 0))
                        {
                            WriteVerbose("Ascertain: Trial ended");
                            return false;
                        }

                        // Stores now as the last-seen date, so the next run can detect a clock set
                        // back before it.
                        ascertain.Update(newWriteStr);
                        ascertain.Close();
                        WriteVerbose("Number of trial days left: " + NumberOfDaysLeft);

                        return true;
                    }
                    else
                    {
                        CEHWindowUtils.m_CallbackLogger.EHError("Failed to open trial, Write and Read permissions failed");
                        return false;
                    }
                }
                else
                {
                    // First check for existance of "for all users" file
                    string sourcePath = m_DataPath + "/settings/ascertain.dis";

                    if (CEHWindowUtils.ForAllUsers())
                    {
                        WriteVerbose("'For All users' - detected");
                     
                        // check last write for current...
                        string allUsersAscertainFilePath = CEHWindowUtils.GetA2File();
                        // All-users mode copies the template once to a shared location and then
                        // works on that copy, so the start time merged below is written there.
                        if (!File.Exists(allUsersAscertainFilePath))
                        {
                            try
                            {
                                File.Copy(sourcePath, allUsersAscertainFilePath);
                                WriteVerbose("Sucessfully copied base data");
                            }
                            catch (Exception exception)
                            {
                                CEHWindowUtils.m_CallbackLogger.EHError(exception.ToString());
                                return false;
                            }
                        }
                        sourcePath = allUsersAscertainFilePath;
                    }
                    else
                    {
                        WriteVerbose("'Only this user' - detected");
                    }

                    // Open and validate ascertain file
                    ascertain = new ehmodulebridge.CEHAscertain();
                    if (ascertain.Open(sourcePath))
                    {
                        WriteVerbose("Ascertain: file present");
                        string first = ascertain.Get(0);
                        string second = ascertain.Get(1);
                        // Both slots empty marks an unused record: stamp the start time, close it,
                        // and copy it to the local path, so the first branch applies from the next
                        // call on. A record whose slots are already filled falls through to the
                        // final false.
                        if (first == second && first.Length == 0)
                        {
                            // there is no starting time.
                            WriteVerbose("Ascertain: Not used");
                            bool res = true;
                            try
                            {
                                // A failed merge is only logged; the copy still happens and the
                                // result stays true.
                                if (!ascertain.Merge(DateTime.Now.ToString()))
                                {
                                    WriteVerbose("Failed to go to trial mode");
                                }
                                else
                                {
                                    WriteVerbose("Successfully merged ascertain data");
                                }

                                // The record is closed before File.Copy. The copy does not
                                // overwrite, so an existing local file raises IOException and
                                // makes the result false.
                                ascertain.Close();
                                File.Copy(sourcePath, localSettingsAscertainFilePath);
                                WriteVerbose("Ascertain: file copied");
                            }
                            catch (PathTooLongException exception)
                            {
                                CEHWindowUtils.m_CallbackLogger.EHError(exception.ToString());
                                res = false;
                            }
                            catch (DirectoryNotFoundException exception)
                            {
                                CEHWindowUtils.m_CallbackLogger.EHError(exception.ToString());
                                res = false;
                            }
                            catch (FileNotFoundException exception)
                            {
                                CEHWindowUtils.m_CallbackLogger.EHError(exception.ToString());
                                res = false;
                            }
                            catch (UnauthorizedAccessException exception)
                            {
                                CEHWindowUtils.m_CallbackLogger.EHError(exception.ToString());
                                res = false;
                            }
                            catch (IOException exception)
                            {
                                CEHWindowUtils.m_CallbackLogger.EHError(exception.ToString());
                                res = false;
                            }
                            catch (NotSupportedException exception)
                            {
                                CEHWindowUtils.m_CallbackLogger.EHError(exception.ToString());
                                res = false;
                            }
                            catch (System.Exception exception)
                            {
                                CEHWindowUtils.m_CallbackLogger.EHError(exception.ToString());
                                res = false;
                            }
                            if (res)
                            {
                                WriteVerbose("Ascertain: Success");
                                // A freshly started trial reports the full 30 days.
                                NumberOfDaysLeft = 30;
                                CEHWindowUtils.m_CallbackLogger.EHInfo("Number of trial days left: " + NumberOfDaysLeft);
                            }
                            return res;
                        }
                    }
                    else
                    {
                        CEHWindowUtils.m_CallbackLogger.EHError("Failed to open ascertain data file: " + sourcePath);
                    }
                }
                return false;
            }

            /// <summary>
            /// Info logging gated by the verbose flag set in Create.
            /// </summary>
            private void WriteVerbose(string Text)
            {
                if (m_Verbose)
                {
                    CEHWindowUtils.m_CallbackLogger.EHInfo(Text);
                }
            }

        #endregion

        #region MEMBERS

            /// <summary>
            /// Path of the license file, passed to CEHDistinguishObject.Create and read directly
            /// for the verbose dump.
            /// </summary>
            private string m_DistinguishObjectName = "";

            /// <summary>
            /// Created on the first Impulse call and kept for the lifetime of this object.
            /// </summary>
            private ehmodulebridge.CEHDistinguishObject m_DistinguishObject;

            /// <summary>
            /// Base directory that holds the settings/ascertain.dis trial template.
            /// </summary>
            private string m_DataPath = "";

            private bool m_Verbose = false;

        #endregion
    }
}
