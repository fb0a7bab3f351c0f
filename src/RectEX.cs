/*
 * Extension methods on Unity's Rect struct for moving, resizing, shrinking, expanding, dividing,
 * cutting and repositioning rectangles, each handing back a new Rect. Most entry points are thin
 * wrappers that pick a Dirs value and forward to a few core switches: Shift, Resize, ResizeTo_Dir,
 * MoveTo and Cut. Shrink and Expand feed Resize a negated or plain amount, ShrinkTo_Dir and
 * ExpandTo_Dir guard ResizeTo_Dir so size only moves one way, and Cut pairs SetWidth/SetHeight or
 * ResizeTo_XMin/YMin with the Shrink helpers. The class holds no fields; only the
 * divide-by-constraint methods write into a caller's list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utility.Mathematics;

namespace Utility
{
    /// <summary>
    /// Because Rect is a value type passed by value, no method here alters the caller's rectangle,
    /// and chained calls such as rect.ShiftX(a).ShiftY(b) each work on the previous call's result.
    /// </summary>
    public static class RectEX
    {
        /// <summary>
        /// Selects the anchor an operation works on: Center means both axes about the middle,
        /// XCenter and YCenter one axis about the middle, the Min/Max members one edge. Methods
        /// read them differently: Shift treats XCenter/YCenter as signed axis moves and edges as
        /// directions, Resize and ResizeTo_Dir keep the opposite edge or the center fixed, and Cut
        /// treats XCenter like XMin and YCenter like YMin.
        /// </summary>
        public enum Dirs
        {
            Center,
            XCenter,
            YCenter,
            XMin,
            XMax,
            YMax,
            YMin
        }

        #region Shift

        /// <summary>
        /// Moves the rect without changing its size. XCenter and YCenter take value as a signed
        /// offset on that axis; the edge directions take NonNegative(value) and pick the sign
        /// themselves, so XMin and YMin move toward lower coordinates. Center matches no case and
        /// returns the same position.
        /// </summary>
        public static Rect Shift(this Rect rect, Dirs dir, float value)
        {
            float xDelta = 0;
            float yDelta = 0;
            switch (dir)
            {
                case Dirs.XCenter:
                    xDelta = value;
                    break;
                case Dirs.YCenter:
                    yDelta = value;
                    break;
            }

            // Applied only after the first switch so XCenter/YCenter keep the caller's sign; for
            // edges the sign comes from the case below, e.g. Shift(XMin, 5) on x = 10 gives x = 5.
            value = value.NonNegative();
            switch (dir)
            {
                case Dirs.XMin:
                    xDelta = -value;
                    break;
                case Dirs.XMax:
                    xDelta = value;
                    break;
                case Dirs.YMax:
                    yDelta = value;
                    break;
                case Dirs.YMin:
                    yDelta = -value;
                    break;
            }

            return new Rect(rect.x + xDelta, rect.y + yDelta, rect.width, rect.height);
        }

        public static Rect ShiftX(this Rect rect, float value)
        {
            return Shift(rect, Dirs.XCenter, value);
        }

        public static Rect ShiftY(this Rect rect, float value)
        {
            return Shift(rect, Dirs.YCenter, value);
        }

        public static Rect ShiftNegX(this Rect rect, float value)
        {
            return Shift(rect, Dirs.XMin, value);
        }

        public static Rect ShiftPosX(this Rect rect, float value)
        {
            return Shift(rect, Dirs.XMax, value);
        }

        public static Rect ShiftNegY(this Rect rect, float value)
        {
            return Shift(rect, Dirs.YMin, value);
        }

        public static Rect ShiftPosY(this Rect rect, float value)
        {
            return Shift(rect, Dirs.YMax, value);
        }

        /// <summary>
        /// Moves by one full width so the result sits right after the original; x = 10, width 20
        /// gives x = 30.
        /// </summary>
        public static Rect ShiftX(this Rect rect)
        {
            return ShiftX(rect, rect.width);
        }

        public static Rect ShiftY(this Rect rect)
        {
            return ShiftY(rect, rect.height);
        }

        /// <summary>
        /// Places the result directly before the original on the x axis: x = 10, width 20 gives x =
        /// -10.
        /// </summary>
        public static Rect ShiftNegX(this Rect rect)
        {
            return ShiftNegX(rect, rect.width);
        }

        public static Rect ShiftPosX(this Rect rect)
        {
            return ShiftPosX(rect, rect.width);
        }

        public static Rect ShiftNegY(this Rect rect)
        {
            return ShiftNegY(rect, rect.height);
        }

        public static Rect ShiftPosY(this Rect rect)
        {
            return ShiftPosY(rect, rect.height);
        }


        /// <summary>
        /// Both components go through the signed XCenter/YCenter path, so negative components move
        /// toward lower coordinates.
        /// </summary>
        public static Rect Shift(this Rect rect, Vector2 d)
        {
            return rect.ShiftX(d.x).ShiftY(d.y);
        }


        public static Rect Shift(this Rect rect, float x, float y)
        {
            return rect.ShiftX(x).ShiftY(y);
        }

        #endregion

        #region Resize

        /// <summary>
        /// Adds value to the size (negative makes it smaller) while keeping an anchor fixed: Center
        /// and XCenter/YCenter split the change evenly over both sides, XMin/YMin keep the max
        /// edge, XMax/YMax keep x or y. Three separate switches let Center fall into both the x and
        /// the y branch. Example: (0,0,10,10) with XCenter and 4 gives x = -2, width 14, center
        /// still 5.
        /// </summary>
        public static Rect Resize(this Rect rect, Dirs dir, float value)
        {
            var result = rect;
            switch (dir)
            {
                case Dirs.Center:
                case Dirs.XCenter:
                    result.x -= value * 0.5f;
                    result.width += value;
                    break;
            }

            switch (dir)
            {
                case Dirs.Center:
                case Dirs.YCenter:
                    result.y -= value * 0.5f;
                    result.height += value;
                    break;
            }

            // XMin moves x back by value and adds it to width, so xMax = x + width is unchanged;
            // XMax only changes width.
            switch (dir)
            {
                case Dirs.XMin:
                    result.x -= value;
                    result.width += value;
                    break;
                case Dirs.XMax:
                    result.width += value;
                    break;
                case Dirs.YMax:
                    result.height += value;
                    break;
                case Dirs.YMin:
                    result.y -= value;
                    result.height += value;
                    break;
            }

            return result;
        }

        public static Rect Resize_X(this Rect rect, float value)
        {
            return Resize(rect, Dirs.XCenter, value);
        }

        public static Rect Resize_Y(this Rect rect, float value)
        {
            return Resize(rect, Dirs.YCenter, value);
        }

        public static Rect Resize_XMin(this Rect rect, float value)
        {
            return Resize(rect, Dirs.XMin, value);
        }

        public static Rect Resize_XMax(this Rect rect, float value)
        {
            return Resize(rect, Dirs.XMax, value);
        }

        public static Rect Resize_YMin(this Rect rect, float value)
        {
            return Resize(rect, Dirs.YMin, value);
        }

        public static Rect Resize_YMax(this Rect rect, float value)
        {
            return Resize(rect, Dirs.YMax, value);
        }

        /// <summary>
        /// Sets the size on the chosen axis to newValue instead of adding to it, moving x or y so
        /// the same anchor as in Resize stays put. Offsets are taken from the input's width and
        /// height. Example: (0,0,10,10) with XCenter and 4 gives x = 3, width 4, center 5; with
        /// XMin and 4 gives x = 6, width 4, xMax still 10.
        /// </summary>
        public static Rect ResizeTo_Dir(this Rect rect, Dirs dir, float newValue)
        {
            var result = rect;
            switch (dir)
            {
                case Dirs.Center:
                case Dirs.XCenter:
                    result.x -= (newValue - rect.width) * 0.5f;
                    result.width = newValue;
                    break;
            }

            switch (dir)
            {
                case Dirs.Center:
                case Dirs.YCenter:
                    result.y -= (newValue - rect.height) * 0.5f;
                    result.height = newValue;
                    break;
            }

            switch (dir)
            {
                case Dirs.XMin:
                    result.x -= newValue - rect.width;
                    result.width = newValue;
                    break;
                case Dirs.XMax:
                    result.width = newValue;
                    break;
                case Dirs.YMax:
                    result.height = newValue;
                    break;
                case Dirs.YMin:
                    result.y -= newValue - rect.height;
                    result.height = newValue;
                    break;
            }

            return result;
        }


        /// <summary>
        /// Keeps the center fixed on both axes; the x step leaves y and height alone, so the order
        /// of the two calls does not change the result.
        /// </summary>
        public static Rect ResizeTo(this Rect rect, float newWidth, float newHeight)
        {
            return rect.ResizeTo_Dir(Dirs.XCenter, newWidth).ResizeTo_Dir(Dirs.YCenter, newHeight);
        }

        public static Rect ResizeTo_X(this Rect rect, float newWidth)
        {
            return rect.ResizeTo_Dir(Dirs.XCenter, newWidth);
        }

        public static Rect ResizeTo_Y(this Rect rect, float newHeight)
        {
            return rect.ResizeTo_Dir(Dirs.YCenter, newHeight);
        }

        public static Rect ResizeTo_XMin(this Rect rect, float newWidth)
        {
            return rect.ResizeTo_Dir(Dirs.XMin, newWidth);
        }

        public static Rect ResizeTo_XMax(this Rect rect, float newWidth)
        {
            return rect.ResizeTo_Dir(Dirs.XMax, newWidth);
        }

        public static Rect ResizeTo_YMin(this Rect rect, float newHeight)
        {
            return rect.ResizeTo_Dir(Dirs.YMin, newHeight);
        }

        public static Rect ResizeTo_YMax(this Rect rect, float newHeight)
        {
            return rect.ResizeTo_Dir(Dirs.YMax, newHeight);
        }

        #endregion

        #region Shrink

        /// <summary>
        /// Passes NonNegative(value), negated, to Resize so the change is an inset; e.g. XCenter
        /// with 4 on width 10 gives x + 2, width 6, and XMin with 4 gives x + 4, width 6.
        /// </summary>
        public static Rect Shrink(this Rect rect, Dirs dir, float value)
        {
            return Resize(rect, dir, -(value.NonNegative()));
        }

        /// <summary>
        /// Insets width and height about the center, each total split evenly between the two
        /// opposite sides.
        /// </summary>
        public static Rect Shrink(this Rect rect, float width, float height)
        {
            return rect.Shrink(Dirs.XCenter, width).Shrink(Dirs.YCenter, height);
        }

        /// <summary>
        /// Insets each side by its own amount, x pair first then y pair; (0,0,100,50) with 10, 20,
        /// 5, 5 gives (10,5,70,40).
        /// </summary>
        public static Rect Shrink(this Rect rect, float xMin, float xMax, float yMin, float yMax)
        {
            return rect.ShrinkWidth(xMin, xMax).ShrinkHeight(yMin, yMax);
        }

        public static Rect ShrinkWidth(this Rect rect, float value)
        {
            return rect.Shrink(Dirs.XCenter, value);
        }

        public static Rect ShrinkWidth(this Rect rect, float xMin, float xMax)
        {
            return rect.Shrink(Dirs.XMin, xMin).Shrink(Dirs.XMax, xMax);
        }

        public static Rect ShrinkHeight(this Rect rect, float value)
        {
            return rect.Shrink(Dirs.YCenter, value);
        }

        public static Rect ShrinkHeight(this Rect rect, float yMin, float yMax)
        {
            return rect.Shrink(Dirs.YMin, yMin).Shrink(Dirs.YMax, yMax);
        }

        public static Rect ShrinkXMin(this Rect rect, float value)
        {
            return rect.Shrink(Dirs.XMin, value);
        }

        public static Rect ShrinkXMax(this Rect rect, float value)
        {
            return rect.Shrink(Dirs.XMax, value);
        }

        public static Rect ShrinkYMin(this Rect rect, float value)
        {
            return rect.Shrink(Dirs.YMin, value);
        }

        public static Rect ShrinkYMax(this Rect rect, float value)
        {
            return rect.Shrink(Dirs.YMax, value);
        }

        /// <summary>
        /// Like ResizeTo_Dir but only reduces: if newValue is not smaller than the current size on
        /// that axis, the rect comes back unchanged. Center applies the same target to width and
        /// then height. Example: width 10 with XCenter and 4 gives x + 3, width 4; with 12 it
        /// returns the input.
        /// </summary>
        public static Rect ShrinkTo_Dir(this Rect rect, Dirs dir, float newValue)
        {
            switch (dir)
            {
                case Dirs.Center:
                    return rect.ShrinkTo_Dir(Dirs.XCenter, newValue).ShrinkTo_Dir(Dirs.YCenter, newValue);
                case Dirs.XCenter:
                case Dirs.XMin:
                case Dirs.XMax:
                    if (newValue >= rect.width) return rect;
                    break;
                case Dirs.YCenter:
                case Dirs.YMax:
                case Dirs.YMin:
                    if (newValue >= rect.height) return rect;
                    break;
            }

            // Reached only when the target is smaller than the current size on the chosen axis.
            return rect.ResizeTo_Dir(dir, newValue);
        }


        /// <summary>
        /// Applies the width limit first, then the height limit, each about the center and each
        /// skipped when not smaller.
        /// </summary>
        public static Rect ShrinkTo(this Rect rect, float width, float height)
        {
            return rect.ShrinkTo_Dir(Dirs.XCenter, width).ShrinkTo_Dir(Dirs.YCenter, height);
        }

        public static Rect ShrinkTo_X(this Rect rect, float value)
        {
            return rect.ShrinkTo_Dir(Dirs.XCenter, value);
        }

        public static Rect ShrinkTo_Y(this Rect rect, float value)
        {
            return rect.ShrinkTo_Dir(Dirs.YCenter, value);
        }

        public static Rect ShrinkTo_XMin(this Rect rect, float value)
        {
            return rect.ShrinkTo_Dir(Dirs.XMin, value);
        }

        public static Rect ShrinkTo_XMax(this Rect rect, float value)
        {
            return rect.ShrinkTo_Dir(Dirs.XMax, value);
        }

        public static Rect ShrinkTo_YMin(this Rect rect, float value)
        {
            return rect.ShrinkTo_Dir(Dirs.YMin, value);
        }

        public static Rect ShrinkTo_YMax(this Rect rect, float value)
        {
            return rect.ShrinkTo_Dir(Dirs.YMax, value);
        }

        #endregion

        #region Expand

        /// <summary>
        /// Mirror of Shrink: NonNegative(value) goes to Resize as is and is added to the size, e.g.
        /// XMax with 5 on width 10 gives width 15 with x unchanged.
        /// </summary>
        public static Rect Expand(this Rect rect, Dirs dir, float value)
        {
            return Resize(rect, dir, (value.NonNegative()));
        }

        public static Rect Expand(this Rect rect, float width, float height)
        {
            return rect.Expand(Dirs.XCenter, width).Expand(Dirs.YCenter, height);
        }

        /// <summary>
        /// Pushes each side out by its own amount; (10,5,70,40) with 10, 20, 5, 5 gives
        /// (0,0,100,50).
        /// </summary>
        public static Rect Expand(this Rect rect, float xMin, float xMax, float yMin, float yMax)
        {
            return rect.ExpandWidth(xMin, xMax).ExpandHeight(yMin, yMax);
        }

        public static Rect ExpandWidth(this Rect rect, float value)
        {
            return rect.Expand(Dirs.XCenter, value);
        }

        public static Rect ExpandWidth(this Rect rect, float xMin, float xMax)
        {
            return rect.Expand(Dirs.XMin, xMin).Expand(Dirs.XMax, xMax);
        }

        public static Rect ExpandHeight(this Rect rect, float value)
        {
            return rect.Expand(Dirs.YCenter, value);
        }

        public static Rect ExpandHeight(this Rect rect, float yMin, float yMax)
        {
            return rect.Expand(Dirs.YMin, yMin).Expand(Dirs.YMax, yMax);
        }

        public static Rect ExpandXMin(this Rect rect, float value)
        {
            return rect.Expand(Dirs.XMin, value);
        }

        public static Rect ExpandXMax(this Rect rect, float value)
        {
            return rect.Expand(Dirs.XMax, value);
        }

        public static Rect ExpandYMin(this Rect rect, float value)
        {
            return rect.Expand(Dirs.YMin, value);
        }

        public static Rect ExpandYMax(this Rect rect, float value)
        {
            return rect.Expand(Dirs.YMax, value);
        }

        /// <summary>
        /// Grows toward newValue only: a target not larger than the current size returns the rect
        /// unchanged, otherwise ResizeTo_Dir sets it with the same anchors. Example: width 10 with
        /// XCenter and 16 gives x - 3, width 16.
        /// </summary>
        public static Rect ExpandTo_Dir(this Rect rect, Dirs dir, float newValue)
        {
            switch (dir)
            {
                case Dirs.Center:
                    return rect.ExpandTo_Dir(Dirs.XCenter, newValue).ExpandTo_Dir(Dirs.YCenter, newValue);
                case Dirs.XCenter:
                case Dirs.XMin:
                case Dirs.XMax:
                    if (newValue <= rect.width) return rect;
                    break;
                case Dirs.YCenter:
                case Dirs.YMax:
                case Dirs.YMin:
                    if (newValue <= rect.height) return rect;
                    break;
            }

            return rect.ResizeTo_Dir(dir, newValue);
        }


        /// <summary>
        /// Applies the width target first, then the height target, each about the center and each
        /// skipped when not larger.
        /// </summary>
        public static Rect ExpandTo(this Rect rect, float width, float height)
        {
            return rect.ExpandTo_Dir(Dirs.XCenter, width).ExpandTo_Dir(Dirs.YCenter, height);
        }

        public static Rect ExpandTo_X(this Rect rect, float value)
        {
            return rect.ExpandTo_Dir(Dirs.XCenter, value);
        }

        public static Rect ExpandTo_Y(this Rect rect, float value)
        {
            return rect.ExpandTo_Dir(Dirs.YCenter, value);
        }

        public static Rect ExpandTo_XMin(this Rect rect, float value)
        {
            return rect.ExpandTo_Dir(Dirs.XMin, value);
        }

        public static Rect ExpandTo_XMax(this Rect rect, float value)
        {
            return rect.ExpandTo_Dir(Dirs.XMax, value);
        }

        public static Rect ExpandTo_YMin(this Rect rect, float value)
        {
            return rect.ExpandTo_Dir(Dirs.YMin, value);
        }

        public static Rect ExpandTo_YMax(this Rect rect, float value)
        {
            return rect.ExpandTo_Dir(Dirs.YMax, value);
        }

        #endregion

        #region Divide

        /// <summary>
        /// Keeps the min corner and divides width by x and height by y, giving the first cell of an
        /// x-by-y grid; counts of zero or below become 1 so there is no division by zero. Example:
        /// 90 by 40 with 3 and 2 gives 30 by 20.
        /// </summary>
        public static Rect Divide(this Rect rect, int x, int y)
        {
            x = x <= 0 ? 1 : x;
            y = y <= 0 ? 1 : y;
            return new Rect(rect.x, rect.y, rect.width / x, rect.height / y);
        }

        public static Rect DivideWidth(this Rect rect, int x = 2)
        {
            x = x <= 0 ? 1 : x;
            return new Rect(rect.x, rect.y, rect.width / x, rect.height);
        }

        /// <summary>
        /// Returns take cells of an x-way split starting at x; a take above x is lowered to x.
        /// Example: width 100, x = 4, take = 3 gives width 75.
        /// </summary>
        public static Rect DivideWidth(this Rect rect, int x, int take)
        {
            x = x <= 0 ? 1 : x;
            take = take > x ? x : take;
            return new Rect(rect.x, rect.y, take * rect.width / x, rect.height);
        }

        public static Rect DivideHeight(this Rect rect, int y = 2)
        {
            y = y <= 0 ? 1 : y;
            return new Rect(rect.x, rect.y, rect.width, rect.height / y);
        }

        public static Rect DivideHeight(this Rect rect, int y, int take)
        {
            y = y <= 0 ? 1 : y;
            take = take > y ? y : take;
            return new Rect(rect.x, rect.y, rect.width, take * rect.height / y);
        }

        /// <summary>
        /// Clears result, then lays out one rect per constraint from left to right starting at
        /// rect.x, each with full height and a width read from sizes as filled by
        /// MathUtility.Divide from the rect's width. Returns the rect spanning the summed widths,
        /// which follows the sizes rather than the input width. With no constraints result stays
        /// empty and the input comes back.
        /// </summary>
        public static Rect DivideByConstrains_Horizontal(this Rect rect, IList<SizeConstrain> constrains, IList<Rect> result)
        {
            result.Clear();
            if (constrains.Count == 0) return rect;
            using (var sizes = Buffers.SpawnList<float>(null))
            {
                // sizes is indexed once per constraint below, so it needs at least
                // constrains.Count entries after this call.
                MathUtility.Divide(rect.width.NonNegative(), constrains, sizes);
                var sum = 0f;
                for (var i = 0; i < constrains.Count; i++)
                {
                    var w = sizes[i];
                    // x advances by the running sum so each rect starts where the previous ended;
                    // sizes 30 and 70 at x = 10 give rects at 10 and 40.
                    var r = new Rect(rect.x + sum, rect.y, w, rect.height);
                    sum += w;
                    result.Add(r);
                }

                return new Rect(rect.x, rect.y, sum, rect.height);
            }
        }

        /// <summary>
        /// Same as the horizontal version but stacks rects along y from rect.y using the height,
        /// each with the full width.
        /// </summary>
        public static Rect DivideByConstrains_Vertical(this Rect rect, IList<SizeConstrain> constrains, IList<Rect> result)
        {
            result.Clear();
            if (constrains.Count == 0) return rect;
            using (var sizes = Buffers.SpawnList<float>(null))
            {
                MathUtility.Divide(rect.height.NonNegative(), constrains, sizes);
                var sum = 0f;
                for (var i = 0; i < constrains.Count; i++)
                {
                    var h = sizes[i];
                    var r = new Rect(rect.x, rect.y + sum, rect.width, h);
                    sum += h;
                    result.Add(r);
                }

                return new Rect(rect.x, rect.y, rect.width, sum);
            }
        }

        #endregion

        #region Cut

        /// <summary>
        /// Splits a strip of thickness value off one edge: cutoff gets the strip and the return
        /// value is what remains, so for a value within the size the two together cover the input.
        /// value goes through Clamp against 0 and the size on that axis first. Center throws
        /// NotSupportedException. Example: (0,0,100,20) with XMin and 30 gives cutoff (0,0,30,20)
        /// and returns (30,0,70,20).
        /// </summary>
        public static Rect Cut(this Rect rect, Dirs dir, float value, out Rect cutoff)
        {
            switch (dir)
            {
                case Dirs.XMin:
                case Dirs.XCenter:
                    value = value.Clamp(0.0f, rect.width, ClampTypes.Trim);
                    cutoff = rect.SetWidth(value);
                    return rect.ShrinkXMin(value);
                // For the max edge the strip is anchored at xMax: with the rect above and 30,
                // cutoff is (70,0,30,20) and the remainder (0,0,70,20).
                case Dirs.XMax:
                    value = value.Clamp(0.0f, rect.width, ClampTypes.Trim);
                    cutoff = rect.ResizeTo_XMin(value);
                    return rect.ShrinkXMax(value);
                // YMax takes the strip at the high-y edge and YMin at the low-y edge, matching the
                // XMax and XMin cases.
                case Dirs.YMax:
                    value = value.Clamp(0.0f, rect.height, ClampTypes.Trim);
                    cutoff = rect.ResizeTo_YMin(value);
                    return rect.ShrinkYMax(value);
                case Dirs.YMin:
                case Dirs.YCenter:
                    value = value.Clamp(0.0f, rect.height, ClampTypes.Trim);
                    cutoff = rect.SetHeight(value);
                    return rect.ShrinkYMin(value);
                default:
                    throw new NotSupportedException();
            }
        }

        public static Rect CutXMin(this Rect rect, float value, out Rect cutoff)
        {
            return rect.Cut(Dirs.XMin, value, out cutoff);
        }


        public static Rect CutXMax(this Rect rect, float value, out Rect cutoff)
        {
            return rect.Cut(Dirs.XMax, value, out cutoff);
        }


        public static Rect CutYMin(this Rect rect, float value, out Rect cutoff)
        {
            return rect.Cut(Dirs.YMin, value, out cutoff);
        }


        public static Rect CutYMax(this Rect rect, float value, out Rect cutoff)
        {
            return rect.Cut(Dirs.YMax, value, out cutoff);
        }

        #endregion

        #region Set

        public static Rect SetSize(this Rect rect, float width, float height)
        {
            return new Rect(rect.x, rect.y, width, height);
        }

        public static Rect SetSize(this Rect rect, Vector2 size)
        {
            return new Rect(rect.x, rect.y, size.x, size.y);
        }

        public static Rect SetWidth(this Rect rect, float width)
        {
            return new Rect(rect.x, rect.y, width, rect.height);
        }

        public static Rect SetHeight(this Rect rect, float height)
        {
            return new Rect(rect.x, rect.y, rect.width, height);
        }

        public static Rect SetPosTo(this Rect rect, float x, float y)
        {
            return new Rect(x, y, rect.width, rect.height);
        }

        public static Rect SetPosTo(this Rect rect, Vector2 position)
        {
            return new Rect(position.x, position.y, rect.width, rect.height);
        }

        public static Rect SetXTo(this Rect rect, float x)
        {
            return new Rect(x, rect.y, rect.width, rect.height);
        }

        public static Rect SetYTo(this Rect rect, float y)
        {
            return new Rect(rect.x, y, rect.width, rect.height);
        }

        /// <summary>
        /// Moves the left edge to newVal while keeping xMax; if newVal passes xMax the old xMax
        /// becomes the left edge instead, so the width comes out non-negative. Example: x = 0,
        /// width 10 with 4 gives x = 4, width 6; with 15 gives x = 10, width 5.
        /// </summary>
        public static Rect SetXMinTo(this Rect rect, float newVal)
        {
            if (newVal <= rect.xMax)
            {
                return new Rect(newVal, rect.y, rect.xMax - newVal, rect.height);
            }
            else
            {
                return new Rect(rect.xMax, rect.y, newVal - rect.xMax, rect.height);
            }
        }

        /// <summary>
        /// Moves the right edge to newVal while keeping x; a newVal left of x becomes the new x
        /// with the old x as right edge, e.g. x = 10 with 4 gives x = 4, width 6.
        /// </summary>
        public static Rect SetXMaxTo(this Rect rect, float newVal)
        {
            if (newVal >= rect.xMin)
            {
                return new Rect(rect.x, rect.y, newVal - rect.x, rect.height);
            }
            else
            {
                return new Rect(newVal, rect.y, rect.x - newVal, rect.height);
            }
        }

        /// <summary>
        /// Sets the high-y edge while keeping y; a newVal at or below yMin becomes the new y with
        /// the old y as the high edge, e.g. y = 10 with 4 gives y = 4, height 6.
        /// </summary>
        public static Rect SetYMaxTo(this Rect rect, float newVal)
        {
            if (newVal <= rect.yMin)
            {
                return new Rect(rect.x, newVal, rect.width, rect.y - newVal);
            }
            else
            {
                return new Rect(rect.x, rect.y, rect.width, newVal - rect.y);
            }
        }

        /// <summary>
        /// Sets y while keeping yMax; a newVal at or past yMax becomes the high edge with the old
        /// yMax as y, so the height comes out non-negative.
        /// </summary>
        public static Rect SetYMinTo(this Rect rect, float newVal)
        {
            if (newVal >= rect.yMax)
            {
                return new Rect(rect.x, rect.yMax, rect.width, newVal - rect.yMax);
            }
            else
            {
                return new Rect(rect.x, newVal, rect.width, rect.yMax - newVal);
            }
        }

        #endregion

        #region Move

        /// <summary>
        /// Translates the rect, size unchanged, so the chosen anchor lands on value: Center puts
        /// both center coordinates at value, XCenter/YCenter align one center coordinate, Min edges
        /// set x or y directly, Max edges shift by value minus xMax or yMax. Example: x = 0, width
        /// 10 with XMax and 50 gives x = 40. Values outside the seven Dirs members throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static Rect MoveTo(this Rect rect, float value, Dirs dir)
        {
            switch (dir)
            {
                case Dirs.Center:
                    var d = new Vector2(value, value) - rect.center;
                    return new Rect(rect.x + d.x, rect.y + d.y, rect.width, rect.height);
                case Dirs.XCenter:
                    return new Rect(rect.x + value - rect.center.x, rect.y, rect.width, rect.height);
                case Dirs.YCenter:
                    return new Rect(rect.x, rect.y + value - rect.center.y, rect.width, rect.height);
                case Dirs.XMin:
                    return new Rect(value, rect.y, rect.width, rect.height);
                case Dirs.XMax:
                    return new Rect(rect.x + value - rect.xMax, rect.y, rect.width, rect.height);
                case Dirs.YMax:
                    return new Rect(rect.x, rect.y + value - rect.yMax, rect.width, rect.height);
                case Dirs.YMin:
                    return new Rect(rect.x, value, rect.width, rect.height);
                default:
                    throw new ArgumentOutOfRangeException(nameof(dir), dir, null);
            }
        }


        public static Rect MoveXCenterTo(this Rect rect, float value)
        {
            return MoveTo(rect, value, Dirs.XCenter);
        }

        public static Rect MoveXMinTo(this Rect rect, float value)
        {
            return MoveTo(rect, value, Dirs.XMin);
        }

        public static Rect MoveXMaxTo(this Rect rect, float value)
        {
            return MoveTo(rect, value, Dirs.XMax);
        }

        public static Rect MoveYCenterTo(this Rect rect, float value)
        {
            return MoveTo(rect, value, Dirs.YCenter);
        }

        public static Rect MoveYMinTo(this Rect rect, float value)
        {
            return MoveTo(rect, value, Dirs.YMin);
        }

        public static Rect MoveYMaxTo(this Rect rect, float value)
        {
            return MoveTo(rect, value, Dirs.YMax);
        }


        /// <summary>
        /// Offsets by the gap between the target and the current center; center (5,5) moved to
        /// (20,0) gives x + 15, y - 5.
        /// </summary>
        public static Rect MoveCenterTo(this Rect rect, float x, float y)
        {
            var delta = new Vector2(x, y) - rect.center;
            return new Rect(rect.x + delta.x, rect.y + delta.y, rect.width, rect.height);
        }

        public static Rect MoveCenterTo(this Rect rect, Vector2 center)
        {
            var delta = center - rect.center;
            return new Rect(rect.x + delta.x, rect.y + delta.y, rect.width, rect.height);
        }

        #endregion

        #region Scale

        /// <summary>
        /// Multiplies width and height by NonNegative of each factor and moves x and y back by half
        /// the size change, keeping the center. Example: (0,0,10,20) with 2 and 0.5 gives
        /// (-5,5,20,10), center still (5,10).
        /// </summary>
        public static Rect Scale(this Rect rect, float x, float y)
        {
            var w = rect.width * x.NonNegative();
            var h = rect.height * y.NonNegative();
            var dw = w - rect.width;
            var dh = h - rect.height;
            return new Rect(rect.x - dw / 2, rect.y - dh / 2, w, h);
        }

        public static Rect Scale(this Rect rect, float scale)
        {
            return rect.Scale(scale, scale);
        }

        public static Rect Scale(this Rect rect, Vector2 scale)
        {
            return rect.Scale(scale.x, scale.y);
        }

        #endregion

        #region Encapsulate

        /// <summary>
        /// Maps position into the rect's own units: rect.min maps to (0,0) and rect.max to (1,1),
        /// points outside give values beyond that range. A zero width or height divides by zero
        /// under float rules, giving infinity or NaN.
        /// </summary>
        public static Vector2 GetNormalizedPosition(this Rect rect, Vector2 position)
        {
            var pos = position - rect.min;
            return new Vector2(pos.x / rect.width, pos.y / rect.height);
        }

        /// <summary>
        /// Returns the smallest rect covering both the input and the point; a point already inside
        /// leaves the bounds as they were.
        /// </summary>
        public static Rect Encapsulate(this Rect rect, Vector2 point)
        {
            var xMin = rect.xMin < point.x ? rect.xMin : point.x;
            var xMax = rect.xMax > point.x ? rect.xMax : point.x;
            var yMin = rect.yMin < point.y ? rect.yMin : point.y;
            var yMax = rect.yMax > point.y ? rect.yMax : point.y;
            return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
        }

        public static Rect Encapsulate(this Rect rect, Rect target)
        {
            var xMin = rect.xMin < target.xMin ? rect.xMin : target.xMin;
            var xMax = rect.xMax > target.xMax ? rect.xMax : target.xMax;
            var yMin = rect.yMin < target.yMin ? rect.yMin : target.yMin;
            var yMax = rect.yMax > target.yMax ? rect.yMax : target.yMax;
            return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
        }

        /// <summary>
        /// Grows rect to cover each target in turn; an IList is walked by index and any other
        /// sequence by foreach. With no targets the input comes back unchanged.
        /// </summary>
        public static Rect Encapsulate(this Rect rect, IEnumerable<Rect> targets)
        {
            var targetList = targets as IList<Rect>;
            if (targetList != null)
            {
                for (var i = 0; i < targetList.Count; i++)
                {
                    rect = rect.Encapsulate(targetList[i]);
                }
            }
            else
            {
                foreach (var target in targets)
                {
                    rect = rect.Encapsulate(target);
                }
            }

            return rect;
        }

        #endregion

        #region Square

        /// <summary>
        /// Cuts the longer side down to the shorter about its center, e.g. 10 by 30 at y = 0
        /// becomes y = 10, height 10; equal sides fall to ShrinkTo_X, which skips an equal target.
        /// </summary>
        public static Rect ShrinkToSquare(this Rect rect)
        {
            return rect.width < rect.height ? rect.ShrinkTo_Y(rect.width) : rect.ShrinkTo_X(rect.height);
        }

        /// <summary>
        /// Grows the shorter side to the longer about its center; a square input comes back
        /// unchanged since ExpandTo_X and ExpandTo_Y skip targets not larger than the size.
        /// </summary>
        public static Rect ExpandToSquare(this Rect rect)
        {
            return rect.width < rect.height ? rect.ExpandTo_X(rect.height) : rect.ExpandTo_Y(rect.width);
        }

        #endregion
    }
}
