/*
 * Handles licensing and visual settings for the grid control. SetLicenseKey tests a key against
 * the static licenseContext and keeps it in the static defaultTextFormat. ValidateLicense later
 * applies that key and validates through LicenseManager. On the first call it may run an
 * interactive request, then it either marks the context licensed or throws. OnPaint walks the
 * visible rows from firstVisibleEnumerator top to bottom, draws the selected row last, and
 * overlays crossed lines for trial or expired contexts. Most appearance setters store a value and
 * repaint; some also push the change to the visible in-place editor.
 */
using System;
using System.Drawing;
using System.Text;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel.Design;
using RenbeTra.SmartPropertyGrid;
using PropertyGrid = RenbeTra.SmartPropertyGrid.PropertyGrid;

namespace App
{
    internal partial class PropertyGridControl :
        Control,
        IKeyboardHookHandler,
        IMouseHookHandler,
        IMessageHookHandler
    {
        /// <summary>
        /// A non-empty key is set on licenseContext only to test it: a rejected key clears both
        /// fields and throws, an accepted one stays in defaultTextFormat while the context key goes
        /// back to null. A null or empty key is stored without any test, so ValidateLicense then
        /// relies on a stored license.
        /// </summary>
        internal static void SetLicenseKey (string licenseKey)
        {
            defaultTextFormat = licenseKey;
            if (defaultTextFormat != null) {
                if (defaultTextFormat.Length > 0) {
                    licenseContext.LicenseKey = defaultTextFormat;
                    if (licenseContext.IsKeyRejected) {
                        defaultTextFormat = null;
                        licenseContext.LicenseKey = null;
                        throw new Exception(StringTable.GetString(822));
                    }
                    licenseContext.LicenseKey = null;
                }
            }
        }

        void ValidateLicense ()
        {
            // A kept key takes priority; with no key and no stored license the context is marked
            // unlicensed before validation runs.
            if (defaultTextFormat != null && defaultTextFormat.Length > 0) {
                licenseContext.LicenseKey = defaultTextFormat;
            }
            else if (!licenseContext.HasStoredLicense ()) {
                licenseContext.LicenseState = AppInfo.Unlicensed;
                licenseContext.LicenseMessage = StringTable.GetString(1042);
            }
            AssemblyRegistry.Register (typeof(PropertyGrid), licenseContext);
            // A ManagedLicense result replaces licenseContext with its Source; any other result,
            // including null from the as-cast, keeps the current context.
            ManagedLicense license = LicenseManager.Validate(typeof(PropertyGrid), propertyGrid) as ManagedLicense;
            if (license != null) {
                licenseContext = license.Source;
            }
            // A non-valid status overwrites the key with a string-table entry before the prompt
            // check below.
            if (licenseContext.ValidationStatus != LicenseValidationStatus.Valid) {
                licenseContext.LicenseKey = StringTable.GetString(1117);
            }
            // instanceCount grows on every call, so only the first call (count 1 after the
            // increment) can raise the request; later calls with a bad or trial license skip it
            // and still reach the licensed state at the end.
            instanceCount++;
            if (instanceCount < 2) {
                if ((licenseContext.ValidationStatus != LicenseValidationStatus.Valid) || licenseContext.IsTrial () || licenseContext.IsExpired) {
                    LicenseRequest request = new LicenseRequest (licenseContext);
                    request.UsageMode = LicenseUsageMode.Default;
                    request.Caption = StringTable.GetString(1423);
                    request.Message = StringTable.GetString(1468);
                    // previousKey shows whether the request changed the key. If it changed,
                    // registration and validation run again and a still-invalid status throws. If
                    // it did not change, a still-invalid status throws at once. A refused request
                    // throws before either check.
                    string previousKey =
                        licenseContext.LicenseKey;
                    if (!licenseContext.ProcessRequest(request)) {
                        // The message places the validation status's hash code between two
                        // string-table entries; the same text is built at each of the three
                        // throws.
                        throw new LicenseException(typeof(PropertyGrid), propertyGrid, StringTable.GetString(1557) + licenseContext.ValidationStatus.GetHashCode().ToString() + StringTable.GetString(1618));
                    }
                    if (!string.Equals (previousKey, licenseContext.LicenseKey)) {
                        AssemblyRegistry.Register (typeof(PropertyGrid), licenseContext);
                        license = LicenseManager.Validate(typeof(PropertyGrid), propertyGrid) as ManagedLicense;
                        if (license != null) {
                            licenseContext = license.Source;
                        }
                        if (licenseContext.ValidationStatus != LicenseValidationStatus.Valid) {
                            throw new LicenseException(typeof(PropertyGrid), propertyGrid, StringTable.GetString(1557) + licenseContext.ValidationStatus.GetHashCode().ToString() + StringTable.GetString(1618));
                        }
                    }
                    else if (licenseContext.ValidationStatus != LicenseValidationStatus.Valid) {
                        throw new LicenseException(typeof(PropertyGrid),
                            propertyGrid, StringTable.GetString(1557) + licenseContext.ValidationStatus.GetHashCode().ToString() + StringTable.GetString(1618));
                    }
                }
            }
            // Reached when validation is valid or the prompt was skipped, so the context always
            // leaves here marked licensed.
            licenseContext.LicenseState = AppInfo.Licensed;
            licenseContext.LicenseMessage = StringTable.GetString(1623);
        }

        /// <summary>
        /// The getter returns a clone, so a caller moving it does not shift the grid's first row.
        /// The setter builds a new enumerator from value.Node, so a null value throws. Scroll bars
        /// and repaint happen only once a window handle exists.
        /// </summary>
        public PropertyVisibleDeepEnumerator VisibleDeepEnumerator
        {
            get {
                return (PropertyVisibleDeepEnumerator)firstVisibleEnumerator.Clone ();
            }
            set {
                firstVisibleEnumerator = new PropertyVisibleDeepEnumerator (value.Node);
                if (IsHandleCreated) {
                    Rectangle b = ClientRectangle;
                    UpdateScrollBars (b.Width, b.Height);
                    Invalidate ();
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // paintIndex rises once per paint and is stamped on every property drawn in this pass.
            paintIndex++;
            Rectangle clientRect = ClientRectangle;
            CustomDraw.DrawGridBackground (e.Graphics, clientRect);
            Rectangle leftColumnRect = clientRect;
            leftColumnRect.Width = LabelWidth + 1;
            Rectangle clipRectangle = ClientRectangle;
            // Rows before firstVisibleStage sit above the top edge; for example firstVisibleStage
            // 3 with rowHeight 18 starts drawing at Y = -36.
            clipRectangle.Y = clipRectangle.Y - (firstVisibleStage - 1) * rowHeight;
            PropertyVisibleDeepEnumerator selectedEnumerator = null;
            Rectangle selectedArea = Rectangle.Empty;
            PropertyVisibleDeepEnumerator d = VisibleDeepEnumerator;
            // The loop ends at RightBound, when a row starts below the invalidated area, or when
            // the next row's top passes the client bottom. Row heights come from the DrawManager,
            // so rows may differ in height.
            while (d != d.RightBound) {
                Property p = d.Property;
                int height = propertyGrid.DrawManager.GetPropertyHeight(p);
                clipRectangle.Height = height;
                if (clipRectangle.Top > e.ClipRectangle.Bottom)
                    break;
                leftColumnRect.Y = clipRectangle.Y;
                leftColumnRect.Height = clipRectangle.Height;
                // The left column background is drawn for every row reached, even when the row
                // misses the invalidated area.
                CustomDraw.DrawLeftColumnBackground (e.Graphics, leftColumnRect, d);
                if (!Rectangle.Intersect (clipRectangle, e.ClipRectangle).IsEmpty) {
                    // The selected row is not drawn here: its enumerator and rectangle are kept
                    // and drawn after the loop, on top of its neighbours. If several rows are
                    // selected, only the last one found is kept.
                    if (p.Selected) {
                        selectedEnumerator = (PropertyVisibleDeepEnumerator)d.Clone ();
                        selectedArea = clipRectangle;
                    }
                    else {
                        p.Draw (e.Graphics, clipRectangle, d);
                        p.LastDrawnRect = clipRectangle;
                        p.LastPaintIndex = paintIndex;
                    }
                }
                clipRectangle.Offset (0, height);
                if (clipRectangle.Top > clientRect.Bottom) {
                    break;
                }
                d.MoveNext();
            }
            if (selectedEnumerator != null) {
                Property p = selectedEnumerator.Property;
                p.Draw (e.Graphics, selectedArea, selectedEnumerator);
                p.LastDrawnRect = selectedArea;
                p.LastPaintIndex = paintIndex;
            }
            // The overlay spans from the client's top-left corner, LabelWidth + ExtraWidth wide
            // and the full client height. The pen is disposed in finally, even if drawing throws.
            if (licenseContext.IsTrial () || licenseContext.IsExpired) {
                var p1 = new Pen (Color.LightGray, 2);
                try {
                    Rectangle rec = clientRect;
                    rec.Width = LabelWidth + ExtraWidth;
                    e.Graphics.DrawLine (p1, rec.Left, rec.Top, rec.Right, rec.Bottom);
                    e.Graphics.DrawLine (p1, rec.Right, rec.Top, rec.Left, rec.Bottom);
                }
                finally {
                    if (p1 != null)
                        ((IDisposable)p1).Dispose ();
                }
            }
            base.OnPaint (e);
        }

        public int LabelWidth
        {
            get { return labelWidth; }
            // The width is not checked. With an in-place control, the selected row's value
            // rectangle is recomputed and the control is moved through the property's feel.
            set {
                labelWidth = value;
                Invalidate ();
                if (inPlaceControl != null) {
                    Property p = SelectedEnumerator.Property;
                    Rectangle r = GetItemRect (SelectedEnumerator);
                    r = p.GetValueRect (r);
                    var f = p.Feel;
                    f.MoveControl (r, SelectedEnumerator);
                }
            }
        }

        public Color DefaultLineColor
        {
            get { return defaultLineColor; }
            set { defaultLineColor = value; Refresh (); }
        }

        public Color CaptionColor
        {
            get { return captionColor; }
            set { captionColor = value; Refresh (); }
        }

        public Color LineColor
        {
            get {
                // Color.Empty means unset, so setting it makes LineColor follow DefaultLineColor
                // again.
                if (lineColor == Color.Empty) {
                    return DefaultLineColor;
                }
                return lineColor;
            }
            set { lineColor = value; Refresh (); }
        }

        public Color TitleColor
        {
            get { return titleColor; }
            set { titleColor = value; Refresh (); }
        }

        /// <summary>
        /// Row height is the measured height of a string-table sample plus splitterWidth; for
        /// example 13 + 2 gives 15. CreateGraphics needs a window handle, and each non-null
        /// registered feel refreshes its font.
        /// </summary>
        void RecalculateRowHeight ()
        {
            using (var g = CreateGraphics ()) {
                Size size = Win32Calls.GetTextExtent (g, StringTable.GetString (1654), Font);
                rowHeight = size.Height + splitterWidth;
                foreach (PropertyFeel f in propertyGrid.RegisteredFeels.Values) {
                    if (f != null)
                        f.UpdateFont ();
                }
            }
            Invalidate ();
        }

        public int RowHeight
        {
            get { return rowHeight; }
        }

        public override Color BackColor
        {
            get { return base.BackColor; }
            set {
                base.BackColor = value;
                // Only a visible editor takes the new color; a hidden one keeps its old color.
                if (inPlaceControl != null) {
                    if (inPlaceControl.Visible)
                        inPlaceControl.BackColor = value;
                }
                Refresh ();
            }
        }

        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set {
                base.ForeColor = value;
                if (inPlaceControl != null) {
                    if (inPlaceControl.Visible)
                        inPlaceControl.ForeColor = value;
                }
                Refresh ();
            }
        }

        public Color CategoryBackColor
        {
            get { return categoryBackColor; }
            set { categoryBackColor = value; Refresh (); }
        }

        internal bool HasCategoryBackColor
        {
            // Color.Empty marks the category back color as unset.
            get { return categoryBackColor != Color.Empty; }
        }

        public Color EditorBackColor
        {
            get { return editorBackColor; }
            set {
                // This writes the same editor BackColor as the BackColor setter, so for a visible
                // editor whichever of the two was set last wins.
                editorBackColor = value;
                if (inPlaceControl != null) {
                    if (inPlaceControl.Visible)
                        inPlaceControl.BackColor = value;
                }
                Refresh ();
            }
        }

        internal bool HasEditorBackColor
        {
            get { return editorBackColor != Color.Empty; }
        }

        public Color SelectionBackColor
        {
            get { return selectionBackColor; }
            set { selectionBackColor = value; Refresh (); }
        }

        public Color SelectionForeColor
        {
            get { return selectionForeColor; }
            set { selectionForeColor = value; Refresh (); }
        }

        public bool AllowUserEdits
        {
            get { return allowUserEdits; }
            set { allowUserEdits = value; }
        }

        public RenbeTra.SmartPropertyGrid.PropertyGrid.HideCategoriesModes HideCategories
        {
            get { return hideCategoriesMode; }
            // Runs only on an actual change. It recomputes category visibility and resets the
            // first visible row to the top, which drops the scroll position; it does not repaint.
            set {
                if (hideCategoriesMode != value) {
                    hideCategoriesMode = value;
                    RefreshCategoryVisibility ();
                    firstVisibleEnumerator = propertyTree.GetVisibleEnumerator();
                    firstVisibleEnumerator.MoveFirst ();
                }
            }
        }

        internal bool HasSingleVisibleCategory
        {
            get {
                // Shown empty root categories are subtracted only when the HideEmptyRootCategories
                // flag is set. For example, 3 visible of which 2 are empty give 1, which returns true.
                int rootCategoryToHide = 0;
                PropertyEnumerator pd = categoryRoot.GetRootEnumerator().MoveFirst ();
                int visibleCatCount = 0;
                while (pd != pd.RightBound) {
                    if (pd.Property.Visible && (HideCategories & PropertyGrid.HideCategoriesModes.HideEmptyRootCategories) != 0 && !HasVisibleChildren (pd)) {
                        rootCategoryToHide++;
                    }
                    if (pd.Property.Visible) {
                        visibleCatCount++;
                    }
                    pd.MoveNext();
                }
                // Zero visible categories, or two or more after subtraction, give false.
                return visibleCatCount - rootCategoryToHide == 1;
            }
        }

        public override Font Font
        {
            get { return base.Font; }
            set {
                // base.Font is assigned only when the font differs, but the steps below always
                // run. A visible editor is hidden, the fonts and margins are updated, and the
                // editor is shown again for SelectedEnumerator so it uses the new size.
                if (Font != value) {
                    base.Font = value;
                }
                bool needUpdateSize = false;
                if (inPlaceControl != null) {
                    if (inPlaceControl.Visible) {
                        needUpdateSize = true;
                        HideInPlaceControl ();
                    }
                }
                UpdateEditorFont();
                if (needUpdateSize) {
                    ShowInPlaceControl(SelectedEnumerator);
                }
                RefreshLayout ();
            }
        }

        /// <summary>
        /// A temporary TextBox with the grid font is used to measure a margin. One message is sent
        /// to it, and the low word of a second message's reply, plus 2, becomes the global text
        /// margin. The result is raised to at least 5; for example a low word of 1 gives 3, which
        /// is stored as 5.
        /// </summary>
        void UpdateEditorFont ()
        {
            if (toolTipHost != null) {
                toolTipHost.Font = Font;
            }
            RecalculateRowHeight();
            using (TextBox tb = new TextBox ()) {
                tb.Font = Font;
                Win32Calls.SendMessage (tb.Handle, 211, (IntPtr)3, (IntPtr)Win32Calls.MakeLong (0xFFFF, 0xFFFF));
                propertyGrid.SetGlobalTextMargin (2 + Win32Calls.LoWord(Win32Calls.SendMessage (tb.Handle, 212, IntPtr.Zero, IntPtr.Zero)));
                if (propertyGrid.GlobalTextMargin < 5) {
                    propertyGrid.SetGlobalTextMargin (5);
                }
            }
        }

        bool HasVerticalScrollStyle ()
        {
            // True when bit 0x200000 is set in the value read at index -16 for this handle.
            return !((Win32Calls.GetWindowLong32(Handle, -16) & 0x200000) == 0);
        }

        protected override void OnHandleDestroyed (EventArgs e)
        {
            // The three hooks are turned off before base handling completes the handle's
            // destruction.
            messageHook.IsHooked = false;
            keyboardHook.IsHooked = false;
            mouseHook.IsHooked = false;
            base.OnHandleDestroyed(e);
        }
    }
}
