/*
 * Commit handler receiving the edited printables plus the FastText list from before the changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using EvriRio;
using EvriRio.PrintForms.Laser;

namespace PrintForms.Editor {
	public delegate void EditorCommitChangesEventHandler(BindingList<Printable> printables, List<FastText> fastTextBeforeChanges);
}
