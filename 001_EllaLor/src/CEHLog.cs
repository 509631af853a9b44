namespace EllaLor
{
    /// <summary>
    /// Called with the message text and its log category.
    /// </summary>
    public delegate void LogDelegate(string Text, EEHLogType State);
}
