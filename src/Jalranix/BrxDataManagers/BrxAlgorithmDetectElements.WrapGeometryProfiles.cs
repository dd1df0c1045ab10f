/*
 * Builds 2D cross-section outlines for wrapping wall layers and records them on each layer's cache
 * entry. The local frame has X running along the sample length and Y running across the wall
 * thickness, from 0 to dWallWidth. Layers before the first core layer are laid out downward from
 * dWallWidth, and layers after the last core layer are laid out upward from 0. Each wrapping layer
 * gets a full, a half and a half-cut ring, plus a vertical half curve. When the matching reference
 * curve is given, the full and half profiles of each side are then trimmed against it.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Jalranix.BrxData;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;

namespace Jalranix.BrxDataManagers
{
    public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
    {
        /// <summary>
        /// Fills mProfile, mHalfProfile, mHalfCutProfile and mHalfCurve for layers whose mWraps
        /// flag is set. LayerWrapData must hold at least nFirstCoreLayerIndex entries, and every
        /// index from nLastCoreLayerIndex+1 to nLayers-1. A missing index makes the indexer fail; a
        /// null entry is skipped. If nFirstCoreLayerIndex is 0, or nLastCoreLayerIndex is nLayers-1
        /// or more, that side is skipped entirely.
        /// </summary>
        protected void computeWrapGeometryProfiles(BrxCacheWallWrapData pWrapper, double dWallWidth, int nLayers, int nFirstCoreLayerIndex, int nLastCoreLayerIndex, double dSampleLength, Line refExtCurve, Line refIntCurve)
        {
            // A null wrapper leaves the method with no effect.
            if (pWrapper != null)
            {
                // Every segment built below is produced through this one ref variable before being
                // appended.
                Line line = null;
                // Running X position of the next wrapping strip, so that successive wrapping
                // layers sit side by side instead of overlapping.
                double wrapOffset = 0.0;
                // Running sum of the widths of all earlier non-null layers on this side, wrapping
                // or not; it places each layer across the wall thickness.
                double layerOffset = 0.0;
                // Walks from index 0 toward the core, so each layer lies just below the ones
                // before it on this side.
                for (int i = 0; i < nFirstCoreLayerIndex; i++)
                {
                    BrxCacheLayerWrapData layerData = pWrapper.LayerWrapData[i];
                    if (layerData != null)
                    {
                        if (layerData.mWraps)
                        {
                            // The three rings share one width but differ in shape. The full ring
                            // is a strip mitered at the top. The half ring is the right half of
                            // that mitered strip. The half-cut ring is the unmitered left half,
                            // running to full height.
                            CurveArray profileCurves = new CurveArray();
                            CurveArray halfProfileCurves = new CurveArray();
                            CurveArray halfCutProfileCurves = new CurveArray();
                            // Y of this layer's top face. For example, with dWallWidth 0.5 and
                            // earlier layer widths 0.05 and 0.1, the top is 0.35.
                            double layerTop = dWallWidth - layerOffset;
                            XYZ topPoint = new XYZ(wrapOffset, layerTop, 0.0);
                            XYZ profilePoint = new XYZ(topPoint.X, 0.0, 0.0);
                            // Left edge of the full ring, running down from the layer top to Y =
                            // 0.
                            BrxGeometryUtils.createNewLine(topPoint, profilePoint, ref line);
                            profileCurves.Append(line);
                            double halfWidth = layerData.mWidth * 0.5;
                            // The half ring starts half a width in and half a width down, which is
                            // the midpoint of the miter diagonal that closes it.
                            XYZ halfTopPoint = new XYZ(halfWidth + wrapOffset, layerTop - halfWidth, 0.0);
                            XYZ halfPoint = new XYZ(halfTopPoint.X, 0.0, 0.0);
                            BrxGeometryUtils.createNewLine(halfTopPoint, halfPoint, ref line);
                            halfProfileCurves.Append(line);
                            topPoint = new XYZ(wrapOffset, layerTop, 0.0);
                            // The half-cut ring opens with the same left edge as the full ring.
                            XYZ halfCutPoint = new XYZ(topPoint.X, 0.0, 0.0);
                            BrxGeometryUtils.createNewLine(topPoint, halfCutPoint, ref line);
                            halfCutProfileCurves.Append(line);
                            XYZ profilePrev1 = profilePoint;
                            // Bottom edges run along Y = 0: across the full width for the full and
                            // half rings, and across half the width for the half-cut ring.
                            profilePoint = new XYZ(layerData.mWidth + wrapOffset, profilePoint.Y, 0.0);
                            BrxGeometryUtils.createNewLine(profilePrev1, profilePoint, ref line);
                            profileCurves.Append(line);
                            XYZ halfPrev1 = halfPoint;
                            halfPoint = new XYZ(layerData.mWidth + wrapOffset, halfPoint.Y, 0.0);
                            BrxGeometryUtils.createNewLine(halfPrev1, halfPoint, ref line);
                            halfProfileCurves.Append(line);
                            XYZ halfCutPrev1 = halfCutPoint;
                            halfCutPoint = new XYZ(0.5 * layerData.mWidth + wrapOffset, halfCutPoint.Y, 0.0);
                            BrxGeometryUtils.createNewLine(halfCutPrev1, halfCutPoint, ref line);
                            halfCutProfileCurves.Append(line);
                            XYZ profilePrev2 = profilePoint;
                            // The right edge of the mitered rings stops one layer width below the
                            // top. For width 0.05 and top 0.5, the edge rises from (0.05, 0) to
                            // (0.05, 0.45).
                            profilePoint = new XYZ(profilePoint.X, layerTop - layerData.mWidth, 0.0);
                            BrxGeometryUtils.createNewLine(profilePrev2, profilePoint, ref line);
                            profileCurves.Append(line);
                            XYZ halfPrev2 = halfPoint;
                            halfPoint = new XYZ(halfPoint.X, layerTop - layerData.mWidth, 0.0);
                            BrxGeometryUtils.createNewLine(halfPrev2, halfPoint, ref line);
                            halfProfileCurves.Append(line);
                            XYZ halfCutPrev2 = halfCutPoint;
                            // The half-cut ring's right edge goes all the way to the layer top, so
                            // it has no miter.
                            halfCutPoint = new XYZ(halfCutPoint.X, layerTop, 0.0);
                            BrxGeometryUtils.createNewLine(halfCutPrev2, halfCutPoint, ref line);
                            halfCutProfileCurves.Append(line);
                            // The closing diagonal runs from (wrapOffset + w, top − w) to
                            // (wrapOffset, top), a 45° miter that returns to the first point.
                            XYZ profileEnd = new XYZ(wrapOffset, layerTop, 0.0);
                            BrxGeometryUtils.createNewLine(profilePoint, profileEnd, ref line);
                            profileCurves.Append(line);
                            // The half ring closes back at its own start point, which lies halfway
                            // along the same miter line.
                            XYZ halfEnd = new XYZ(0.5 * layerData.mWidth + wrapOffset, layerTop - layerData.mWidth * 0.5, 0.0);
                            BrxGeometryUtils.createNewLine(halfPoint, halfEnd, ref line);
                            halfProfileCurves.Append(line);
                            XYZ halfCutPrev3 = halfCutPoint;
                            halfCutPoint = new XYZ(wrapOffset, halfCutPoint.Y, 0.0);
                            BrxGeometryUtils.createNewLine(halfCutPrev3, halfCutPoint, ref line);
                            halfCutProfileCurves.Append(line);
                            // A ring is added only when a ring is built from the curves; otherwise
                            // that profile gets nothing for this layer. Rings are added to
                            // whatever the profiles already hold.
                            BrxGeRing profileRing = BrxGeRing.createFromCurves(profileCurves);
                            if (profileRing != null)
                            {
                                layerData.mProfile.addRing(profileRing);
                            }
                            BrxGeRing halfRing = BrxGeRing.createFromCurves(halfProfileCurves);
                            if (halfRing != null)
                            {
                                layerData.mHalfProfile.addRing(halfRing);
                            }
                            BrxGeRing halfCutRing = BrxGeRing.createFromCurves(halfCutProfileCurves);
                            if (halfCutRing != null)
                            {
                                layerData.mHalfCutProfile.addRing(halfCutRing);
                            }
                            // The half curve is the vertical centre line of the strip, from Y = 0
                            // up to the layer top.
                            XYZ halfCurveStart = new XYZ(layerData.mWidth * 0.5 + wrapOffset, 0.0, 0.0);
                            XYZ halfCurveEnd = new XYZ(halfCurveStart.X, layerTop, 0.0);
                            BrxGeometryUtils.createNewLine(halfCurveStart, halfCurveEnd, ref line);
                            layerData.mHalfCurve = line;
                        }
                        // The offsets advance after the ring is built, so the current layer uses
                        // the totals of the earlier layers only.
                        double layerWidth = layerData.mWidth;
                        layerOffset += layerWidth;
                        if (layerData.mWraps)
                        {
                            // Only wrapping layers take up X space, so a non-wrapping layer moves
                            // later strips down but not sideways.
                            wrapOffset += layerWidth;
                        }
                    }
                }
                // The trimming pass repeats the same top-down layer walk, with layerOffset
                // restarted.
                if (refExtCurve != null)
                {
                    BrxGeProfile secondPart = null;
                    layerOffset = 0.0;
                    for (int j = 0; j < nFirstCoreLayerIndex; j++)
                    {
                        BrxCacheLayerWrapData layerData = pWrapper.LayerWrapData[j];
                        if (layerData != null)
                        {
                            // By default the profiles are split by the reference curve itself.
                            line = refExtCurve;
                            double layerTop = dWallWidth - layerOffset;
                            // The reference curve is compared by its normalized-parameter midpoint
                            // Y. When the layer bottom (top − width) lies below that Y, a
                            // horizontal line at the layer bottom, spanning 0 to dSampleLength, is
                            // used instead. The cut therefore falls at whichever of the two is
                            // lower.
                            if (layerTop - layerData.mWidth < refExtCurve.Evaluate(0.5, true).Y)
                            {
                                XYZ cutStart = new XYZ(0.0, layerTop - layerData.mWidth, 0.0);
                                XYZ cutEnd = new XYZ(dSampleLength, layerTop - layerData.mWidth, 0.0);
                                BrxGeometryUtils.createNewLine(cutStart, cutEnd, ref line);
                            }
                            // The split is applied to every non-null layer, even those with mWraps
                            // false.
                            secondPart = null;
                            BrxGeProfile firstPart = secondPart;
                            // Only the first part returned by the split is kept. The old rings are
                            // removed before it is transferred, so a split that yields no first
                            // part leaves the profile empty.
                            layerData.mProfile.split(line, ref firstPart, ref secondPart);
                            layerData.mProfile.removeAllRings();
                            if (firstPart != null)
                            {
                                layerData.mProfile.transferRingsFrom(ref firstPart);
                            }
                            secondPart = null;
                            BrxGeProfile firstHalfPart = secondPart;
                            // mHalfProfile is trimmed by the same line; mHalfCutProfile is not
                            // trimmed on either side.
                            layerData.mHalfProfile.split(line, ref firstHalfPart, ref secondPart);
                            layerData.mHalfProfile.removeAllRings();
                            if (firstHalfPart != null)
                            {
                                layerData.mHalfProfile.transferRingsFrom(ref firstHalfPart);
                            }
                            // This matches the advance in the build loop, so layerTop here equals
                            // the value used when the rings were made.
                            layerOffset = layerData.mWidth + layerOffset;
                        }
                    }
                }
                // Both offsets restart because the other side is measured upward from Y = 0.
                wrapOffset = 0.0;
                layerOffset = 0.0;
                // Walks from the last layer inward toward the core, so each layer lies just above
                // the ones before it on this side.
                for (int k = nLayers - 1; k > nLastCoreLayerIndex; k--)
                {
                    BrxCacheLayerWrapData layerData = pWrapper.LayerWrapData[k];
                    if (layerData != null)
                    {
                        if (layerData.mWraps)
                        {
                            CurveArray profileCurves = new CurveArray();
                            CurveArray halfProfileCurves = new CurveArray();
                            CurveArray halfCutProfileCurves = new CurveArray();
                            // This mirrors the first side: strips run from layerOffset up to
                            // dWallWidth, and the miter is at the bottom instead of the top.
                            XYZ edgePoint = new XYZ(layerData.mWidth + wrapOffset, dWallWidth, 0.0);
                            XYZ profilePoint = new XYZ(wrapOffset, edgePoint.Y, 0.0);
                            BrxGeometryUtils.createNewLine(edgePoint, profilePoint, ref line);
                            profileCurves.Append(line);
                            edgePoint = new XYZ(layerData.mWidth + wrapOffset, dWallWidth, 0.0);
                            XYZ halfPoint = new XYZ(layerData.mWidth * 0.5 + wrapOffset, edgePoint.Y, 0.0);
                            BrxGeometryUtils.createNewLine(edgePoint, halfPoint, ref line);
                            halfProfileCurves.Append(line);
                            edgePoint = new XYZ(layerData.mWidth * 0.5 + wrapOffset, dWallWidth, 0.0);
                            XYZ halfCutPoint = new XYZ(wrapOffset, edgePoint.Y, 0.0);
                            BrxGeometryUtils.createNewLine(edgePoint, halfCutPoint, ref line);
                            halfCutProfileCurves.Append(line);
                            XYZ profilePrev1 = profilePoint;
                            // The full ring's left edge runs down from dWallWidth to the layer's
                            // bottom at layerOffset.
                            profilePoint = new XYZ(profilePoint.X, layerOffset, 0.0);
                            BrxGeometryUtils.createNewLine(profilePrev1, profilePoint, ref line);
                            profileCurves.Append(line);
                            XYZ halfPrev1 = halfPoint;
                            // The half ring's inner edge stops half a width up, at the midpoint of
                            // the bottom miter.
                            halfPoint = new XYZ(halfPoint.X, layerData.mWidth * 0.5 + layerOffset, 0.0);
                            BrxGeometryUtils.createNewLine(halfPrev1, halfPoint, ref line);
                            halfProfileCurves.Append(line);
                            XYZ halfCutPrev1 = halfCutPoint;
                            halfCutPoint = new XYZ(halfCutPoint.X, layerOffset, 0.0);
                            BrxGeometryUtils.createNewLine(halfCutPrev1, halfCutPoint, ref line);
                            halfCutProfileCurves.Append(line);
                            XYZ profilePrev2 = profilePoint;
                            // The bottom miter runs from (wrapOffset, layerOffset) to (wrapOffset
                            // + w, layerOffset + w). For width 0.05 at offset 0, that is (0, 0) to
                            // (0.05, 0.05).
                            profilePoint = new XYZ(layerData.mWidth + wrapOffset, layerData.mWidth + layerOffset, 0.0);
                            BrxGeometryUtils.createNewLine(profilePrev2, profilePoint, ref line);
                            profileCurves.Append(line);
                            XYZ halfPrev2 = halfPoint;
                            halfPoint = new XYZ(layerData.mWidth + wrapOffset, layerData.mWidth + layerOffset, 0.0);
                            BrxGeometryUtils.createNewLine(halfPrev2, halfPoint, ref line);
                            halfProfileCurves.Append(line);
                            XYZ halfCutPrev2 = halfCutPoint;
                            // The half-cut ring gets a flat bottom edge of half the width, so it
                            // is an unmitered rectangle again.
                            halfCutPoint = new XYZ(layerData.mWidth * 0.5 + wrapOffset, halfCutPoint.Y, 0.0);
                            BrxGeometryUtils.createNewLine(halfCutPrev2, halfCutPoint, ref line);
                            halfCutProfileCurves.Append(line);
                            XYZ profilePrev3 = profilePoint;
                            // The right edges return to dWallWidth; the final segment ends where
                            // the first one began, closing each ring.
                            profilePoint = new XYZ(profilePoint.X, dWallWidth, 0.0);
                            BrxGeometryUtils.createNewLine(profilePrev3, profilePoint, ref line);
                            profileCurves.Append(line);
                            XYZ halfPrev3 = halfPoint;
                            halfPoint = new XYZ(halfPoint.X, dWallWidth, 0.0);
                            BrxGeometryUtils.createNewLine(halfPrev3, halfPoint, ref line);
                            halfProfileCurves.Append(line);
                            XYZ halfCutPrev3 = halfCutPoint;
                            halfCutPoint = new XYZ(halfCutPoint.X, dWallWidth, 0.0);
                            BrxGeometryUtils.createNewLine(halfCutPrev3, halfCutPoint, ref line);
                            halfCutProfileCurves.Append(line);
                            // As on the first side, only rings that are built get added.
                            BrxGeRing profileRing = BrxGeRing.createFromCurves(profileCurves);
                            if (profileRing != null)
                            {
                                layerData.mProfile.addRing(profileRing);
                            }
                            BrxGeRing halfRing = BrxGeRing.createFromCurves(halfProfileCurves);
                            if (halfRing != null)
                            {
                                layerData.mHalfProfile.addRing(halfRing);
                            }
                            BrxGeRing halfCutRing = BrxGeRing.createFromCurves(halfCutProfileCurves);
                            if (halfCutRing != null)
                            {
                                layerData.mHalfCutProfile.addRing(halfCutRing);
                            }
                            // The half curve runs from the layer bottom at layerOffset up to
                            // dWallWidth.
                            XYZ halfCurveStart = new XYZ(layerData.mWidth * 0.5 + wrapOffset, layerOffset, 0.0);
                            XYZ halfCurveEnd = new XYZ(halfCurveStart.X, dWallWidth, 0.0);
                            BrxGeometryUtils.createNewLine(halfCurveStart, halfCurveEnd, ref line);
                            layerData.mHalfCurve = line;
                        }
                        double layerWidth = layerData.mWidth;
                        // These accumulate in the same way as on the first side.
                        layerOffset = layerWidth + layerOffset;
                        if (layerData.mWraps)
                        {
                            wrapOffset = layerWidth + wrapOffset;
                        }
                    }
                }
                // Without refIntCurve, this side's profiles stay untrimmed.
                if (refIntCurve == null)
                {
                    return;
                }
                BrxGeProfile remainingPart = null;
                layerOffset = 0.0;
                for (int n = nLayers - 1; n > nLastCoreLayerIndex; n--)
                {
                    BrxCacheLayerWrapData layerData = pWrapper.LayerWrapData[n];
                    if (layerData != null)
                    {
                        line = refIntCurve;
                        // When the layer bottom (layerOffset) lies above the reference curve's
                        // midpoint Y, a horizontal line at layerOffset is used instead. The cut
                        // therefore falls at whichever of the two is higher.
                        if (layerOffset > refIntCurve.Evaluate(0.5, true).Y)
                        {
                            XYZ cutStart = new XYZ(0.0, layerOffset, 0.0);
                            XYZ cutEnd = new XYZ(dSampleLength, layerOffset, 0.0);
                            BrxGeometryUtils.createNewLine(cutStart, cutEnd, ref line);
                        }
                        remainingPart = null;
                        BrxGeProfile splitPart = remainingPart;
                        // On this side the second part of the split is kept, the opposite of the
                        // first side. The rings are cleared first, so a missing second part leaves
                        // the profile empty.
                        layerData.mProfile.split(line, ref splitPart, ref remainingPart);
                        layerData.mProfile.removeAllRings();
                        if (remainingPart != null)
                        {
                            layerData.mProfile.transferRingsFrom(ref remainingPart);
                        }
                        remainingPart = null;
                        BrxGeProfile halfSplitPart = remainingPart;
                        layerData.mHalfProfile.split(line, ref halfSplitPart, ref remainingPart);
                        layerData.mHalfProfile.removeAllRings();
                        if (remainingPart != null)
                        {
                            layerData.mHalfProfile.transferRingsFrom(ref remainingPart);
                        }
                        // The offset advances only for non-null layers, matching the build loop.
                        layerOffset = layerData.mWidth + layerOffset;
                    }
                }
            }
        }
    }
}
