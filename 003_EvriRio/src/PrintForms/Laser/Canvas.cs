using System.Collections.Generic;
using System.Drawing;

namespace EvriRio.PrintForms.Laser {
  /// <summary>
  /// Represents a print-right designed element that can have a data source at the left-top 
  /// corner and one or more nested text elements.
  /// </summary>
  public class Canvas : Printable {
    /// <summary>
    /// The descriptions are the user-facing labels shown for each replication mode.
    /// </summary>
    public enum ReplicationType {
      [System.ComponentModel.Description("Χωρίς επανάληψη")]
      None,
      [System.ComponentModel.Description("Κατακόρυφη επανάληψη")]
      Vertical,
      [System.ComponentModel.Description("Οριζόντια επανάληψη")]
      Horizontal,
      [System.ComponentModel.Description("Δεξιά, μετά κάτω")]
      RightThenDown,
      [System.ComponentModel.Description("Κάτω, μετά δεξιά")]
      DownThenRight
    };

    /// <summary>
    /// Lays out repeated copies of the canvas content within availableSpace and tracks where the
    /// next copy goes. Locations are relative to the canvas's top-left corner.
    /// </summary>
    private class ReplicationStrategy {
      public static ReplicationStrategy CreateStrategy(ReplicationType type, SizeF availableSpace) {
        if (type == ReplicationType.None) return new ReplicationNone(availableSpace);
        if (type == ReplicationType.Vertical) return new ReplicationVertical(availableSpace);
        if (type == ReplicationType.Horizontal) return new ReplicationHorizontal(availableSpace);
        if (type == ReplicationType.RightThenDown) return new ReplicateRightThenDown(availableSpace);
        if (type == ReplicationType.DownThenRight) return new ReplicateDownThenRight(availableSpace);
        // Unknown values fall back to no replication.
        return new ReplicationNone(availableSpace);
      }

      /// <summary>How much space is available for replicating the canvas.</summary>
      protected SizeF availableSpace;

      /// <summary>Current point in the replicating loop.</summary>
      protected PointF currentLocation;

      /// <summary>Creates a new replication strategy ready to be used from the first replication.</summary>
      public ReplicationStrategy(SizeF availableSpace) {
        this.availableSpace = availableSpace;
        currentLocation = new PointF(0, 0);
      }

      /// <summary>How much space is available for replicating the canvas.</summary>
      public SizeF AvailableSpace { get { return availableSpace; } }

      /// <summary>Current point in the replicating loop.</summary>
      public PointF CurrentLocation { get { return currentLocation; } }
      
      /// <summary>
      /// An area that exactly touches the right or bottom border still fits.
      /// </summary>
      public bool AreaFits(SizeF area) {
        return
          currentLocation.X + area.Width <= availableSpace.Width &&
          currentLocation.Y + area.Height <= availableSpace.Height;
      }

      /// <summary>Advance the current</summary>
      /// <param name="size"></param>
      public virtual void AdvanceCurrentLocation(SizeF size) { }

      public void ResetCurrentLocation() {
        currentLocation = new PointF(0, 0);
      }
    }

    /// <summary>No replication is performed.</summary>
    private class ReplicationNone : ReplicationStrategy {
      public ReplicationNone(SizeF availableSpace) : base(availableSpace) { }
      /// <summary>
      /// The location never moves, so every item is placed at 0,0.
      /// </summary>
      public override void AdvanceCurrentLocation(SizeF size) { }
    }

    /// <summary>Replicate horizontally - left to right.</summary>
    private class ReplicationHorizontal : ReplicationStrategy {
      public ReplicationHorizontal(SizeF availableSpace) : base(availableSpace) { }

      public override void AdvanceCurrentLocation(SizeF size) {
        currentLocation.X += size.Width;
      }
    }

    /// <summary>Replicate vertically - top to bottom.</summary>
    private class ReplicationVertical : ReplicationStrategy {
      public ReplicationVertical(SizeF availableSpace) : base(availableSpace) { }

      public override void AdvanceCurrentLocation(SizeF size) {
        currentLocation.Y += size.Height;
      }
    }

    /// <summary>Replicate right than down - left to right, top to bottom.</summary>
    private class ReplicateRightThenDown : ReplicationStrategy {
      public ReplicateRightThenDown(SizeF availableSpace) : base(availableSpace) { }

      /// <summary>Height of the tallest item placed in the current row.</summary>
      private float rowHeight;

