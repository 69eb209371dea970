/*
 * Places elements of a given size on a canvas of fixed size, one call at a time. For each element
 * it returns the top-left point and whether a new page must start before it. The factory picks a
 * subclass from the two replicate flags. Each instance keeps a running location, so one instance
 * serves one sequence of elements, called in drawing order.
 */
using System.Drawing;

namespace EvriRio.PrintForms
{
    public class CanvasReplicateStrategy
    {
        /// <summary>
        /// Both flags together win over either one alone; with neither flag set, the no-replicate
        /// subclass is returned.
        /// </summary>
        public static CanvasReplicateStrategy CreateStrategy(bool replicateHorizontal, bool replicateVertical, SizeF availableSpace)
        {
            if (replicateHorizontal && replicateVertical)
                return new CanvasReplicateStrategyReplicateBoth(availableSpace);
            else if (replicateVertical)
                return new CanvasReplicateStrategyReplicateVertical(availableSpace);
            else if (replicateHorizontal)
                return new CanvasReplicateStrategyReplicateHorizontal(availableSpace);
            else
                return new CanvasReplicateStrategyNoReplicate(availableSpace);
        }

        public CanvasReplicateStrategy(SizeF availableSpace)
        {
            this.availableSpace = availableSpace;
            this.currentLocation = new PointF(0f, 0f);
            this.currentLineHeight = 0;
        }

        protected SizeF availableSpace;
        protected PointF currentLocation;
        protected float currentLineHeight;

        /// <summary>
        /// The base puts every element at the origin and never asks for an eject; the subclasses
        /// override it.
        /// </summary>
        public virtual void LocateElement(SizeF elementSize, out PointF elementLocation, out bool ejectPageFirst)
        {
            ejectPageFirst = false;
            elementLocation = new PointF();
        }
    }

    public class CanvasReplicateStrategyNoReplicate : CanvasReplicateStrategy
    {
        public CanvasReplicateStrategyNoReplicate(SizeF availableSpace)
            : base(availableSpace)
        {
        }

        /// <summary>
        /// The location is never advanced here, so every element gets the starting point, (0, 0).
        /// </summary>
        public override void LocateElement(SizeF elementSize, out PointF elementLocation, out bool ejectPageFirst)
        {
            elementLocation = new PointF(this.currentLocation.X, this.currentLocation.Y);
            ejectPageFirst = false;
        }
    }

    public class CanvasReplicateStrategyReplicateHorizontal : CanvasReplicateStrategy
    {
        public CanvasReplicateStrategyReplicateHorizontal(SizeF availableSpace)
            : base(availableSpace)
        {
        }

        public override void LocateElement(SizeF elementSize, out PointF elementLocation, out bool ejectPageFirst)
        {
            // Αν χωράει ορίζοντια προσθήκη στο τρέχων στήλη, αλλιώς νέα στήλη
            if (this.currentLocation.X + elementSize.Width <= this.availableSpace.Width)
            {
                ejectPageFirst = false;
            }
            else
            {
                // An element that does not fit restarts at the left edge after an eject; one wider
                // than the whole width asks for an eject even at X = 0.
                ejectPageFirst = true;
                this.currentLocation.X = 0;
            }

            elementLocation = new PointF(this.currentLocation.X, this.currentLocation.Y);
            // Example with width 300 and elements 120 wide: the first two go at 0 and 120; the
            // third, at 240, would end at 360, so it ejects and lands at 0. Y is never changed
            // here.
            this.currentLocation.X += elementSize.Width;
        }
    }
}
