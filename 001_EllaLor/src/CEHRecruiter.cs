using System;
using System.IO;
using System.Net;

namespace EllaLor
{
    /// <summary>
    /// Activates a licence key with the activation host and writes the licence file it grants, or
    /// writes the offline activation file for the key.
    /// </summary>
    public sealed class CEHRecruiter
    {
        /// <summary>
        /// The licence file written into the data folder, which CEHDistinguisher.Create is given.
        /// </summary>
        public const string m_LicenseFilename = "license.lic";

        private const string m_RecruitAddress = "http://www.activation.example";
        private const int m_Timeout = 5000;

        /// <summary>
        /// Sends the key's four parts (prefix, public key, licence id, volume id) and this machine's
        /// insular value to the activation host and returns the state it answers. On EHERS_OK the
        /// licence is written to DataPath\license.lic.
        /// </summary>
        public EEHRECRUITERSTATE RecruitApplication(ulong Prefix, ulong Unexclusive, ulong LicenseId, ulong VolumeId, string DataPath, bool Verbose)
        {
            uint Insular = ehmodulebridge.CEHDistinguishObject.InsularDistinguishStart();
            string RecruitCommand = m_RecruitAddress + "/" +
                "?id=" + "APP_ID_PLACEHOLDER" +
                "&l=" + Prefix + "-" + Unexclusive + "-" + LicenseId + "-" + VolumeId +
                "&i=" + Insular;
            if (Verbose)
            {
                CEHWindowUtils.m_CallbackLogger.EHInfo("RecruitCommand: " + RecruitCommand);
            }

            string Answer = "";
            StreamReader Reader = null;
            try
            {
                HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(RecruitCommand);
                Request.Timeout = m_Timeout;
                Request.ReadWriteTimeout = m_Timeout;

                WebProxy Proxy = new WebProxy(Request.Proxy.GetProxy(Request.RequestUri));
                Proxy.UseDefaultCredentials = true;
                Request.Proxy = Proxy;

                HttpWebResponse Response = (HttpWebResponse)Request.GetResponse();
                Reader = new StreamReader(Response.GetResponseStream());
                Answer = Reader.ReadToEnd().Trim();
            }
            catch (System.Security.SecurityException exception)
            {
                CEHWindowUtils.m_CallbackLogger.EHError("Exception during recruit: " + Environment.NewLine + exception.ToString());
                return EEHRECRUITERSTATE.EHERS_FORBIDDEN_REQUEST;
            }
            catch (WebException exception)
            {
                CEHWindowUtils.m_CallbackLogger.EHError("Exception during recruit: " + Environment.NewLine + exception.ToString());
                return EEHRECRUITERSTATE.EHERS_CONNECTION_FAILED;
            }
            catch (IOException exception)
            {
                CEHWindowUtils.m_CallbackLogger.EHError("Exception during recruit: " + Environment.NewLine + exception.ToString());
                return EEHRECRUITERSTATE.EHERS_CONNECTION_FAILED;
            }
            finally
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
            }

            EEHRECRUITERSTATE State;
            try
            {
                State = (EEHRECRUITERSTATE)Enum.Parse(typeof(EEHRECRUITERSTATE), Answer, true);
            }
            catch (ArgumentException)
            {
                CEHWindowUtils.m_CallbackLogger.EHError("Recruit process returned unexpected value: " + Answer);
                return EEHRECRUITERSTATE.EHERS_CONNECTION_FAILED;
            }

            if (State == EEHRECRUITERSTATE.EHERS_OK)
            {
                ehmodulebridge.CEHDistinguishFactory Factory = new ehmodulebridge.CEHDistinguishFactory();
                if (!Factory.Merge(Path.Combine(DataPath, m_LicenseFilename), Unexclusive.ToString(), LicenseId.ToString(), VolumeId.ToString(), Insular))
                {
                    State = EEHRECRUITERSTATE.EHERS_WRITE_FAILURE;
                }
                Factory.Dispose();
            }
            if (Verbose)
            {
                CEHWindowUtils.m_CallbackLogger.EHInfo("Recruit ended with: " + State.ToString());
            }
            return State;
        }

        /// <summary>
        /// Writes the offline activation file for the key and this machine's insular value to a
        /// temporary file and returns its path; empty when the file could not be written.
        /// </summary>
        public string WriteRecruitFile(string LicenseKey)
        {
            string Filename = Path.GetTempFileName();
            string Insular = ehmodulebridge.CEHDistinguishObject.InsularDistinguishStart().ToString();
            if (!ehmodulebridge.CEHDistinguishFactory.WriteRecruitFile(Filename, LicenseKey, Insular))
            {
                CEHWindowUtils.m_CallbackLogger.EHError("Failed to write the recruit file: " + Filename);
                return "";
            }
            return Filename;
        }
    }
}