      /// <summary>
      /// When called for an item that did not fit the row, this moves to the start of the next row
      /// without counting that item toward rowHeight. For example, with width 100 and 40-wide
      /// items, X goes 0, 40, 80; the next call from 80 reaches 120, so X wraps to 0 and Y grows by
      /// the row height.
      /// </summary>
      public override void AdvanceCurrentLocation(SizeF size) {
        // A new row (or page) starts at the left border
        if (currentLocation.X == 0) rowHeight = 0;
        // Only items placed in the current row count towards its height
        if (currentLocation.X == 0 || currentLocation.X + size.Width <= availableSpace.Width) {
          rowHeight = System.Math.Max(rowHeight, size.Height);
        }

        currentLocation.X += size.Width;

        // Do not exceed the right border of slot
        if (CurrentLocation.X > availableSpace.Width) {
          currentLocation.X = 0;
          currentLocation.Y += rowHeight;
        }
      }
    }

    /// <summary>Replicate down than right - top to bottom, left to right.</summary>
    private class ReplicateDownThenRight : ReplicationStrategy {
      public ReplicateDownThenRight(SizeF availableSpace) : base(availableSpace) { }

      /// <summary>Width of the widest item placed in the current column.</summary>
      private float columnWidth;

      /// <summary>
      /// Same as the row layout with the axes swapped: the columns wrap when Y passes the available
      /// height.
      /// </summary>
      public override void AdvanceCurrentLocation(SizeF size) {
        // A new column (or page) starts at the top border
        if (currentLocation.Y == 0) columnWidth = 0;
        // Only items placed in the current column count towards its width
        if (currentLocation.Y == 0 || currentLocation.Y + size.Height <= availableSpace.Height) {
          columnWidth = System.Math.Max(columnWidth, size.Width);
        }

        currentLocation.Y += size.Height;

        // Do not exceed the bottom of slot
        if (CurrentLocation.Y > availableSpace.Height) {
          currentLocation.Y = 0;
          currentLocation.X += columnWidth;
        }
      }
    }

    /// <summary>How many replications to undergo on paint.</summary>
    private ReplicationType replication;

    /// <summary>Creates a new canvas element.</summary>
    public Canvas() { }

    /// <summary>How many replications to undergo on paint.</summary>
    public ReplicationType Replication {
      get { return replication; }
      set {
        replication = value;
        onPropertyChanged("Replication");
      }
    }

    /// <summary>
    /// LastPageOnly canvases are skipped on every page but the last.
    /// </summary>
    protected override void onPaint(RuntimePaintParams paintParams, IContentProvider provider, PointF offset) {
      if (LastPageOnly && provider.PageNo != provider.PagesCount) {
        return;
      }

      base.paintBackrground(paintParams);
      base.paintImage(paintParams);
      base.paintBorder(paintParams);

      // Text names the related list, so an empty Text paints plainly even when a replication mode
      // is set.
      if (Text == null || Text.Length == 0 || replication == ReplicationType.None) {
        // Wihtout replications, paint as usual
        base.paintChildren(paintParams, provider, offset);
      } else {
        // Slot number to contentprovider
        if (paintParams.PreparedPage.ReplicationsPerRelation.ContainsKey(Text)) {
          // Only slots prepared for this relation on the current page are painted; a relation with
          // no entry paints no children.
          var page = paintParams.PreparedPage.ReplicationsPerRelation[Text];
          PaintReplicationSlots(paintParams, page, offset);
        }
      }

      if (paintParams.DesignMode && Selected) {
        this.paintRelocate(paintParams, offset);
        base.paintHandles(paintParams);
      }
    }

    /// <summary>Converts this canned into a FastText structure.</summary>
    /// <returns>A fast text representation of this canned.</returns>
    public override void ToFastText(FastText ft) {
      base.ToFastText(ft);
      ft.Set("Replication", replication);

      FastTextCollection ftc = new FastTextCollection();
      foreach (Printable p in Children) {
        FastText cft = new FastText();
        p.ToFastText(cft);
        ftc.Add(cft);
      }

      ft.Set("Elements", ftc);
    }

