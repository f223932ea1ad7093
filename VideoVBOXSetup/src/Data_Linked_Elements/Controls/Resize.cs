/*
 * Resizes a designer element from a resize-handle drag. DoResize turns the drag delta and the
 * handle's alignment into a new top, left, width and height. It then applies, in order, the
 * content minimum from GetMinimumSize and the aspect lock from CheckAspectRatio. After that it
 * applies the canvas bounds, PictureInPicture snapping through PictureInPictureAlign and the
 * minimum clamps. Last, it writes the rounded bounds back to the element and its Properties.Size.
 * fixedOffset is zero except for a TrackMap, where CheckAspectRatio sets it; it is then kept out
 * of all ratio arithmetic and added back to both sides at the end.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace VideoVBOXSetup.Data_Linked_Elements.Controls
{
    public static class Resize
    {
        //grab the handles
        public static void DoResize(DataLinkedElement item, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment, DragDeltaEventArgs e)
        {
            // The designer is the element's direct visual parent; if that parent is not a
            // SceneDesigner, designer is null and no resize happens.
            SceneDesigner designer = VisualTreeHelper.GetParent(item) as SceneDesigner;
            bool aspectRatioLock = false;   
            // Top and left are cut to whole pixels before use; these old values are the anchor
            // that the minimum-size and aspect-lock paths return to.
            double oldTop = (int)Canvas.GetTop(item), oldLeft = (int)Canvas.GetLeft(item);
            double oldHeight = item.ActualHeight, oldWidth = item.ActualWidth;
            // fixedOffset stays 0 unless CheckAspectRatio sets it for a TrackMap; the 5-pixel
            // minima are defaults that GetMinimumSize may replace.
            double newLeft = oldLeft, newTop = oldTop, newHeight = oldHeight, newWidth = oldWidth,fixedOffset = 0,minWidth = 5,minHeight = 5;

            // Only a selected element with an empty GroupName is resized; e.Handled below is still
            // set for the rest.
            if (item != null && designer != null && item.IsSelected && item.Properties.GroupName == string.Empty)
            {
                double unclampedSize;

                double dragDeltaVert = 0;
                double dragDeltaHorz = 0;

                // A TrackMap is always locked to its ratio and flagged so it redraws at the new
                // size.
                if (item is TrackMap)
                {
                    ((TrackMap)item).RedrawRequired = true;
                    aspectRatioLock = true; // We always lock, in case of image
                }

                // These types lock only when MaintainAspectRatio is set or left Shift is held
                // during the drag.
                if ((item is StaticImage) || (item is Gauge) || (item is Needle) || (item is SingleBarGraph) || (item is DoubleBarGraph) || (item is GPlot) ||(item is Marker)||(item is DisplayRange))
                {
                    if (item.MaintainAspectRatio || (Keyboard.IsKeyDown(Key.LeftShift)))
                    aspectRatioLock = true; 
                }

                if (item is PictureInPicture)
                {
                    // A cropped PictureInPicture is locked even without MaintainAspectRatio or
                    // Shift.
                    if ((((PictureInPicture)item).MaintainAspectRatio || ((PictureInPicture)item).IsCropped || (Keyboard.IsKeyDown(Key.LeftShift))))
                        aspectRatioLock = true;
                }


                // The deltas are negated, so a drag down or right gives a negative value; a null e
                // gives zero deltas, and the call then only re-applies the clamps to the current
                // size.
                dragDeltaVert = e == null ? 0 : -e.VerticalChange;
                dragDeltaHorz = e == null ? 0 : -e.HorizontalChange;

                // Example: the bottom handle dragged down 10 gives dragDeltaVert -10 and a height
                // 10 larger; the top handle dragged down 10 gives a height 10 smaller and a top 10
                // lower, so the bottom stays. Center or Stretch leaves the height as it was.
                switch (verticalAlignment)
                {
                    case VerticalAlignment.Bottom:
                        newHeight = item.ActualHeight - dragDeltaVert;
                        break;
                    case VerticalAlignment.Top:
                        newHeight = item.ActualHeight + dragDeltaVert;
                        newTop -= dragDeltaVert;
                        break;
                }
                // Same rule horizontally: a Right handle changes only the width, while a Left
                // handle also moves the left so that the right edge stays.
                switch (horizontalAlignment)
                {
                    case HorizontalAlignment.Right:
                        newWidth = item.ActualWidth - dragDeltaHorz;
                        break;
                    case HorizontalAlignment.Left:
                        newWidth = item.ActualWidth + dragDeltaHorz;
                        newLeft -= dragDeltaHorz;
                        break;
                }
                // The minima are needed before CheckAspectRatio, which floors the sizes with them
                // before scaling.
                GetMinimumSize(item, ref minWidth, ref minHeight);

                if (aspectRatioLock)
                {
                    // CheckAspectRatio recomputes position and size from the old bounds,
                    // discarding the values above except the sizes, and for a TrackMap it sets
                    // fixedOffset.
                    CheckAspectRatio(designer, item, horizontalAlignment, verticalAlignment, minWidth, minHeight,
                        ref newLeft , ref newTop,oldLeft , oldTop, oldWidth, oldHeight, ref newWidth, ref newHeight, ref fixedOffset);
                }

                // If the bottom plus margin reaches the canvas edge, the height is cut to end
                // ElementMargin inside it. When locked, the width shrinks by the same factor; for
                // example, 200 cut to 150 scales the width by 0.75.
                if (newTop + newHeight + fixedOffset + item.ElementMargin >= designer.ActualHeight)
                {
                    unclampedSize = newHeight-fixedOffset;
                    newHeight = designer.ActualHeight - newTop - item.ElementMargin;
                    if (aspectRatioLock)
                        newWidth *= (newHeight / unclampedSize);
                }

                // Same clamp on the right edge; when locked, the height is scaled by the width's
                // cut.
                if (newLeft + newWidth + fixedOffset + item.ElementMargin >= designer.ActualWidth)
                {
                    unclampedSize = newWidth-fixedOffset;
                    newWidth = designer.ActualWidth - newLeft - item.ElementMargin;
                    if (aspectRatioLock)
                        newHeight *= (newWidth / unclampedSize);
                }
                // PictureInPicture sizes are snapped to the pixel alignment and then capped at
                // MaximumSize; the later one-pixel canvas clamps skip this type.
                if (item is PictureInPicture)
                {
                    newHeight = PictureInPictureAlign(newHeight);
                    newWidth = PictureInPictureAlign(newWidth);
                    if (newWidth > ((PictureInPicture)item).MaximumSize.Width)
                        newWidth = ((PictureInPicture)item).MaximumSize.Width;
                    if (newHeight > ((PictureInPicture)item).MaximumSize.Height)
                        newHeight = ((PictureInPicture)item).MaximumSize.Height;
                }

                // When a minimum is hit, a top or left drag puts the top or left at the minimum
                // size from the fixed bottom or right edge; any other drag keeps the old top or left.
                if (newHeight < minHeight)
                {
                    newHeight = minHeight;
                    // Example: a top drag with oldTop 100, oldHeight 50, minHeight 20 and
                    // fixedOffset 0 gives newTop 130, keeping the bottom at 150.
                    newTop = verticalAlignment == VerticalAlignment.Top ? oldTop + oldHeight - fixedOffset - minHeight : oldTop;
                }

                if (newWidth < minWidth)
                {
                    newWidth = minWidth;
                    newLeft = horizontalAlignment == HorizontalAlignment.Left ? oldLeft + oldWidth - fixedOffset - minWidth : oldLeft;
                }

                // A top above the canvas is taken off the height, so the bottom edge does not
                // move.
                if (newTop < 0)
                {
                    newHeight += newTop;
                    newTop = 0;
                }

                // A bottom that reaches the canvas edge is pulled back to end one pixel inside it.
                if (newTop + newHeight + fixedOffset >= designer.ActualHeight && !(item is PictureInPicture))
                {
                    newHeight = designer.ActualHeight - newTop - 1-fixedOffset;
                }

                // A left edge past the canvas is taken off the width, so the right edge does not
                // move.
                if (newLeft < 0)
                {
                    newWidth += newLeft;
                    newLeft = 0;
                }

                if (newLeft + newWidth + fixedOffset >= designer.ActualWidth && !(item is PictureInPicture))
                {
                    newWidth = designer.ActualWidth - newLeft - 1-fixedOffset;
                }

                // The position is written as whole pixels, rounded rather than cut.
                DataLinkedElement.SetTop(item, (int)Math.Round(newTop));
                DataLinkedElement.SetLeft(item, (int)Math.Round(newLeft));

                // This is the final floor, because the canvas clamps above can drive a size to
                // zero or below.
                if (newHeight < 1) newHeight = 1;
                if (newWidth < 1) newWidth = 1;

                // fixedOffset is added back so the element's full size includes the part kept out
                // of the ratio; Properties.Size mirrors the result.
                item.Height = (int)Math.Round(newHeight+fixedOffset);
                item.Width = (int)Math.Round(newWidth+fixedOffset);
                item.Properties.Size = new Size(item.Width , item.Height);
            }

            // The drag event is marked handled even when no resize took place.
            if (e != null)
            {
                    e.Handled = true;
            }
        }

        /// <summary>
        /// Rounds to the nearest multiple of PixelAlignment, with halves going up; if
        /// PixelAlignment is 4, 13 has offset 1 and gives 12, and 14 has offset 2 and gives 16.
        /// </summary>
        private static double PictureInPictureAlign(double value)
        {
            double valueOffset = value % PictureInPicture.PixelAlignment;
            if (valueOffset < PictureInPicture.PixelAlignment/2)
            {
                return (value - valueOffset);
            }
            return (value+PictureInPicture.PixelAlignment - valueOffset);
        }

        /// <summary>
        /// Returns the locked width and height, fixedOffset, and the left and top that keep the
        /// opposite corner of a top or left drag where it was.
        /// </summary>
        private static void CheckAspectRatio(SceneDesigner designer, DataLinkedElement item, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment, double minWidth,
            double minHeight, ref double newLeft, ref double newTop,double oldLeft,double oldTop, double oldWidth, double oldHeight,
            ref double newWidth, ref double newHeight, ref double fixedOffset)
        {
            double referenceWidth;
            double referenceHeight;
            double workingValue;
            // Position restarts from the old top-left, so only the sizes passed in carry over from
            // DoResize.
            newLeft = oldLeft;
            newTop = oldTop;

            newWidth = newWidth < minWidth ? minWidth : newWidth;
            newHeight = newHeight < minHeight ? minHeight : newHeight;

            // The larger of the two floored sizes drives the result, so dragging either axis can
            // grow the element; width 120 and height 80 give 120.
            workingValue = newWidth < newHeight ? newHeight : newWidth;

            // The ratio source depends on type: a TrackMap uses its track size in metres and also
            // sets fixedOffset, a PictureInPicture uses MaximumSize, and any other type uses
            // OriginalSize.
            if (item is TrackMap)
            {
                TrackMap track = (TrackMap)item;
                Point trackSize = new Point ( track .TrackSizeInMetres .X , track .TrackSizeInMetres.Y );
                referenceWidth = trackSize.X;
                referenceHeight = trackSize.Y;
                fixedOffset = TrackMap.FixedOffset;
            }
            else if (item is PictureInPicture)
            {
                referenceWidth = (((PictureInPicture)item).MaximumSize.Width);
                referenceHeight = (((PictureInPicture)item).MaximumSize.Height);
            }
            else
            {
                referenceWidth = item.Properties.OriginalSize.Width;
                referenceHeight = item.Properties.OriginalSize.Height;
            }

            // A zero reference side becomes 1, so the ratio divisions below never divide by zero.
            if (referenceWidth == 0)
            {
                referenceWidth = 1;
            }

            if (referenceHeight == 0)
            {
                referenceHeight = 1;
            }


            // The longer reference side takes the driving value less fixedOffset, and the other
            // side is scaled and rounded. Reference 400 by 200 with a driving value of 120 and no
            // offset gives width 120 and height 60.
            if (referenceWidth > referenceHeight)
            {
                newHeight = (int)Math.Round((workingValue -fixedOffset) * (referenceHeight / referenceWidth));
                newWidth = (workingValue -fixedOffset);
            }
            else
            {
                newWidth = (int)Math.Round((workingValue-fixedOffset) * (referenceWidth / referenceHeight));
                newHeight =(workingValue-fixedOffset);
            }

            // A top drag moves the top by the height change so the bottom stays; oldTop 100,
            // oldHeight 50 and new height 60 give a top of 90. A left drag moves the left the same
            // way.
            if (verticalAlignment == VerticalAlignment.Top)
            {
                newTop = oldTop - ((newHeight +fixedOffset)- oldHeight);
                if (horizontalAlignment == HorizontalAlignment.Left)
                {
                    newLeft = oldLeft - ((newWidth+fixedOffset) - oldWidth);
                }
            }
            else if (horizontalAlignment == HorizontalAlignment.Left)
            {
                newLeft = oldLeft - ((newWidth +fixedOffset)- oldWidth);
            }


            // A top above the canvas is cut off the height, so the bottom stays put, and the
            // width follows the ratio, with a left drag keeping the right edge.
            if (newTop < 0)
            {
                newHeight = newHeight + newTop;
                newWidth = (int)Math.Round(newHeight * (referenceWidth / referenceHeight));
                if (horizontalAlignment == HorizontalAlignment.Left)
                {
                    newLeft = oldLeft - ((newWidth + fixedOffset) - oldWidth);
                }
                newTop = 0;
            }

            // This uses designer.Height and Width rather than the Actual values used in
            // DoResize, so it clamps only when those are set.
            if (newTop + newHeight > designer.Height)
            {
                // The bottom clamp rescales the width from the ratio but does not re-anchor the
                // left.
                newHeight = designer.Height - newTop;
                newWidth = (int)Math.Round(newHeight * (referenceWidth / referenceHeight));
            }

            // A left edge past the canvas is taken off the width and the height follows the ratio;
            // a top drag re-anchors the top so the bottom stays.
            if (newLeft < 0)
            {
                newWidth = newWidth + newLeft;
                newHeight = (int)Math.Round(newWidth * (referenceHeight / referenceWidth));
                if (verticalAlignment == VerticalAlignment.Top)
                {
                    newTop = oldTop - ((newHeight + fixedOffset) - oldHeight);
                }
                newLeft = 0;
            }

            if (newLeft + newWidth > designer.Width)
            {
                // The right clamp rescales the height from the ratio without re-anchoring the top.
                newWidth = designer.Width - newLeft;
                newHeight = (int)Math.Round(newWidth * (referenceHeight / referenceWidth));
            }
        }


        /// <summary>
        /// Based on the item type and its selected sizes, return the values of minWidth and minHeight
        /// so we wont resize it past its sub element size.
        /// E.g. with the gauge, there is the needle in it that IS the gauge, and cannot be resized past
        /// its own size
        /// </summary>
        /// <param name="item"></param>
        /// <param name="minWidth"></param>
        /// <param name="minHeight"></param>
        private static void GetMinimumSize(DataLinkedElement item, ref double minWidth, ref double minHeight)
        {
            // width is scratch space, reused for both horizontal and vertical extents.
            double width = 0;

            // Any other type keeps the minima passed in, which are 5 and 5 from DoResize.
            if (item is Gauge || item is SingleBarGraph || item is DoubleBarGraph || item is DisplayRange || item is GPlot)
            {
                if (item is Gauge)
                {                 
                    // A Gauge's minimum is the far corner of its needle inside the gauge canvas;
                    // without a needle the minima are unchanged.
                    if (((Gauge)item).MainNeedle != null)
                    {
                        minWidth = (int)Canvas.GetLeft(((Gauge)item).MainNeedle);
                        minWidth = minWidth + ((Gauge)item).MainNeedle.ActualWidth;

                        minHeight = (int)Canvas.GetTop(((Gauge)item).MainNeedle);
                        minHeight = minHeight + ((Gauge)item).MainNeedle.ActualHeight;
                    }
                }
                else if (item is SingleBarGraph)
                {
                    // For a SingleBarGraph, the minimum is the right and bottom extent of its bar.
                    minWidth = (int)Canvas.GetLeft(((SingleBarGraph)item).Bar);
                    minWidth = minWidth + ((SingleBarGraph)item).Bar.ActualWidth;

                    minHeight = (int)Canvas.GetTop(((SingleBarGraph)item).Bar);
                    minHeight = minHeight + ((SingleBarGraph)item).Bar.ActualHeight;
                }
                else if (item is DoubleBarGraph)
                {
                    // For a DoubleBarGraph, each axis takes the larger extent of its positive and
                    // negative bars.
                    minWidth = (int)Canvas.GetLeft(((DoubleBarGraph)item).HorizontalBar.PositiveBar);
                    minWidth = minWidth + ((DoubleBarGraph)item).HorizontalBar.PositiveBar.ActualWidth;

                    width = (int)Canvas.GetLeft(((DoubleBarGraph)item).HorizontalBar.NegativeBar);
                    width += ((DoubleBarGraph)item).HorizontalBar.NegativeBar.ActualWidth;

                    minWidth = Math.Max(minWidth, width);

                    minHeight = (int)Canvas.GetTop(((DoubleBarGraph)item).VerticalBar.PositiveBar);
                    minHeight = minHeight + ((DoubleBarGraph)item).VerticalBar.PositiveBar.ActualHeight;


                    width = (int)Canvas.GetTop(((DoubleBarGraph)item).VerticalBar.NegativeBar);
                    width += ((DoubleBarGraph)item).VerticalBar.NegativeBar.ActualHeight;
                    
                    minHeight = Math.Max(minHeight, width);
                }
                else if (item is DisplayRange)
                {
                    // For a DisplayRange, minWidth restarts at 0 while minHeight keeps its
                    // incoming value as a floor. The farthest corner of DefaultRange[0] and of
                    // every range is then taken, plus 10; a range at X 30 with width 50 gives a
                    // minimum width of 90.
                    minWidth = 0;
                    width = 0;
                    width = ((DisplayRange)item).DefaultRange[0].Location.X + ((DisplayRange)item).DefaultRange[0].ItemSize.Width;
                    minWidth = Math.Max(minWidth, width);
                    width = 0;
                    width = ((DisplayRange)item).DefaultRange[0].Location.Y + ((DisplayRange)item).DefaultRange[0].ItemSize.Height;
                    minHeight = Math.Max(minHeight, width);

                    foreach (DispRange range in ((DisplayRange)item).Ranges)
                    {
                        width = 0;
                        width = range.Location.X + range.ItemSize.Width;
                        minWidth = Math.Max(minWidth, width);
                        width = 0;
                        width = range.Location.Y + range.ItemSize.Height;
                        minHeight = Math.Max(minHeight, width);
                    }
                    minWidth += 10;
                    minHeight += 10;
                }
                else if (item is GPlot)
                {
                    // For a GPlot, the minimum is the far corner of PositionMarker, and it is used
                    // only when that marker exists.
                    if (((GPlot)item).PositionMarker != null)
                    {
                        minWidth = (int)Canvas.GetLeft(((GPlot)item).PositionMarker);
                        minWidth = minWidth + ((GPlot)item).PositionMarker.ActualWidth;

                        minHeight = (int)Canvas.GetTop(((GPlot)item).PositionMarker);
                        minHeight = minHeight + ((GPlot)item).PositionMarker.ActualHeight;
                    }
                }
            }
        }
    }
}
