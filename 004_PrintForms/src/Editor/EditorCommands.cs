/*
 * Implements the editor's undoable actions as command objects, each applying its change in
 * Forwards and undoing it in Reverse. A command captures what it touched on its first Forwards, or
 * in its constructor, and keeps it in fields. A redo then replays against the same printables,
 * parents and positions instead of the current selection or clipboard. The commands change the
 * Children lists of printables, the form's selection and the form's plate list. They use FastText
 * round trips to copy printables or to snapshot their state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EvriRio;
using EvriRio.PrintForms.Laser;

namespace PrintForms.Editor;

/// <summary>
/// Base command whose Forwards and Reverse do nothing and which counts as undoable; the manager
/// only calls Reverse on a command that has already run Forwards.
/// </summary>
internal class EditorCommand
{
    protected LaserChildForm form;

    public EditorCommand(LaserChildForm form)
    {
        this.form = form;
    }

    public virtual bool Undoable => true;
    public virtual void Forwards() { }
    public virtual void Reverse() { }
}

//απλοί χειρισμοί ατόμων  CANVAS {Element, Element} Copy, Paste, Duplicate , SendToFront, SendTo, Delete
internal class EditorCopyCommand : EditorCommand
{
    public EditorCopyCommand(LaserChildForm clientForm) : base(clientForm)
    {
    }

    /// <summary>
    /// Copying leaves the document unchanged, so the manager never puts this command on the undo
    /// stack.
    /// </summary>
    public override bool Undoable => false;

    public override void Forwards()
    {
        // Each selected printable is written into its own FastText, and the collection is
        // serialized into one string that goes on the clipboard as both plain and Unicode text.
        var clones = new FastTextCollection();
        foreach (var ob in form.SelectedPrintables)
        {
            var fst = new FastText();
            ob.ToFastText(fst);
            clones.Add(fst);
        }
        var pass  = clones.Serialize();
        var data = new DataObject();
        data.SetData(DataFormats.StringFormat, pass);
        data.SetData(DataFormats.UnicodeText, pass);
        // Passing true asks Windows to keep the data on the clipboard after the application exits.
        Clipboard.SetDataObject(data,true);
    }
}

internal class EditorPasteCommand : EditorCommand
{
    private int plateNo;
    private List<Printable> inserted;
    /// <summary>
    /// Filled only at the end of the first run, in the same order as inserted; a non-empty list
    /// marks a later run as a redo.
    /// </summary>
    private List<Printable> parents = new List<Printable>();

    public EditorPasteCommand( LaserChildForm clientForm, int plateNo ) : base(clientForm)
    {
        this.plateNo = plateNo;
        inserted = new List<Printable>();
    }

    public override void Forwards()
    {
        // Redo puts back what the first paste inserted, on the same parents; the clipboard and the
        // selection may have changed since.
        if (parents.Count > 0)
        {
            for (var i = 0; i < inserted.Count; i++)
                parents[i].Children.Add(inserted[i]);
            return;
        }
        // Only string data is handled, parsed as a FastTextCollection; if parsing or inserting
        // throws, the catch ends the paste without a message.
        var iData = Clipboard.GetDataObject();
        if (iData.GetDataPresent(typeof(String)))
        {
            try
            {
                var data = (String)iData.GetData(typeof(String));
                var fastTextCollection = new FastTextCollection();
                fastTextCollection.Unserialize(data);
                // plateNo indexes the form's plates; pasted canvases go straight onto that plate.
                var plate = (Plate)form.PrintForm.Plates[plateNo];
                foreach (FastText fst in fastTextCollection)
                {
                    // An entry with an "Elements" key is treated as a canvas; any other entry is
                    // an element and needs a target canvas.
                    if (fst.ContainsKey("Elements"))
                    {
                        var canvas = new Canvas();
                        canvas.FromFastText(fst);
                        inserted.Add(canvas);
                        plate.Children.Add(canvas);
                    }
                    else
                    {
                        //ειδάλλως είναι στοιχείο.
                        var ob = new Element();
                        ob.FromFastText(fst);
                        // The target canvas is the first selected printable if it is a canvas,
                        // otherwise the parent of the first selected element; the selection is not
                        // changed until the loop ends.
                        if ((form.SelectedPrintables.Count > 0) && (form.SelectedPrintables[0] is Canvas c))
                        {
                            inserted.Add(ob);
                            c.Children.Add(ob);
                        }
                        else if ((form.SelectedPrintables.Count > 0) && (form.SelectedPrintables[0] is Element e))
                        {
                            inserted.Add(ob);
                            ((Canvas)e.Parent).Children.Add(ob);
                        }

                        else
                        {
                            Quest.Inform("Πρέπει να επιλέξετε τον καμβά που θέλετε να επικολληθούν τα αντικείμενα", form);
                            // Remaining entries are skipped, but entries already inserted stay in
                            // place and are selected below.
                            break;
                        }
                    }
                }

                // Example: pasting a canvas and an element while canvas C is selected gives
                // inserted [canvas, element] and parents [plate, C], so a redo re-adds each to the
                // same parent.
                form.SelectedPrintables.Clear();
                foreach (var p in inserted)
                {
                    form.SelectedPrintables.Add(p);
                    parents.Add(p.Parent);
                }
            }
            catch
            {
            }
        }
    }

    public override void Reverse()
    {
        // Items are removed from whatever parent they now have; an item with no parent is skipped.
        // The stored parents list is what a redo uses.
        foreach (var ob in inserted)
        {
            if (ob.Parent != null)
                ob.Parent.Children.Remove(ob);
        }
    }
}

internal class EditorDuplicateCommand : EditorCommand
{
    private List<Printable> inserted;
    private List<Printable> parents = new List<Printable>();

    public EditorDuplicateCommand(LaserChildForm clientForm) : base(clientForm)
    {
        inserted = new List<Printable>();
    }

    public override void Forwards()
    {
        // Redo puts the copies of the first run back on their parents; the selection then holds the
        // detached copies themselves.
        if (parents.Count > 0)
        {
            for (var i = 0; i < inserted.Count; i++)
                parents[i].Children.Add(inserted[i]);
            return;
        }
        // Each selected canvas or element is cloned by a ToFastText and FromFastText round trip;
        // printables of any other kind are skipped.
        foreach (var selected in form.SelectedPrintables)
        {
            Printable p = null;
            if (selected is Canvas)
                p = new Canvas();
            else if (selected is Element)
                p = new Element();
            else continue;



            var fst = new FastText();
            selected.ToFastText(fst);
            p.FromFastText(fst);
            // The copy is offset by one grid step right and down: with GridSize 5, a copy of an
            // item at (10, 20) lands at (15, 25).
            p.Left += form.GridSize;
            p.Top += form.GridSize;
            inserted.Add(p);
            parents.Add(selected.Parent);
            selected.Parent.Children.Add(p);
        }

        // The copies become the selection, so duplicating again copies the copies and shifts them
        // one more step.
        form.SelectedPrintables.Clear();
        foreach (var p in inserted)
            form.SelectedPrintables.Add(p);
    }

    public override void Reverse()
    {
        foreach (var p in inserted)
        {
            // Each copy is removed through its current Parent.
            p.Parent.Children.Remove(p);
        }
    }
}

internal class EditorSendToCommand : EditorCommand
{
    /// <summary>
    /// True appends the moved items to the end of their parent's Children; false inserts them at
    /// index 0.
    /// </summary>
    private bool front;
    private List<int> parentIndexes;
    private List<Printable> parents;
    private List<Printable> selected;

    public EditorSendToCommand(LaserChildForm clientForm, bool front) : base(clientForm)
    {
        this.front = front;
        selected = new List<Printable>();
        parents = new List<Printable>();
        parentIndexes = new List<int>();
    }

    public override void Forwards()
    {
        // Redo moves again what the first run moved; the selection may have changed since.
        if (this.selected.Count == 0)
            foreach (var selected in form.SelectedPrintables)
                this.selected.Add(selected);
        // Parents and indexes are read again on every run, because positions may have changed
        // since the last one.
        parents.Clear();
        parentIndexes.Clear();

        // All items are removed before any is re-added, so each index is taken after earlier
        // selected siblings are gone. Example: children [A,B,C,D], selected [B,D], front: B at 1
        // gives [A,C,D], D at 2 gives [A,C], then re-adding gives [A,C,B,D].
        foreach (var p in this.selected)
        {
            var idx = p.Parent.Children.IndexOf(p);
            parents.Add(p.Parent);
            parentIndexes.Add(idx);
            p.Parent.Children.RemoveAt(idx);
        }

        for (var i = 0; i < this.selected.Count; i++)
        {
            if (front)
                parents[i].Children.Add(this.selected[i]);
            else
                parents[i].Children.Insert(0, this.selected[i]);
        }
    }

    public override void Reverse()
    {
        // First takes the moved items off the end, or off the start, one per selected item.
        for (var i = 0; i < selected.Count; i++)
            if (front)
                parents[i].Children.RemoveAt(parents[i].Children.Count - 1);
            else
                parents[i].Children.RemoveAt(0);
        // Reinserting in reverse order makes each stored index point into the list as it was when
        // that item was removed. Continuing the example: [A,C] gets D at 2, then B at 1, giving
        // [A,B,C,D].
        for (var i = selected.Count - 1; i >= 0; i--)
        {
            var parent    = parents[i];
            var idx       = parentIndexes[i];
            var printable = selected[i];
            parent.Children.Insert(idx, printable);

        }
    }
}

internal class EditorDeleteSelectionsCommand : EditorCommand
{
    private List<Printable> parents;
    private List<int> parentIndexes;
    private List<Printable> selected;

    public EditorDeleteSelectionsCommand(LaserChildForm clientForm) : base(clientForm)
    {
        selected = new List<Printable>();
        parents = new List<Printable>();
        parentIndexes = new List<int>();
    }

    public override void Forwards()
    {
        // Redo removes again what the first run removed: the selection was emptied after it.
        if (selected.Count > 0)
        {
            // Stored indexes were taken after earlier removals, so removing in the same order hits
            // the same items.
            for (var i = 0; i < selected.Count; i++)
                parents[i].Children.RemoveAt(parentIndexes[i]);
            return;
        }
        // Example: children [A,B,C], deleting [A,C]: A at 0 leaves [B,C], then C at 1 leaves [B].
        foreach (var selected in form.SelectedPrintables)
        {
            this.selected.Add(selected);
            var idx = selected.Parent.Children.IndexOf(selected);
            parents.Add(selected.Parent);
            parentIndexes.Add(idx);
            selected.Parent.Children.RemoveAt(idx);
        }
    }

    public override void Reverse()
    {
        // Reverse order rebuilds the list step by step: in the example, C goes back at 1 to give
        // [B,C], then A at 0 to give [A,B,C].
        for (var i = selected.Count - 1; i >= 0; i--)
        {
            var parent    = parents[i];
            var idx       = parentIndexes[i];
            var printable = selected[i];
            parent.Children.Insert(idx, printable);
        }
    }
}

//Αυτό χρησιμοποιείται για το drag'n'drop των προς εισαγωγή.
internal class EditorInsertItemCommand : EditorCommand
{
    private Printable item;
    private Printable parent;

    public EditorInsertItemCommand( LaserChildForm clientForm, Printable item, Printable parent ) : base(clientForm)
    {
        this.item   = item;
        this.parent = parent;
    }

    public override void Forwards()
    {
        // Without a parent there is no Children list to add the item to.
        if (parent == null)
            throw new Exception("Inserting items need to know parent item");
        parent.Children.Add(item);
        // The inserted item becomes the only selection.
        form.SelectOne(item);
    }

    public override void Reverse()
    {
        parent.Children.Remove(item);
    }
}

internal class EditorAnchorBoundsCommand : EditorCommand
{
    private List<RectangleF> finalBounds;
    private List<RectangleF> originalBounds;
    private List<Printable> printables;

    public EditorAnchorBoundsCommand( LaserChildForm clientForm, IList<Printable> printables,
        IList<RectangleF> originalBounds) : base(clientForm)
    {
        this.printables = new List<Printable>();
        this.printables.AddRange(printables);
        this.originalBounds = new List<RectangleF>();
        this.originalBounds.AddRange(originalBounds);
        // Final bounds are read when the command is built, so it must be created after the move or
        // resize has been applied; the first Execute then reapplies the same bounds. Original
        // bounds must match printables by index.
        finalBounds = new List<RectangleF>();
        foreach (var ob in printables)
            finalBounds.Add(ob.Bounds);
    }

    public override void Forwards()
    {
        for (var i = 0; i < printables.Count; i++)
            printables[i].Bounds = finalBounds[i];
    }

    public override void Reverse()
    {
        for (var i = 0; i < printables.Count; i++)
            printables[i].Bounds = originalBounds[i];
    }
}

internal class EditorAddDelPlateCommand : EditorCommand
{
    private bool add;
    private int oldIndex;
    private Plate page;

    public EditorAddDelPlateCommand( LaserChildForm clientForm, bool add, Plate page ) : base(clientForm)
    {
        this.add = add;
        this.page = page;
    }

    public override void Forwards()
    {
        if (add)
            form.PrintForm.Plates.Add(page);
        else
        {
            // The position is stored so Reverse can put the plate back where it was; an added
            // plate goes at the end and is removed by reference.
            oldIndex = form.PrintForm.Plates.IndexOf(page);
            form.PrintForm.Plates.RemoveAt(oldIndex);
        }
    }

    public override void Reverse()
    {
        if (add)
            form.PrintForm.Plates.Remove(page);
        else
            form.PrintForm.Plates.Insert(oldIndex, page);
    }
}

internal class EditorCommitChangesCommand : EditorCommand
{
    private BindingList<Printable> printables;
    private List<FastText> snapshotBeforeChanges;
    private List<FastText> snapshotAfterChanges;

    public EditorCommitChangesCommand( LaserChildForm clientForm, BindingList<Printable> printables, List<FastText> snapshotBeforeChanges )
        : base(clientForm)
    {
        // The printables are copied into a new list, so later changes to the caller's list do not
        // change what this command restores.
        this.printables = new BindingList<Printable>();
        foreach (var p in printables)
            this.printables.Add(p);
        this.snapshotBeforeChanges = new List<FastText>();
        this.snapshotBeforeChanges.AddRange(snapshotBeforeChanges);
        // The after-snapshot is taken at construction, so the edits must already be applied; the
        // caller's before-snapshots must match printables by index.
        snapshotAfterChanges = new List<FastText>();
        foreach (var p in printables)
        {
            var snap = new FastText();
            p.ToFastText(snap);
            snapshotAfterChanges.Add(snap);
        }
    }

    public override void Forwards()
    {
        for (var i = 0; i < printables.Count; i++)
            printables[i].FromFastText(snapshotAfterChanges[i]);
    }

    public override void Reverse()
    {
        for (var i = 0; i < printables.Count; i++)
            printables[i].FromFastText(snapshotBeforeChanges[i]);
    }
}
