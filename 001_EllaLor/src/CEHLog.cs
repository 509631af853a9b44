namespace EllaLor
{
    /// <summary>
    /// Called with the message text and its log category.
    /// </summary>
    public delegate void LogDelegate(string Text, EEHLogType State);

    public enum EEHLogType
    {
        EH_LOG_ERROR,
        EH_LOG_INFO
    }

    /// <summary>
    /// Hands the library's messages to the LogDelegate the program sets; without one they are dropped.
    /// </summary>
    public class CEHCallbackLogger
    {
        public LogDelegate m_LogDelegate = null;

        public void EHError(string Text)
        {
            if (m_LogDelegate != null)
            {
                m_LogDelegate(Text, EEHLogType.EH_LOG_ERROR);
            }
        }

        public void EHInfo(string Text)
        {
            if (m_LogDelegate != null)
            {
                m_LogDelegate(Text, EEHLogType.EH_LOG_INFO);
            }
        }
    }
}
