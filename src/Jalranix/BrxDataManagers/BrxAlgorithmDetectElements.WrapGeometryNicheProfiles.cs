/*
 * Builds two-dimensional wrap profiles for the layers around a niche, then clips, moves and
 * subtracts three-dimensional wrap solids among a wall's layers and parts.
 * computeWrapGeometryProfilesNiche works in a plane section where Y runs across the wall from 0 to
 * dWallWidth. It lays out closed rings for the layers before the first core layer from the top
 * edge down, and for the layers after the last core layer from the bottom edge up. It can then
 * split the full and half profiles with a reference curve. manageWrapGeometry runs six ordered
 * passes over the wrap data, each reading what the one before wrote, and both methods index the
 * layer list and LayerWrapData with the same index, so the two lists must line up.
 */
using System.Collections.Generic;

using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

using Autodesk.Revit.DB;

namespace Jalranix.BrxDataManagers
{
  public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
  {
    /// <summary>
    /// Gives each wrapping non-core layer one ring in each of mProfile, mHalfProfile and
    /// mHalfCutProfile, and sets mHalfCurve to a vertical axis at the middle of the layer's wrap.
    /// All points have Z = 0. X positions come from wrapOffset, the summed widths of the wrapping
    /// layers already handled on that side. Y positions come from layerOffset, the summed widths of
    /// every non-null layer already handled. So a layer that does not wrap shifts later rings in Y
    /// but not in X. LayerWrapData must hold every index up to nLayers - 1.
    /// </summary>
    protected void computeWrapGeometryProfilesNiche(Jalranix.BrxData.BrxCacheWallWrapData pWrapper, double dWallWidth, int nLayers, int nFirstCoreLayerIndex, int nLastCoreLayerIndex, double dSampleLength, Autodesk.Revit.DB.Line refCurve, double dNicheDepth)
    {
        Autodesk.Revit.DB.Line curve;
        double wrapOffset;
        double layerOffset;
        double top;
        double bottom;
        double halfWidth;
        double width;
        double nicheBottom;
        Jalranix.BrxData.BrxCacheLayerWrapData layer;
        Autodesk.Revit.DB.CurveArray fullCurves;
        Autodesk.Revit.DB.CurveArray halfCurves;
        Autodesk.Revit.DB.CurveArray halfCutCurves;
        Autodesk.Revit.DB.XYZ fullStart;
        Autodesk.Revit.DB.XYZ fullEnd;
        Autodesk.Revit.DB.XYZ halfStart;
        Autodesk.Revit.DB.XYZ halfEnd;
        Autodesk.Revit.DB.XYZ cutStart;
        Autodesk.Revit.DB.XYZ cutEnd;
        Autodesk.Revit.DB.XYZ axisStart;
        Autodesk.Revit.DB.XYZ axisEnd;
        Jalranix.BrxGeometry.BrxGeRing fullRing;
        Jalranix.BrxGeometry.BrxGeRing halfRing;
        Jalranix.BrxGeometry.BrxGeRing halfCutRing;
        Jalranix.BrxGeometry.BrxGeProfile firstPart = null;
        Jalranix.BrxGeometry.BrxGeProfile secondPart = null;
        if (pWrapper != null)
        {
            // curve is shared by every createNewLine call; each call writes its new line into it
            // before the line is appended.
            curve = null;
            wrapOffset = 0;
            layerOffset = 0;
            // First side: the layers before the first core layer, measured down from the Y =
            // dWallWidth edge, so each layer's top is dWallWidth minus the widths already passed.
            for (int index = 0; index < nFirstCoreLayerIndex; index++)
            {
                layer = pWrapper.LayerWrapData[index];
                if (layer != null)
                {
                    if (layer.mWraps)
                    {
                        // Three rings are traced together: the full ring, a half ring that starts
                        // on the layer's centre line, and the half-cut rectangle. Each is traced
                        // so that its last segment ends at its first point.
                        fullCurves = new Autodesk.Revit.DB.CurveArray();
                        halfCurves = new Autodesk.Revit.DB.CurveArray();
                        halfCutCurves = new Autodesk.Revit.DB.CurveArray();
                        top = dWallWidth - layerOffset;
                        // bottom lies dNicheDepth below this layer's top. Example: dWallWidth 0.5,
                        // a first wrapping layer 0.1 wide, dNicheDepth 0.2 and both offsets 0 give
                        // top 0.5 and bottom 0.3.
                        bottom = top - dNicheDepth;
                        // Full ring for that example: (0,0.5) down to (0,0.3), left to (-0.1,0.3),
                        // down to (-0.1,0.2), right to (0.1,0.2), up to (0.1,0.4), then diagonally
                        // back to (0,0.5).
                        fullStart = new Autodesk.Revit.DB.XYZ(wrapOffset, top, 0);
                        fullEnd = new Autodesk.Revit.DB.XYZ(fullStart.X, bottom, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(fullStart, fullEnd, ref curve);
                        fullCurves.Append(curve);
                        halfWidth = layer.mWidth * 0.5;
                        // The half ring starts halfWidth in from both the wrap offset and the top.
                        // In the example it runs (0.05,0.45), (0.05,0.25), (-0.1,0.25),
                        // (-0.1,0.2), (0.1,0.2), (0.1,0.4) and back to (0.05,0.45).
                        halfStart = new Autodesk.Revit.DB.XYZ(halfWidth + wrapOffset, top - halfWidth, 0);
                        halfEnd = new Autodesk.Revit.DB.XYZ(halfStart.X, top - layer.mWidth * 0.5 - dNicheDepth, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(halfStart, halfEnd, ref curve);
                        halfCurves.Append(curve);
                        // The half-cut ring is a rectangle halfWidth wide and dNicheDepth tall
                        // against the wrap offset: X 0 to 0.05 and Y 0.3 to 0.5 in the example.
                        // Its four sides are mixed in with the steps below.
                        cutStart = new Autodesk.Revit.DB.XYZ(wrapOffset, top, 0);
                        cutEnd = new Autodesk.Revit.DB.XYZ(cutStart.X, bottom, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(cutStart, cutEnd, ref curve);
                        halfCutCurves.Append(curve);
                        // From here the steps switch between the rings, each starting where its
                        // own ring's last segment ended, so every chain stays connected.
                        fullStart = fullEnd;
                        fullEnd = new Autodesk.Revit.DB.XYZ(-0.1, fullEnd.Y, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(fullStart, fullEnd, ref curve);
                        fullCurves.Append(curve);
                        halfStart = halfEnd;
                        halfEnd = new Autodesk.Revit.DB.XYZ(-0.1, halfEnd.Y, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(halfStart, halfEnd, ref curve);
                        halfCurves.Append(curve);
                        fullStart = fullEnd;
                        // The full and half rings share this lower edge at top - width - depth and
                        // the right side up to top - width. They differ only in where they start
                        // on the upper side.
                        fullEnd = new Autodesk.Revit.DB.XYZ(fullEnd.X, top - layer.mWidth - dNicheDepth, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(fullStart, fullEnd, ref curve);
                        fullCurves.Append(curve);
                        halfStart = halfEnd;
                        halfEnd = new Autodesk.Revit.DB.XYZ(halfEnd.X, top - layer.mWidth - dNicheDepth, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(halfStart, halfEnd, ref curve);
                        halfCurves.Append(curve);
                        fullStart = fullEnd;
                        fullEnd = new Autodesk.Revit.DB.XYZ(layer.mWidth + wrapOffset, fullEnd.Y, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(fullStart, fullEnd, ref curve);
                        fullCurves.Append(curve);
                        halfStart = halfEnd;
                        halfEnd = new Autodesk.Revit.DB.XYZ(layer.mWidth + wrapOffset, halfEnd.Y, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(halfStart, halfEnd, ref curve);
                        halfCurves.Append(curve);
                        cutStart = cutEnd;
                        cutEnd = new Autodesk.Revit.DB.XYZ(layer.mWidth * 0.5 + wrapOffset, cutEnd.Y, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(cutStart, cutEnd, ref curve);
                        halfCutCurves.Append(curve);
                        fullStart = fullEnd;
                        fullEnd = new Autodesk.Revit.DB.XYZ(fullEnd.X, top - layer.mWidth, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(fullStart, fullEnd, ref curve);
                        fullCurves.Append(curve);
                        halfStart = halfEnd;
                        halfEnd = new Autodesk.Revit.DB.XYZ(halfEnd.X, top - layer.mWidth, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(halfStart, halfEnd, ref curve);
                        halfCurves.Append(curve);
                        cutStart = cutEnd;
                        cutEnd = new Autodesk.Revit.DB.XYZ(cutEnd.X, top, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(cutStart, cutEnd, ref curve);
                        halfCutCurves.Append(curve);
                        fullStart = fullEnd;
                        // The closing segment runs diagonally from the inner corner (width +
                        // wrapOffset, top - width) back to the start. Both legs are one layer
                        // width long, so the corner is cut at 45 degrees.
                        fullEnd = new Autodesk.Revit.DB.XYZ(wrapOffset, top, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(fullStart, fullEnd, ref curve);
                        fullCurves.Append(curve);
                        halfStart = halfEnd;
                        halfWidth = layer.mWidth * 0.5;
                        // The half ring closes along the same 45-degree line but stops at its
                        // centre-line start point.
                        halfEnd = new Autodesk.Revit.DB.XYZ(halfWidth + wrapOffset, top - halfWidth, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(halfStart, halfEnd, ref curve);
                        halfCurves.Append(curve);
                        cutStart = cutEnd;
                        cutEnd = new Autodesk.Revit.DB.XYZ(wrapOffset, cutEnd.Y, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(cutStart, cutEnd, ref curve);
                        halfCutCurves.Append(curve);
                        // createFromCurves may return null; that ring is then skipped and the
                        // profile gets nothing from this layer. Rings are added, not replaced, so
                        // rings already in these profiles stay.
                        fullRing = Jalranix.BrxGeometry.BrxGeRing.createFromCurves(fullCurves);
                        if (fullRing != null)
                            layer.mProfile.addRing(fullRing);
                        halfRing = Jalranix.BrxGeometry.BrxGeRing.createFromCurves(halfCurves);
                        if (halfRing != null)
                            layer.mHalfProfile.addRing(halfRing);
                        halfCutRing = Jalranix.BrxGeometry.BrxGeRing.createFromCurves(halfCutCurves);
                        if (halfCutRing != null)
                            layer.mHalfCutProfile.addRing(halfCutRing);
                        // The axis is vertical on the layer's centre line, from Y = 0 up to this
                        // layer's top: X 0.05 from 0 to 0.5 in the example.
                        axisStart = new Autodesk.Revit.DB.XYZ(layer.mWidth * 0.5 + wrapOffset, 0, 0);
                        axisEnd = new Autodesk.Revit.DB.XYZ(axisStart.X, top, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(axisStart, axisEnd, ref curve);
                        layer.mHalfCurve = curve;
                    }
                    // Offsets advance for every non-null layer: Y by every width, X only by
                    // wrapping widths. Example: widths 0.1 (wraps), 0.05 (does not) and 0.08
                    // (wraps) place the third layer at layerOffset 0.15 and wrapOffset 0.1.
                    width = layer.mWidth;
                    layerOffset = width + layerOffset;
                    if (layer.mWraps)
                        wrapOffset = width + wrapOffset;
                }
            }
            // Optional trim of the first side's full and half profiles; the half-cut profiles stay
            // as built. layerOffset restarts at 0, so the same top values are computed again.
            if (refCurve != null)
            {
                firstPart = null;
                secondPart = null;
                layerOffset = 0;
                for (int index = 0; index < nFirstCoreLayerIndex; index++)
                {
                    layer = pWrapper.LayerWrapData[index];
                    if (layer != null)
                    {
                        curve = refCurve;
                        top = dWallWidth - layerOffset;
                        bottom = top - layer.mWidth;
                        // Evaluate(0.5, true) is refCurve's midpoint by normalized parameter. When
                        // the layer's lower face lies below that point, the cut uses a horizontal
                        // line at the lower face, from X 0 to dSampleLength, instead of refCurve.
                        if (bottom < refCurve.Evaluate(0.5, true).Y)
                        {
                            axisStart = new Autodesk.Revit.DB.XYZ(0, top - layer.mWidth, 0);
                            axisEnd = new Autodesk.Revit.DB.XYZ(dSampleLength, top - layer.mWidth, 0);
                            Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(axisStart, axisEnd, ref curve);
                        }
                        // Both out parameters are set to null before each split, so a result from
                        // the previous profile or layer cannot carry over.
                        secondPart = null;
                        firstPart = secondPart;
                        layer.mProfile.split(curve, ref firstPart, ref secondPart);
                        // Rings are removed before the result is checked, so the profile ends up
                        // empty when split gives no firstPart. On this side only firstPart is
                        // kept.
                        layer.mProfile.removeAllRings();
                        if (firstPart != null)
                            layer.mProfile.transferRingsFrom(ref firstPart);
                        secondPart = null;
                        firstPart = secondPart;
                        layer.mHalfProfile.split(curve, ref firstPart, ref secondPart);
                        layer.mHalfProfile.removeAllRings();
                        if (firstPart != null)
                            layer.mHalfProfile.transferRingsFrom(ref firstPart);
                        // Only non-null layers advance the offset, as in the loop that built the
                        // rings.
                        layerOffset = layer.mWidth + layerOffset;
                    }
                }
            }
            // Second side: the layers after the last core layer, walked from the last index back
            // and measured up from Y = 0, so each layer's lower face sits at layerOffset.
            wrapOffset = 0;
            layerOffset = 0;
            for (int index = nLayers - 1; index > nLastCoreLayerIndex; index += -1)
            {
                layer = pWrapper.LayerWrapData[index];
                if (layer != null)
                {
                    if (layer.mWraps)
                    {
                        fullCurves = new Autodesk.Revit.DB.CurveArray();
                        halfCurves = new Autodesk.Revit.DB.CurveArray();
                        halfCutCurves = new Autodesk.Revit.DB.CurveArray();
                        width = layer.mWidth;
                        // Full ring for width 0.1, dNicheDepth 0.2 and both offsets 0: (0.1,0.3)
                        // left to (-0.1,0.3), down to (-0.1,0.2), right to (0,0.2), down to (0,0),
                        // diagonally to (0.1,0.1), then up to (0.1,0.3). It is the first side's
                        // shape mirrored in Y.
                        fullStart = new Autodesk.Revit.DB.XYZ(width + wrapOffset, width + layerOffset + dNicheDepth, 0);
                        fullEnd = new Autodesk.Revit.DB.XYZ(-0.1, fullStart.Y, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(fullStart, fullEnd, ref curve);
                        fullCurves.Append(curve);
                        width = layer.mWidth;
                        // The half ring shares this start. In the example it goes to (-0.1,0.3),
                        // (-0.1,0.25), (0.05,0.25), (0.05,0.05), (0.1,0.1) and back up to
                        // (0.1,0.3).
                        halfStart = new Autodesk.Revit.DB.XYZ(width + wrapOffset, width + layerOffset + dNicheDepth, 0);
                        halfEnd = new Autodesk.Revit.DB.XYZ(-0.1, halfStart.Y, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(halfStart, halfEnd, ref curve);
                        halfCurves.Append(curve);
                        // nicheBottom is layerOffset plus the depth. The half-cut rectangle spans
                        // X wrapOffset to wrapOffset + width/2 and Y layerOffset to nicheBottom: 0
                        // to 0.05 by 0 to 0.2 in the example.
                        nicheBottom = layerOffset + dNicheDepth;
                        cutStart = new Autodesk.Revit.DB.XYZ(layer.mWidth * 0.5 + wrapOffset, nicheBottom, 0);
                        cutEnd = new Autodesk.Revit.DB.XYZ(wrapOffset, cutStart.Y, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(cutStart, cutEnd, ref curve);
                        halfCutCurves.Append(curve);
                        fullStart = fullEnd;
                        fullEnd = new Autodesk.Revit.DB.XYZ(fullEnd.X, nicheBottom, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(fullStart, fullEnd, ref curve);
                        fullCurves.Append(curve);
                        halfStart = halfEnd;
                        halfEnd = new Autodesk.Revit.DB.XYZ(halfEnd.X, layer.mWidth * 0.5 + nicheBottom, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(halfStart, halfEnd, ref curve);
                        halfCurves.Append(curve);
                        fullStart = fullEnd;
                        fullEnd = new Autodesk.Revit.DB.XYZ(wrapOffset, fullEnd.Y, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(fullStart, fullEnd, ref curve);
                        fullCurves.Append(curve);
                        halfStart = halfEnd;
                        halfEnd = new Autodesk.Revit.DB.XYZ(layer.mWidth * 0.5 + wrapOffset, halfEnd.Y, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(halfStart, halfEnd, ref curve);
                        halfCurves.Append(curve);
                        fullStart = fullEnd;
                        fullEnd = new Autodesk.Revit.DB.XYZ(fullEnd.X, layerOffset, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(fullStart, fullEnd, ref curve);
                        fullCurves.Append(curve);
                        halfStart = halfEnd;
                        halfEnd = new Autodesk.Revit.DB.XYZ(halfEnd.X, layer.mWidth * 0.5 + layerOffset, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(halfStart, halfEnd, ref curve);
                        halfCurves.Append(curve);
                        cutStart = cutEnd;
                        cutEnd = new Autodesk.Revit.DB.XYZ(cutEnd.X, layerOffset, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(cutStart, cutEnd, ref curve);
                        halfCutCurves.Append(curve);
                        fullStart = fullEnd;
                        width = layer.mWidth;
                        // The diagonal runs from the outer corner (wrapOffset, layerOffset) to
                        // (width + wrapOffset, width + layerOffset), again at 45 degrees. The half
                        // ring's diagonal ends at the same point.
                        fullEnd = new Autodesk.Revit.DB.XYZ(width + wrapOffset, width + layerOffset, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(fullStart, fullEnd, ref curve);
                        fullCurves.Append(curve);
                        halfStart = halfEnd;
                        width = layer.mWidth;
                        halfEnd = new Autodesk.Revit.DB.XYZ(width + wrapOffset, width + layerOffset, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(halfStart, halfEnd, ref curve);
                        halfCurves.Append(curve);
                        cutStart = cutEnd;
                        cutEnd = new Autodesk.Revit.DB.XYZ(layer.mWidth * 0.5 + wrapOffset, cutEnd.Y, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(cutStart, cutEnd, ref curve);
                        halfCutCurves.Append(curve);
                        fullStart = fullEnd;
                        fullEnd = new Autodesk.Revit.DB.XYZ(fullEnd.X, layer.mWidth + layerOffset + dNicheDepth, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(fullStart, fullEnd, ref curve);
                        fullCurves.Append(curve);
                        halfStart = halfEnd;
                        halfEnd = new Autodesk.Revit.DB.XYZ(halfEnd.X, layer.mWidth + layerOffset + dNicheDepth, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(halfStart, halfEnd, ref curve);
                        halfCurves.Append(curve);
                        cutStart = cutEnd;
                        cutEnd = new Autodesk.Revit.DB.XYZ(cutEnd.X, nicheBottom, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(cutStart, cutEnd, ref curve);
                        halfCutCurves.Append(curve);
                        fullRing = Jalranix.BrxGeometry.BrxGeRing.createFromCurves(fullCurves);
                        if (fullRing != null)
                            layer.mProfile.addRing(fullRing);
                        halfRing = Jalranix.BrxGeometry.BrxGeRing.createFromCurves(halfCurves);
                        if (halfRing != null)
                            layer.mHalfProfile.addRing(halfRing);
                        halfCutRing = Jalranix.BrxGeometry.BrxGeRing.createFromCurves(halfCutCurves);
                        if (halfCutRing != null)
                            layer.mHalfCutProfile.addRing(halfCutRing);
                        // This axis starts at the layer's lower face and runs up to dWallWidth,
                        // the opposite extent to the first side's axis.
                        axisStart = new Autodesk.Revit.DB.XYZ(layer.mWidth * 0.5 + wrapOffset, layerOffset, 0);
                        axisEnd = new Autodesk.Revit.DB.XYZ(axisStart.X, dWallWidth, 0);
                        Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(axisStart, axisEnd, ref curve);
                        layer.mHalfCurve = curve;
                    }
                    // Same offset rule as the first side, counted up from Y = 0.
                    width = layer.mWidth;
                    layerOffset = width + layerOffset;
                    if (layer.mWraps)
                        wrapOffset = width + wrapOffset;
                }
            }
            // Optional trim of the second side; unlike the first side, secondPart is the part
            // kept.
            if (refCurve != null)
            {
                firstPart = null;
                secondPart = null;
                layerOffset = 0;
                for (int index = nLayers - 1; index > nLastCoreLayerIndex; index += -1)
                {
                    layer = pWrapper.LayerWrapData[index];
                    if (layer != null)
                    {
                        curve = refCurve;
                        // When the layer's upper face lies above the midpoint of refCurve, the cut
                        // is made along a horizontal line at that face instead.
                        top = layerOffset + layer.mWidth;
                        if (top > refCurve.Evaluate(0.5, true).Y)
                        {
                            axisStart = new Autodesk.Revit.DB.XYZ(0, top, 0);
                            axisEnd = new Autodesk.Revit.DB.XYZ(dSampleLength, top, 0);
                            Jalranix.BrxUtils.BrxGeometryUtils.createNewLine(axisStart, axisEnd, ref curve);
                        }
                        secondPart = null;
                        firstPart = secondPart;
                        layer.mProfile.split(curve, ref firstPart, ref secondPart);
                        // As on the first side, rings are cleared before the check, so a null
                        // secondPart leaves an empty profile.
                        layer.mProfile.removeAllRings();
                        if (secondPart != null)
                            layer.mProfile.transferRingsFrom(ref secondPart);
                        secondPart = null;
                        firstPart = secondPart;
                        layer.mHalfProfile.split(curve, ref firstPart, ref secondPart);
                        layer.mHalfProfile.removeAllRings();
                        if (secondPart != null)
                            layer.mHalfProfile.transferRingsFrom(ref secondPart);
                        layerOffset = layer.mWidth + layerOffset;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reshapes the wall's layer and part solids in six ordered passes over the wrapping layers.
    /// The passes are: slice grouped wrap solids at their layer's lowest and highest Z, intersect
    /// the wraps with the wall solid, subtract each wrap from its own layer's unsubtracted solids,
    /// unite the insert solids into the wraps, unite each wrap into the layers it reaches, and
    /// subtract each wrap from its own layer's Solid. Returns kError only for missing input, wall
    /// type or compound structure.
    /// </summary>
    protected Jalranix.BrxEnums.ResultStatus manageWrapGeometry(Jalranix.BrxData.BrxCacheWallData cacheWallData, Jalranix.BrxData.BrxCacheWallWrapData pWrapper, bool bCheckResults)
    {
        if (cacheWallData == null)
        {
            return ResultStatus.kError;
        }
        if (cacheWallData.Element == null)
        {
            return ResultStatus.kError;
        }
        if (pWrapper == null)
        {
            return ResultStatus.kError;
        }
        Autodesk.Revit.DB.Document document = BrxContext.currentContext().document();
        _ = BrxBuildingBookManager.instance().CalculationContextData;
        // layers is indexed with the same i as LayerWrapData in every pass, so it needs at least
        // as many entries.
        Jalranix.BrxData.BrxCacheLayerDataArray layers = cacheWallData.Layers;
        Jalranix.BrxData.BrxCacheInsertDataArray inserts = cacheWallData.Inserts;
        Autodesk.Revit.DB.WallType wallType = document.GetElement(cacheWallData.Element.GetTypeId()) as Autodesk.Revit.DB.WallType;
        if (wallType == null)
        {
            return ResultStatus.kError;
        }
        Autodesk.Revit.DB.CompoundStructure compoundStructure = wallType.GetCompoundStructure();
        if (compoundStructure == null)
        {
            return ResultStatus.kError;
        }
        // getOverlappedLayers fills arrComp with integer groups from the compound structure. Only
        // wraps whose index isInGroup finds in arrComp are sliced in the first pass.
        List<Jalranix.BrxUtils.BrxIntArray> arrComp = new List<Jalranix.BrxUtils.BrxIntArray>();
        Module1.getOverlappedLayers(compoundStructure, arrComp);
        int count = pWrapper.LayerWrapData.Count;
        // Pass 1: cut the wrap solid with horizontal planes through the min and max corners of the
        // layer's unsubtracted bounding box. The bottom plane's normal points down and the top
        // plane's points up; slice decides which side is kept.
        for (int i = 0; i < count; i++)
        {
            Jalranix.BrxData.BrxCacheLayerData layer = layers[i];
            if (layer != null && layer.SolidWithoutSubstraction != null)
            {
                Jalranix.BrxData.BrxCacheLayerWrapData wrap = pWrapper.LayerWrapData[i];
                if (wrap != null && wrap.mWraps && Module1.isInGroup(i, arrComp) && wrap.mSolid != null)
                {
                    Autodesk.Revit.DB.Plane bottomPlane = Autodesk.Revit.DB.Plane.CreateByNormalAndOrigin(XYZ.BasisZ.Negate(), layer.SolidWithoutSubstraction.BoundingBox.Min);
                    wrap.mSolid.slice(bottomPlane);
                    Autodesk.Revit.DB.Plane topPlane = Autodesk.Revit.DB.Plane.CreateByNormalAndOrigin(XYZ.BasisZ, layer.SolidWithoutSubstraction.BoundingBox.Max);
                    wrap.mSolid.slice(topPlane);
                }
            }
        }
        count = pWrapper.LayerWrapData.Count;
        // Pass 2: intersect each valid wrap with the whole wall solid, so the result lies within
        // the wall.
        for (int i = 0; i < count; i++)
        {
            Jalranix.BrxData.BrxCacheLayerWrapData wrap = pWrapper.LayerWrapData[i];
            if (wrap == null || !wrap.mWraps || !Jalranix.BrxGeometry.BrxSolid.isValid(wrap.mSolid) || wrap.mSolid == null)
            {
                continue;
            }
            Jalranix.BrxGeometry.BrxSolid clippedWrap = wrap.mSolid.boolOper(cacheWallData.Solid, BrxBoolOperType.kBoolOperIntersect);
            wrap.mSolid = clippedWrap;
            // With bCheckResults, the first wrap whose clipped solid is invalid ends the method.
            // The wall is flagged invalid and its solid reset, yet the status is kOk and the later
            // passes do not run. Wraps clipped before it keep their new solids, and this wrap
            // keeps the invalid one.
            if (bCheckResults && !Jalranix.BrxGeometry.BrxSolid.isValid(clippedWrap))
            {
                cacheWallData.IsValid = false;
                cacheWallData.Solid.reset();
                return ResultStatus.kOk;
            }
        }
        count = pWrapper.LayerWrapData.Count;
        // Pass 3: subtract each wrap from the SolidWithoutSubstraction of its own layer and of
        // that layer's parts.
        for (int i = 0; i < count; i++)
        {
            Jalranix.BrxData.BrxCacheLayerData layer = layers[i];
            if (layer != null && layer.SolidWithoutSubstraction != null)
            {
                Jalranix.BrxData.BrxCacheLayerWrapData wrap = pWrapper.LayerWrapData[i];
                if (wrap != null && wrap.mWraps && Jalranix.BrxGeometry.BrxSolid.isValid(wrap.mSolid))
                {
                    // SolidWithoutWrap is copied from SolidWithoutSubstraction only while it is
                    // still null, and before the subtraction below. It therefore keeps the solid
                    // from before the first wrap subtraction, even when this method runs again.
                    if (layer.SolidWithoutWrap == null)
                    {
                        layer.SolidWithoutWrap = new Jalranix.BrxGeometry.BrxSolid();
                        if (layer.SolidWithoutWrap == null)
                        {
                            continue;
                        }
                        layer.SolidWithoutWrap.setSolid(Jalranix.BrxGeometry.BrxSolid.copySolid(layer.SolidWithoutSubstraction.getSolid()));
                    }
                    foreach (Jalranix.BrxData.BrxCachePartData part in layer.Parts)
                    {
                        if (part != null && part.SolidWithoutSubstraction != null)
                        {
                            if (part.SolidWithoutWrap == null)
                            {
                                part.SolidWithoutWrap = new Jalranix.BrxGeometry.BrxSolid();
                                if (part.SolidWithoutWrap == null)
                                {
                                    continue;
                                }
                                part.SolidWithoutWrap.setSolid(Jalranix.BrxGeometry.BrxSolid.copySolid(part.SolidWithoutSubstraction.getSolid()));
                            }
                            part.SolidWithoutSubstraction = part.SolidWithoutSubstraction.boolOper(wrap.mSolid, BrxBoolOperType.kBoolOperSubtract);
                        }
                    }
                    // The layer is updated after its parts, and both use the wrap solid clipped in
                    // pass 2.
                    layer.SolidWithoutSubstraction = layer.SolidWithoutSubstraction.boolOper(wrap.mSolid, BrxBoolOperType.kBoolOperSubtract);
                }
            }
        }
        count = pWrapper.LayerWrapData.Count;
        // Pass 4: unite every non-null insert's solid into each valid wrap. Pass 3 already ran, so
        // the unsubtracted solids were cut without the insert volumes; passes 5 and 6 include
        // them.
        for (int i = 0; i < count; i++)
        {
            Jalranix.BrxData.BrxCacheLayerWrapData wrap = pWrapper.LayerWrapData[i];
            if (wrap != null)
            {
                Jalranix.BrxGeometry.BrxSolid wrapSolid = wrap.mSolid;
                if (wrapSolid != null && wrap.mWraps && Jalranix.BrxGeometry.BrxSolid.isValid(wrapSolid))
                {
                    foreach (Jalranix.BrxData.BrxCacheInsertData insert in inserts)
                    {
                        if (insert != null)
                        {
                            wrap.mSolid = wrap.mSolid.boolOper(insert.Solid, BrxBoolOperType.kBoolOperUnite);
                        }
                    }
                }
            }
        }
        count = pWrapper.LayerWrapData.Count;
        // Pass 5: unite wrap i into layer j's Solid and SolidWithoutSubstraction and into its
        // parts. A layer whose wrap entry is null is skipped, a layer that does not wrap always
        // receives, and a wrapping layer receives only when it is on the same side and past i in
        // that side's direction.
        for (int i = 0; i < count; i++)
        {
            Jalranix.BrxData.BrxCacheLayerWrapData wrap = pWrapper.LayerWrapData[i];
            if (wrap != null && wrap.mWraps && Jalranix.BrxGeometry.BrxSolid.isValid(wrap.mSolid))
            {
                // count is set again to the same list size, so the outer loop's bound does not
                // change.
                count = pWrapper.LayerWrapData.Count;
                for (int j = 0; j < count; j++)
                {
                    if (i == j)
                    {
                        continue;
                    }
                    Jalranix.BrxData.BrxCacheLayerWrapData otherWrap = pWrapper.LayerWrapData[j];
                    if (otherWrap == null)
                    {
                        continue;
                    }
                    // Example: exterior wrap i = 1 goes into exterior wrapping layer j = 2 (j < i
                    // is false, which differs from true) but not into j = 0. Interior wrap i = 3
                    // goes into interior wrapping j = 2 but not into j = 4.
                    if (otherWrap.mWraps && (wrap.mExterior != otherWrap.mExterior || wrap.mExterior == (j < i)))
                    {
                        continue;
                    }
                    Jalranix.BrxData.BrxCacheLayerData targetLayer = layers[j];
                    if (targetLayer != null)
                    {
                        // computeSolids is called on the target before the union. Only Solid is
                        // checked for null afterwards, and when it is null the target gets
                        // nothing.
                        targetLayer.computeSolids();
                        if (targetLayer.Solid != null)
                        {
                            targetLayer.Solid = targetLayer.Solid.boolOper(wrap.mSolid, BrxBoolOperType.kBoolOperUnite);
                            targetLayer.SolidWithoutSubstraction = targetLayer.SolidWithoutSubstraction.boolOper(wrap.mSolid, BrxBoolOperType.kBoolOperUnite);
                            foreach (Jalranix.BrxData.BrxCachePartData part in targetLayer.Parts)
                            {
                                if (part != null)
                                {
                                    if (part.Solid != null)
                                    {
                                        part.Solid = part.Solid.boolOper(wrap.mSolid, BrxBoolOperType.kBoolOperUnite);
                                    }
                                    if (part.SolidWithoutSubstraction != null)
                                    {
                                        part.SolidWithoutSubstraction = part.SolidWithoutSubstraction.boolOper(wrap.mSolid, BrxBoolOperType.kBoolOperUnite);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        count = pWrapper.LayerWrapData.Count;
        // Pass 6: subtract each layer's own wrap from its Solid and its parts' Solid. Because this
        // runs after pass 5, any volume other wraps added to the layer that overlaps its own wrap
        // is removed too. SolidWithoutSubstraction was already handled in pass 3.
        for (int i = 0; i < count; i++)
        {
            Jalranix.BrxData.BrxCacheLayerData layer = layers[i];
            if (layer != null && layer.Solid != null)
            {
                Jalranix.BrxData.BrxCacheLayerWrapData wrap = pWrapper.LayerWrapData[i];
                if (wrap != null && wrap.mWraps && Jalranix.BrxGeometry.BrxSolid.isValid(wrap.mSolid))
                {
                    layer.Solid = layer.Solid.boolOper(wrap.mSolid, BrxBoolOperType.kBoolOperSubtract);
                    foreach (Jalranix.BrxData.BrxCachePartData part in layer.Parts)
                    {
                        if (part != null && part.Solid != null)
                        {
                            part.Solid = part.Solid.boolOper(wrap.mSolid, BrxBoolOperType.kBoolOperSubtract);
                        }
                    }
                }
            }
        }
        // kOk is returned whether or not any layer wrapped.
        return ResultStatus.kOk;
    }

  }
}
