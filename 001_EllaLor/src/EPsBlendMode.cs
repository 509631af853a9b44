namespace EllaLor
{
    /// <summary>
    /// Layer blend modes numbered as Photoshop numbers them. Values run on from 0 without a gap
    /// up to Luminosity, so a mode's value is also its index in Enum.GetValues.
    /// </summary>
    public enum EPsBlendMode
    {
        Gel = 0,
        PassThrough = 1,
        EPsNormalBlendMode = 2,
        Dissolve = 3,
        Darken = 4,
        Multiply = 5,
        ColorBurn = 6,
        LinearBurn = 7,
        Lighten = 8,
        Screen = 9,
        ColorDodge = 10,
        LinearDodge = 11,
        Overlay = 12,
        SoftLight = 13,
        HardLight = 14,
        VividLight = 15,
        LinearLight = 16,
        PinLight = 17,
        Difference = 18,
        Exclusion = 19,
        Hue = 20,
        Saturation = 21,
        Color = 22,
        Luminosity = 23,
        HardMix = 26,
        LighterColor = 27,
        DarkerColor = 28,
        Subtract = 29,
        Divide = 30
    }
}
