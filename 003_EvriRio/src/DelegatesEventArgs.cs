/*
 * Declares the enums, delegate signatures and interfaces that the EvriRio controls, forms, models,
 * reports and data loading share. It holds no logic and only fixes the contracts that controls and
 * forms raise or implement. Several content-assist and validation delegates take the text by ref
 * and return bool, so a single handler can rewrite the value and also report a result.
 */
using System;
using System.Windows.Forms;

namespace EvriRio {
    public enum QuarofenProgram { None, Em, Retail, Gl, Sx, Management, Kepyo, WebServer };

    public enum ButtonIcon { None, DropDown, Popup, Pencil, PencilWithText };

    public delegate void ShowModelListZoomHandler(IModel row, Form ownerForm);

    public enum ModelPropertyType { String, Integer, DateTime, Decimal, Bool, IModel, ModelList, Unknown };

    /// <summary>
    /// Tells how a control was left; grid after-edit, done-editing and exit-request signatures
    /// carry it.
    /// </summary>
    public enum QuarofenControlExitMode { Default, Up, Down, Cancel }

    public enum ModelFormState { Menuing, Inserting, Showing, ConvertViewing, ConvertEditing, Editing, DeleteViewing }

    public enum ReportOutputType { Screen, WindowsPrinter, DotMatrix, TextFile, ExcelFile, PdfFile, BinaryFile }
    public enum ReportQuestionType { String, Lookup, Select, Char, Date, Integer, Decimal, Subtitle, Gap }
    public enum FieldType { None, String, Numeric, Date, Blob }

    /// <summary>
    /// Numbering starts at 1, so values rise with severity from Verbose (1) to Error (5) and None
    /// (6). No member is 0, so default(LoggingLevel) is not a named level.
    /// </summary>
    public enum LoggingLevel { Verbose = 1, Debug, Info, Warning, Error, None };

    public enum BridgeChangeType { Inserted, Updated, Deleted };

    /// <summary>
    /// The handler can replace the content in place through the ref parameter.
    /// </summary>
    public delegate bool ContentAssistEventHandler(ref string content);
    /// <summary>
    /// The element, canvas and form variants take less and less context: the element handler gets
    /// form and canvas content, the canvas handler gets form content, and the form handler gets
    /// neither.
    /// </summary>
    public delegate bool ElementContentAssistEventHandler(Form ownerForm, ref string content, string formContent, string canvasContent);
    public delegate bool CanvasContentAssistEventHandler(Form ownerForm, ref string content, string formContent);
    public delegate bool FormContentAssistEventHandler(Form ownerForm, ref string content);
    public delegate void QuarofenButtonClickHandler(QuarofenButton sender, Form ownerForm);

    public delegate bool ModelFormProcessCommandKeyHandler(QuarofenForm sender, Keys keyData);
    public delegate void ModelFormReadEventHandler(QuarofenForm sender, Boolean canceled);
    public delegate void ModelFormEventHandler(QuarofenForm sender, Object args);
    public delegate void ModelFormButtonEventHandler(QuarofenForm sender, int button_number);

