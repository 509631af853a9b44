namespace EllaLor
{
    /// <summary>
    /// Parsed by name from the licence server's answer.
    /// </summary>
    public enum EEHDISTINGUISHSTATE
    {
        EH_DISTINGUISH_VERIFICATION_SUCCESS,
        EH_DISTINGUISH_VERIFICATION_FAILED,
        EH_DISTINGUISH_OFFLINE,
        EH_DISTINGUISH_TRIALOK,
        EH_DISTINGUISH_TRIALENDED,
        INSULAR_MISMATCH
    }
}
