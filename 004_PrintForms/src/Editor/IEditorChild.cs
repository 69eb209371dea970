/*
 * Contract for editor children: form code, title, filename and content strings, plus a label
 * wizard call.
 */
namespace PrintForms.Editor {
	interface IEditorChild {
		string FormCode { get; set; }
		string FormTitle { get; set; }
		string FormFilename { get; set; }
		string FormContent { get; set; }
		void ShowLabelWizardIfApplicable();
	}
}
