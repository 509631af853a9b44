namespace nDo
{
    /// <summary>
    /// The value is the digit that starts the name of the direction layer in a normal group.
    /// </summary>
    public enum ENormalDirection
    {
        Top = 0,
        Bottom = 1,
        Right = 2,
        Left = 3,
        Front = 4
    }
}
