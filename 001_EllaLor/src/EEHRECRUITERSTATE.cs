namespace EllaLor
{
    /// <summary>
    /// Parsed by name from the activation host's answer.
    /// </summary>
    public enum EEHRECRUITERSTATE
    {
        EHERS_OK,
        EHERS_ALREADY_RECRUITED,
        EHERS_CONNECTION_FAILED,
        EHERS_FORBIDDEN_REQUEST,
        EHERS_NO_TABLE_ENTRY,
        EHERS_WRITE_FAILURE,
        EHERS_SQL_ERROR
    }
}
