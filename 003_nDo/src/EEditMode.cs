namespace nDo
{
    /// <summary>
    /// Stored by name in a root layer's editMode property and read back with Enum.Parse.
    /// </summary>
    public enum EEditMode
    {
        Normal,
        Sculpt,
        Zip
    }
}
