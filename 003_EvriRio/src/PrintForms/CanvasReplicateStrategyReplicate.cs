/*
 * Places elements one at a time on an area of availableSpace, keeping a running cursor between
 * calls in currentLocation, plus currentLineHeight in the row-filling variant, so elements must be
 * located in print order. Each call returns where the element goes and whether a new page must
 * start before it. When a new page starts, the cursor goes back to the top. The vertical strategy
 * stacks elements down one column, while the other fills rows left to right and wraps below the
 * tallest element of the current row.
 */
using System;
using System.Linq;
using System.Drawing;

namespace EvriRio.PrintForms
{
    public class CanvasReplicateStrategyReplicateVertical : CanvasReplicateStrategy
    {
        public CanvasReplicateStrategyReplicateVertical(SizeF availableSpace) : base(availableSpace) { }

        public override void LocateElement(SizeF elementSize, out PointF elementLocation, out bool ejectPageFirst)
        {
            // X is never changed here, so every element stays in the cursor's column. After an
            // eject the element is placed at Y 0 even if it is taller than the area.
            if (currentLocation.Y + elementSize.Height <= availableSpace.Height)
                ejectPageFirst = false;
            else
            {
                ejectPageFirst = true;
                currentLocation.Y = 0;
            }
            elementLocation = new PointF(currentLocation.X, currentLocation.Y);
            currentLocation.Y += elementSize.Height;
        }
    }

    public class CanvasReplicateStrategyReplicateBoth : CanvasReplicateStrategy
    {
        public CanvasReplicateStrategyReplicateBoth(SizeF availableSpace) : base(availableSpace) { }

        public override void LocateElement(SizeF elementSize, out PointF elementLocation, out bool ejectPageFirst)
        {
            //if the width fits and, after the row start, the height fits too, print it
            if (currentLocation.X + elementSize.Width <= availableSpace.Width
                && (currentLocation.X == 0 || currentLocation.Y + elementSize.Height <= availableSpace.Height))
            {
                // When X is 0 the height is not checked, so the element is placed at the cursor
                // even if it runs past the bottom.
                ejectPageFirst = false;
                elementLocation = new PointF(currentLocation.X, currentLocation.Y);
                currentLocation.X += elementSize.Width;
                currentLineHeight = Math.Max(currentLineHeight, elementSize.Height);
                return;
            }
            
            //if it does not fit horizontally, check vertically
            if (currentLocation.Y + currentLineHeight + elementSize.Height <= availableSpace.Height)
            {
                //print it in the next line below
                ejectPageFirst = false;
                // Example with a 100 by 100 area and 40 by 30 elements: rows hold two each, at X 0
                // and 40 and at Y 0, 30 and 60. The seventh element finds 60 + 30 + 30 > 100 and
                // ejects to (0, 0).
                currentLocation.X = 0;
                currentLocation.Y += currentLineHeight;
                currentLineHeight = 0;
                elementLocation = new PointF(currentLocation.X, currentLocation.Y);
                currentLocation.X += elementSize.Width;
                currentLineHeight = Math.Max(currentLineHeight, elementSize.Height);
            }
            else
            {
                //must also eject page first
                ejectPageFirst = true;
                currentLocation.X = 0;
                currentLocation.Y = 0;
                currentLineHeight = 0;
                elementLocation = new PointF(currentLocation.X, currentLocation.Y);
                currentLocation.X += elementSize.Width;
                currentLineHeight = Math.Max(currentLineHeight, elementSize.Height);
            }
        }
    }
}
