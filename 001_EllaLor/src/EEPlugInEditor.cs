/*
 * Declares six enums whose members all carry explicit integer values starting at 1, so casting a
 * member to int gives its listed number and a stored number casts straight back. No member is 0,
 * so a default-initialised field of any of these types holds a value with no name.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace EllaLor
{
    /// <summary>
    /// Values run from 1 to 23 with no gaps, so (EPsLayerKind)23 is psVibrance, while a cast from
    /// an int outside that range still compiles but matches no member.
    /// </summary>
    public enum EPsLayerKind
    {
        psNormalLayer = 1,
        psTextLayer = 2,
        psSolidFillLayer = 3,
        psGradientFillLayer = 4,
        psPatternFillLayer = 5,
        psLevelsLayer = 6,
        psCurvesLayer = 7,
        psColorBalanceLayer = 8,
        psBrightnessContrastLayer = 9,
        psHueSaturationLayer = 10,
        psSelectiveColorLayer = 11,
        psChannelMixerLayer = 12,
        psGradientMapLayer = 13,
        psInversionLayer = 14,
        psThresholdLayer = 15,
        psPosterizeLayer = 16,
        psSmartObjectLayer = 17,
        psPhotoFilterLayer = 18,
        psExposureLayer = 19,
        psLayer3D = 20,
        psVideoLayer = 21,
        psBlackAndWhiteLayer = 22,
        psVibrance = 23
    }


    public enum EPsLayerType
    {
        psArtLayer = 1,
        psLayerSet = 2
    }

    public enum EPsPathKind
    {
         psNormalPath = 1,
         psClippingPath = 2,
         psWorkPath = 3,
         psVectorMask = 4,
         psTextMask = 5
    }


    public enum EPsRasterizeType
    {
        psTextContents = 1,
        psShape = 2,
        psFillContent = 3,
        psLayerClippingPath = 4,
        psEntireLayer = 5,
        psLinkedLayers = 6
    }

    /// <summary>
    /// psNoResampling is 1, not 0, so it is not what an unset field holds.
    /// </summary>
    public enum EPsResampleMethod
    {
        psNoResampling = 1,
        psNearestNeighbor = 2,
        psBilinear = 3,
        psBicubic = 4,
        psBicubicSharper = 5,
        psBicubicSmoother = 6
    }

    public enum EPsToolType
    {
        psPencil = 1,
        psBrush = 2,
        psEraser = 3,
        psBackgroundEraser = 4,
        psCloneStamp = 5,
        psPatternStamp = 6,
        psHealingBrush = 7,
        psHistoryBrush = 8,
        psArtHistoryBrush = 9,
        psSmudge = 10,
        psBlur = 11,
        psSharpen = 12,
        psDodge = 13,
        psBurn = 14,
        psSponge = 15,
        psColorReplacementTool = 16
    }
}
