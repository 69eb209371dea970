using System.Collections.Generic;
using System.Drawing;

namespace EvriRio.PrintForms.Laser {
  /// <summary>The result of the pagination process.</summary>
  public class Pagination {
    /// <summary>
    /// One placement of a list item within a replicated canvas on a page.
    /// </summary>
    public class ReplicatedSlot {
      /// <summary>An slot can hold only one item from a list.</summary>
      public int SlotNo;

      /// <summary>Where this slot is located at the source drawing paper.</summary>
      public PointF Location;

      /// <summary>
      /// The size the item needs, measured with its data, or the empty-data size when its slot has
      /// no provider.
      /// </summary>
      public SizeF Size;

      /// <summary>Creates a new replicated slot.</summary>
      /// <param name="slotNo">The slot to receive data from the provider. -1 for none.</param>
      /// <param name="location">The location of this slot in the source drawing paper.</param>
      public ReplicatedSlot(int slotNo, PointF location, SizeF size) {
        SlotNo = slotNo;
        Location = location;
        Size = size;
      }
    }

    /// <summary>A collection of replicated slots.</summary>
    public class ReplicatedSlotsCollection : List<ReplicatedSlot> { }

    /// <summary>A prepared printing page.</summary>
    public class PreparedPage {
      /// <summary>All replications of any of the replicated relations in the canvas in this page.</summary>
      private Dictionary<string, ReplicatedSlotsCollection> replicationsPerRelation = new Dictionary<string, ReplicatedSlotsCollection>();

      /// <summary>All replications of any of the replicated relations in the canvas in this page.</summary>
      public Dictionary<string, ReplicatedSlotsCollection> ReplicationsPerRelation { get { return replicationsPerRelation; } }

      /// <summary>The printing plate number.</summary>
      public int PlateNo;

      /// <summary>The printing plate page number.</summary>
      public int PlatePageNo;
    }

    /// <summary>Creates an empty pagination.</summary>
    public Pagination() { }
    /// <summary>
    /// Pages in print order. Each page holds, per relation name, the slots painted on it.
    /// </summary>
    private List<PreparedPage> pages = new List<PreparedPage>();

    /// <summary>The prepared printing pages.</summary>
    public List<PreparedPage> Pages { get { return pages; } }
  }

}
