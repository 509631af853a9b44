namespace nDo
{
    /// <summary>
    /// Bevel directions; each value is the charID Photoshop uses for it.
    /// </summary>
    public enum ESlant
    {
        Up = 1231953952,
        Down = 1333097504
    }
}