    /// <summary>
    /// boundObj is the object the control is bound to; the ref text lets a validator normalize the
    /// entry as it checks it.
    /// </summary>
    public delegate bool QuarofenTextBoxValidateHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm);
    public delegate bool QuarofenListBoxValidateHandler(QuarofenListBox sender, object boundObj, ref string text, Form ownerForm);
    public delegate bool QuarofenDropDownListValidateHandler(QuarofenDropDownList sender, object boundObj, ref string text, Form ownerForm);
    public delegate bool ModelCheckBoxValidateHandler(QuarofenCheckBox sender, object boundObj, ref string text, Form ownerForm);

    public delegate bool QuarofenGridHandler(QuarofenGrid sender, object rowModel, Form ownerForm);
    /// <summary>
    /// Besides the row, this handler receives whether editing was started by a typed character and
    /// which character it was.
    /// </summary>
    public delegate bool QuarofenGridBeforeEditHandler(QuarofenGrid sender, object rowModel, bool usingLetter, char specificLetter, Form ownerForm);
    public delegate bool QuarofenGridAfterEditHandler(QuarofenGrid sender, object rowModel, QuarofenControlExitMode exitMode, Form ownerForm);
    public delegate bool QuarofenGridAfterDeleteHandler(QuarofenGrid sender, Form ownerForm);
    public delegate bool QuarofenGridBeforeDeleteHandler(QuarofenGrid sender, Form ownerForm);
    public delegate void QuarofenGridColumnListChangedEventHandler(QuarofenGridColumnCollection sender);
    /// <summary>
    /// Reports whether editing was canceled and how the column was left, together with the row
    /// being edited.
    /// </summary>
    public delegate void QuarofenGridDoneEditingHandler(QuarofenGridColumn sender, bool canceled, QuarofenControlExitMode exitMode, object rowModel);
	
	/// <summary>
	/// Internal, so it is visible only inside this assembly.
	/// </summary>
	internal delegate void CalendarViewNavigateEventHandler(CalendarView sender, DateTime date, int hour);

    public delegate void RecordEventHandler(Record sender);

    /// <summary>
    /// A model is a property bag reached by name through the indexer. Its type metadata comes from
    /// GetPropertyType and its related lists from RelatedModelList. Listeners learn of
    /// single-attribute changes, clears and loads through the three events.
    /// </summary>
    public interface IModel {
        int PropertiesCount { get; }
        string[] GetPropertiesNames();
        bool PropertyExists(string varName);
        Type GetPropertyType(string varName);
        void Clear();
        object this[string varName] { get; set; }
        ModelList RelatedModelList(string varName);

        event ModelAttributeChangedEventHandler AttributeChanged;
        event ModelChangedEventHandler AfterClear;
        event ModelChangedEventHandler AfterLoad;
        void CopyFrom(IModel other);
    }

    public delegate void ModelAttributeChangedEventHandler(IModel sender, string attributeName);
    public delegate void ModelChangedEventHandler(IModel sender);
    public delegate void ModelListChangedEventHandler(ModelList sender);
    public delegate void ModelListItemPropertyChangedEventHandler(ModelList sender, int index, string propertyName);

    /// <summary>
    /// Bind attaches a control to a model, Unbind detaches it, and BoundModel exposes the current
    /// one.
    /// </summary>
    internal interface IBindingControl {
        object BoundModel { get; }
        void Bind(object model);
        void Unbind();
    }

    /// <summary>
    /// Controls raise ExitRequested with the direction they were left in, and ExitMode reports that
    /// direction afterwards.
    /// </summary>
    internal interface IExitRequestingModelControl {
        event ModelExitRequestingHandler ExitRequested;
        QuarofenControlExitMode ExitMode { get; }
    }

    public delegate void ModelExitRequestingHandler(Control sender, QuarofenControlExitMode exitMode);

    internal interface IValidatingModelControl {
        bool PerformValidate();
    }

    /// <summary>
    /// Output is built cell by cell, each cell taking a column width, until LineFinished closes the
    /// row. HeaderNeeded and FooterNeeded let listeners write page headers and footers, while
    /// Canceled and NotifyProgress tie a long report to a progress display.
    /// </summary>
    public interface IReportPaginator {
        void BeforeReport();
        void AfterReport();

        /// <summary>
        /// Write-only: the number of lines kept for the footer.
        /// </summary>
        int FooterLines { set; }
        event PaginatorHeaderEventHandler HeaderNeeded;
        event PaginatorFooterEventHandler FooterNeeded;

        int PageNo { get; }

        void AddEmptyCell(int width);
        /// <summary>
        /// Alignment defaults to left when omitted.
        /// </summary>
        void AddString(string what, int width, HorizontalAlignment alignment = HorizontalAlignment.Left);
        void AddDecimal(decimal what, int width, int decimals);
        void AddInteger(int what, int width);
        void AddDate(DateTime what, int width);

        void JustifiedLine(string leftAligned, string centered, string rightAligned);
        void SeparatorLine(bool doubleLine = false);

        /// <summary>
        /// The record linked to a finished line is optional and defaults to null.
        /// </summary>
        void LineFinished(Record associatedRecord = null);
        void PageFinished();
        void ReportFinished();

        bool Canceled { get; }
        void NotifyProgress(int percentage);
    }

    public delegate void PaginatorHeaderEventHandler(IReportPaginator sender);
    /// <summary>
    /// reportFinished tells the footer handler whether this is the last page's footer.
    /// </summary>
    public delegate void PaginatorFooterEventHandler(IReportPaginator sender, bool reportFinished);

    /// <summary>
    /// The percentage defaults to 0, so the caption can be reported without one.
    /// </summary>
    public delegate void ProgressHandler(string caption, int percentage = 0);

    /// <summary>
    /// Implementers fill themselves from an IDataReader; IDataReaderLoadableFactory combines
    /// creation and loading in one call.
    /// </summary>
    public interface IDataReaderLoadable {
        void LoadFromReader(System.Data.IDataReader reader);
    }

    public interface IObjectFactory {
        object Create();
    }

    public interface IDataReaderLoadableFactory {
        object CreateAndLoad(System.Data.IDataReader reader);
    }

}