    /// <summary>
    /// Initializes this canned from a fast text structure.
    /// </summary>
    /// <param name="ft">The fasttext structure to use.</param>
    public override void FromFastText(FastText ft) {
      base.FromFastText(ft);

      string content = ft.Get("Content", string.Empty);
      int relativeFontSize = ft.Get("RelativeFontSize", 0);
      bool replicateV = ft.Get("ReplicateVertical", false);
      bool replicateH = ft.Get("ReplicateHorizontal", false);
      // When only the two flags are present, both set map to RightThenDown. A stored Replication
      // value overrides them.
      ReplicationType replicationType =
        replicateH && replicateV ? ReplicationType.RightThenDown :
        replicateV ? ReplicationType.Vertical :
        replicateH ? ReplicationType.Horizontal :
        ReplicationType.None;

      Replication = (ReplicationType)ft.Get("Replication", typeof(ReplicationType), replicationType);

      // Maps the stored content value to the relation name "lines".
      if (content == "Γραμμές") {
        Text = "lines";
      }

      // Children are always rebuilt as Element instances, whatever type was saved.
      Children.Clear();
      foreach (FastText child in ft.GetCollection("Elements")) {
        Element childElement = new Element();
        childElement.FromFastText(child);
        Children.Add(childElement);
      }
    }

    /// <summary>
    /// Splits the related list's items into pages of slots. Returns null when Text names no related
    /// list. Otherwise it returns at least one page, which is empty when the list has no slots.
    /// </summary>
    public List<Pagination.ReplicatedSlotsCollection> CalculatePrintingSlots(RuntimePaintParams paintParams) {
      IContentListProvider relation = paintParams.ContentProvider.GetRelatedList(Text);
      if (relation == null) {
        return null;
      }

      // How large this canvas is
      ReplicationStrategy strategy = ReplicationStrategy.CreateStrategy(replication, Size);

      // How much space should one item have to hold all children elements
      SizeF itemSize = CalculateChildrenSize(paintParams.Graphics, paintParams.UnitConverter, null);

      // Collect all pages of replications
      List<Pagination.ReplicatedSlotsCollection> pages = new List<Pagination.ReplicatedSlotsCollection>();
      Pagination.ReplicatedSlotsCollection page = new Pagination.ReplicatedSlotsCollection();
      for (int i = 0; i < relation.SlotCount; i++) {
        IContentProvider provider = relation.GetContentProvider(i);

        // If no data is present, use the minimal possible size for this replication
        SizeF size;
        if (provider == null) {
          // itemSize, measured with no provider, stands in for slots without data.
          size = itemSize;
        } else {
          size = CalculateChildrenSize(paintParams.Graphics, paintParams.UnitConverter, provider);
        }

        // Pagination. If the item cannot fit the available space, start a new page
        if (page.Count == 0) {
          // The first item on a page is placed without a fit check, so an item larger than the
          // canvas still gets a page of its own.
          page.Add(new Pagination.ReplicatedSlot(i, strategy.CurrentLocation, size));
          strategy.AdvanceCurrentLocation(size);
        } else {
          // When an item does not fit, one advance moves to the next row or column; if it still
          // does not fit, a new page starts at 0,0. The None, Vertical and Horizontal modes never
          // wrap, so for them a misfit always starts a new page.
          if (!strategy.AreaFits(size)) {
            strategy.AdvanceCurrentLocation(size);
            if (!strategy.AreaFits(size)) {
              // Start a new page
              pages.Add(page);
              page = new Pagination.ReplicatedSlotsCollection();
              strategy.ResetCurrentLocation();
            }
          }

          page.Add(new Pagination.ReplicatedSlot(i, strategy.CurrentLocation, size));
          strategy.AdvanceCurrentLocation(size);
        }
      }

      // Add the last page. If all items fit the first page, this will add the first page as well
      pages.Add(page);

      return pages;
    }

    /// <summary>
    /// Paints each slot's children at offset plus the slot location. Slots whose provider is null
    /// are left blank.
    /// </summary>
    public void PaintReplicationSlots(RuntimePaintParams paintParams, Pagination.ReplicatedSlotsCollection pageInfo, PointF offset) {
      IContentListProvider relation = paintParams.ContentProvider.GetRelatedList(Text);
      if (relation == null) {
        return;
      }

      // Normal paint, but wrap with new provider
      foreach (Pagination.ReplicatedSlot slot in pageInfo) {
        // Get the provider, paint this step
        IContentProvider provider = relation.GetContentProvider(slot.SlotNo);
        if (provider != null) {
          PointF paintLocation = new PointF(offset.X + slot.Location.X, offset.Y + slot.Location.Y);
          base.paintChildren(paintParams, provider, paintLocation);
        }
      }
    }
  }
}
