namespace nDo
{
    /// <summary>
    /// Bevel and stroke styles; each value is the charID Photoshop uses for it.
    /// </summary>
    public enum EBevel
    {
        Inner = 1231974978,
        Outer = 1333031490,
        Emboss = 1164796531,
        Groove = 1349272930,
        StrokeInner = 1231975238,
        StrokeOuter = 1333097542,
        StrokeEmboss = 1131704902
    }
}
