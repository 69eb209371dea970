/*
 * Carries the inputs of one paint pass, fixed at construction and exposed read-only. Element reads
 * DesignMode and UnitConverter, and Canvas uses ContentProvider to find related lists and
 * PreparedPage to find each relation's slots on this page.
 */
namespace EvriRio.PrintForms.Laser {
  public class RuntimePaintParams {
    private System.Drawing.Graphics graphics;
    private UnitConverter unitConverter;
    private bool designMode;
    private IContentProvider contentProvider;
    /// <summary>
    /// Canvas paints replications only for relations listed in this page's ReplicationsPerRelation.
    /// </summary>
    private Pagination.PreparedPage preparedPage;

    public RuntimePaintParams(System.Drawing.Graphics graphics, UnitConverter unitConverter, bool designMode, IContentProvider contentProvider, Pagination.PreparedPage preparedPage) {
      this.graphics = graphics;
      this.unitConverter = unitConverter;
      this.designMode = designMode;
      this.contentProvider = contentProvider;
      this.preparedPage = preparedPage;
    }

    public System.Drawing.Graphics Graphics {
      get { return graphics; }
    }

    public UnitConverter UnitConverter {
      get { return unitConverter; }
    }

    public bool DesignMode {
      get { return designMode; }
    }

    public IContentProvider ContentProvider {
      get { return contentProvider; }
    }

    public Pagination.PreparedPage PreparedPage {
      get { return preparedPage; }
    }
  }
}
