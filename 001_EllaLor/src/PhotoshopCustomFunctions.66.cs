namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
    }
}
