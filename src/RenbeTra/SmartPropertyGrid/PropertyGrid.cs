using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using App;

namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// The property grid a host puts on a form. It holds the inner grid control, which draws and
	/// edits the rows, and the comments area below it; the inner control is reached only through
	/// this class.
	/// </summary>
	[LicenseProvider(typeof(App.AssemblyRegistry))]
	public class PropertyGrid : ContainerControl
	{
		#region Enums
		public enum DisplayModes { Tree = 0, Flat, FlatSorted, FlatCustomSort }

		public enum DisableModes { None, Simple, Full, NoPropertySelection, NoValueSelection }

		public enum ToolTipModes { None, ToolTipsOnTruncatedText }

		public enum ReadOnlyVisuals { Disabled, ReadOnlyFeel }

		public enum NavigationKeyModes { ArrowKeys, TabKey }

		[Flags]
		public enum TabKeyNavigationModes { None = 0, TabKeyWithAutoFocus = 1, TabKeyStaySelectedOnChange = 2 }

		[Flags]
		public enum HideCategoriesModes { None = 0, HideEmptyRootCategories = 1 }

		[Flags]
		public enum PropertyStateFlags { None = 0, Colors = 1, Fonts = 2, Icons = 4, HeightMultiplier = 8, Tags = 16, All = 31 }

		public enum ValueNotValidBehaviorModes { IgnoreAndRestore, KeepFocus }

		[Flags]
		public enum EllipsisModes { None = 0, EllipsisOnLabels = 1, EllipsisOnValues = 2 }

		public enum ImageSources { None, ImageList }

		public enum MultiSelectModes { None }

		public enum HitTests { None, Label, Glyph, Value, Splitter, Comments }
		#endregion

		#region Feels
		public const string FeelNone = "none";
		public const string FeelEdit = "edit";
		public const string FeelEditPassword = "password";
		public const string FeelMaskedEdit = "maskededit";
		public const string FeelFontButton = "fontbutton";
		public const string FeelCheckbox = "checkbox";

		private Hashtable registeredFeels = new Hashtable();

		/// <summary>
		/// One instance of each feel, keyed by the names used with PropertyFeelAttribute.
		/// </summary>
		public Hashtable RegisteredFeels { get { return registeredFeels; } }

		/// <summary>
		/// Type of the text box the text feels build, a PropInPlaceTextbox whose constructor takes
		/// the password flag; null (the default) builds PropInPlaceTextbox itself.
		/// </summary>
		public Type PropInPlaceTextBoxType { get; set; }
		#endregion

		#region Constructor
		public PropertyGrid()
		{
			// The feels come first: the inner grid asks them to update their font while it is built.
			registeredFeels[FeelNone] = PropertyFeel.Empty;
			registeredFeels[FeelEdit] = new PasswordPropertyFeel(this, false);
			registeredFeels[FeelEditPassword] = new PasswordPropertyFeel(this, true);
			registeredFeels[FeelMaskedEdit] = new PropertyMaskedEditFeel(this);
			registeredFeels[FeelFontButton] = new FontPropertyFeel(this);
			registeredFeels[FeelCheckbox] = new PropertyCheckboxFeel(this);

			internalGrid = new PropertyGridControl(this);
			InternalGrid.CustomDraw = new CustomDrawManager();
			Controls.Add(InternalGrid);
			// Measures the row height and the text margin for the current font.
			InternalGrid.Font = Font;
		}
		#endregion

		#region Statics
		/// <summary>
		/// Private description cache of MemberDescriptor, cleared before a description is read so
		/// the comment is read afresh; null where the runtime has no such field.
		/// </summary>
		internal static readonly FieldInfo DescriptionCacheField = typeof(MemberDescriptor).GetField("description", BindingFlags.Instance | BindingFlags.NonPublic);

		public static bool HooksDisabled;

		public static CheckboxAndRadioButtonClickModes CheckboxAndRadioButtonClickMode = CheckboxAndRadioButtonClickModes.ButtonAndString;

		/// <summary>
		/// Category of the properties that have none.
		/// </summary>
		public static string MiscCategoryName = StringTable.GetString(2200);

		public static void SetLicenseKey(string licenseKey) { PropertyGridControl.SetLicenseKey(licenseKey); }

		public static void RegisterAssemblyResources(Assembly assembly) { PropertyGridControl.RegisterAssemblyResources(assembly); }
		#endregion

		#region Inner grid
		private PropertyGridControl internalGrid;

		internal PropertyGridControl InternalGrid { get { return internalGrid; } }

		public CustomDrawManager DrawManager { get { return InternalGrid.CustomDraw; } }

		public CustomDrawManager CustomDraw { get { return InternalGrid.CustomDraw; } set { InternalGrid.CustomDraw = value; } }

		public Control InPlaceControl { get { return InternalGrid.EditorControl; } }

		/// <summary>
		/// The control of the grid that has the focus, or the inner grid.
		/// </summary>
		public Control FocusedControl { get { return ActiveControl ?? InternalGrid; } }

		public int BasicPropertyHeight { get { return InternalGrid.RowHeight; } }

		public int PropertyVerticalMargin { get { return InternalGrid.SplitterWidth; } set { InternalGrid.SplitterWidth = value; } }

		private int globalTextMargin;

		public int GlobalTextMargin { get { return globalTextMargin; } }

		internal void SetGlobalTextMargin(int margin)
		{
			globalTextMargin = margin;
		}

		public double SplitRatio { get { return InternalGrid.SplitRatio; } set { InternalGrid.SplitRatio = value; } }
		public int LabelWidth { get { return InternalGrid.LabelWidth; } set { InternalGrid.LabelWidth = value; } }
		public DisplayModes DisplayMode { get { return InternalGrid.DisplayMode; } set { InternalGrid.DisplayMode = value; } }
		public DisableModes DisableMode { get { return InternalGrid.DisableMode; } set { InternalGrid.DisableMode = value; } }
		public bool AllowSelectWhenDisabled { get { return InternalGrid.AllowSelectWhenDisabled; } set { InternalGrid.AllowSelectWhenDisabled = value; } }
		public ToolTipModes ToolTipMode { get { return InternalGrid.ToolTipMode; } set { InternalGrid.ToolTipMode = value; } }
		public ReadOnlyVisuals ReadOnlyVisual { get { return InternalGrid.ReadOnlyVisual; } set { InternalGrid.ReadOnlyVisual = value; } }
		public IComparer SortComparer { get { return InternalGrid.SortComparer; } set { InternalGrid.SortComparer = value; } }
		public HideCategoriesModes HideCategories { get { return InternalGrid.HideCategories; } set { InternalGrid.HideCategories = value; } }
		public ImageList Images { get { return InternalGrid.Images; } set { InternalGrid.Images = value; } }
		public Color DefaultLineColor { get { return InternalGrid.DefaultLineColor; } set { InternalGrid.DefaultLineColor = value; } }
		public Color LineColor { get { return InternalGrid.LineColor; } set { InternalGrid.LineColor = value; } }
		public Color CaptionColor { get { return InternalGrid.CaptionColor; } set { InternalGrid.CaptionColor = value; } }
		public Color TitleColor { get { return InternalGrid.TitleColor; } set { InternalGrid.TitleColor = value; } }
		public Color CategoryBackColor { get { return InternalGrid.CategoryBackColor; } set { InternalGrid.CategoryBackColor = value; } }
		public Color EditorBackColor { get { return InternalGrid.EditorBackColor; } set { InternalGrid.EditorBackColor = value; } }
		public Color SelectionBackColor { get { return InternalGrid.SelectionBackColor; } set { InternalGrid.SelectionBackColor = value; } }
		public Color SelectionForeColor { get { return InternalGrid.SelectionForeColor; } set { InternalGrid.SelectionForeColor = value; } }
		public int SplitterWidth { get { return InternalGrid.SplitterWidth; } set { InternalGrid.SplitterWidth = value; } }
		public int ExtraWidth { get { return InternalGrid.ExtraWidth; } }
		public int RightPaneWidth { get { return InternalGrid.RightPaneWidth; } }
		public bool ShowToolbar { get { return InternalGrid.ShowToolbar; } set { InternalGrid.ShowToolbar = value; } }
		public MultiSelectModes MultiSelect { get { return InternalGrid.MultiSelect; } set { InternalGrid.MultiSelect = value; } }
		public bool AllowUserEdits { get { return InternalGrid.AllowUserEdits; } set { InternalGrid.AllowUserEdits = value; } }
		public PropertyEnumerator CurrentEnumerator { get { return InternalGrid.CurrentEnumerator; } set { InternalGrid.CurrentEnumerator = value; } }

		/// <summary>
		/// First property of the grid, and the position after the last one.
		/// </summary>
		public PropertyEnumerator FirstEnumerator { get { return InternalGrid.FirstEnumerator; } }
		public PropertyEnumerator EndEnumerator { get { return InternalGrid.EndEnumerator; } }
		#endregion

		#region Building by hand
		public PropertyEnumerator CreateRootCategory(PropertyEnumerator beforeEnumerator, int id, string label) { return InternalGrid.CreateRootCategory(beforeEnumerator, id, label); }
		public PropertyEnumerator AddSubCategory(PropertyEnumerator targetEnum, int id, string name) { return InternalGrid.AddSubCategory(targetEnum, id, name); }
		public PropertyEnumerator AddSubCategory2(PropertyEnumerator parentEnum, int id, string name) { return InternalGrid.AddSubCategory2(parentEnum, id, name); }
		public PropertyEnumerator AddIndirectProperty(PropertyEnumerator parentEnum, int id, string label, object target, PropertyDescriptor descriptor, string comment, Attribute[] attributes) { return InternalGrid.AddIndirectProperty(parentEnum, id, label, target, descriptor, comment, attributes); }
		public PropertyEnumerator AddIndirectPropertyUnder(PropertyEnumerator beforeEnum, int id, string label, object target, PropertyDescriptor descriptor, string comment, Attribute[] attributes) { return InternalGrid.AddIndirectPropertyUnder(beforeEnum, id, label, target, descriptor, comment, attributes); }
		public PropertyEnumerator AddManagedProperty(PropertyEnumerator targetEnum, int id, string displayName, Type valueType, object value, string comment, Attribute[] attributes) { return InternalGrid.AddManagedProperty(targetEnum, id, displayName, valueType, value, comment, attributes); }
		public PropertyEnumerator AddManagedProperty2(PropertyEnumerator parentEnum, int id, string displayName, Type valueType, object value, string comment, params Attribute[] attributes) { return InternalGrid.AddManagedProperty2(parentEnum, id, displayName, valueType, value, comment, attributes); }
		public PropertyEnumerator AddHyperLink(PropertyEnumerator parentEnum, int id, string displayName, string comment) { return InternalGrid.AddHyperLink(parentEnum, id, displayName, comment); }
		public PropertyEnumerator AddHyperLink2(PropertyEnumerator targetEnum, int id, string displayName, string comment) { return InternalGrid.AddHyperLink2(targetEnum, id, displayName, comment); }
		public void AddTargetInstance2(PropertyEnumerator propEnum, object targetInstance, string memberName) { InternalGrid.AddTargetInstance2(propEnum, targetInstance, memberName); }
		#endregion

		#region Rows
		public void SelectProperty(PropertyEnumerator propEnum, bool selectAll = false) { InternalGrid.SelectProperty(propEnum, selectAll); }
		public void ExpandProperty(PropertyEnumerator propEnum, bool expand) { InternalGrid.ExpandProperty(propEnum, expand); }
		public void ShowProperty(PropertyEnumerator propEnum, bool show) { InternalGrid.ShowProperty(propEnum, show); }
		public bool DrawImage(int imageIndex, Graphics graphics, int x, int y) { return InternalGrid.DrawImage(imageIndex, graphics, x, y); }
		public bool HasVisibleChildren(PropertyEnumerator propEnum) { return InternalGrid.HasVisibleChildren(propEnum); }
		public int GetPropertyOffset(PropertyEnumerator propEnum) { return InternalGrid.GetPropertyOffset(propEnum); }
		public void ShowInPlaceControl(PropertyEnumerator propEnum) { InternalGrid.ShowInPlaceControl(propEnum); }
		public void ShowInPlaceControl(PropertyEnumerator propEnum, Point mouseDownPoint) { InternalGrid.ShowInPlaceControl(propEnum, mouseDownPoint); }
		public void HideInPlaceControl() { InternalGrid.HideInPlaceControl(); }
		public void FocusInPlaceEditor() { InternalGrid.FocusInPlaceEditor(); }
		public void SelectAllInPlaceText() { InternalGrid.SelectAllInPlaceText(); }

		/// <summary>
		/// Selects the next visible row that has a value, after the selected one.
		/// </summary>
		public void SelectNextProperty()
		{
			PropertyEnumerator e = (PropertyEnumerator)InternalGrid.SelectedEnumerator.Clone();
			if (e == e.RightBound)
				return;
			do
				e.MoveNext();
			while (e != e.RightBound && e.Property.Value == null);
			if (e != e.RightBound)
				InternalGrid.SelectProperty(e, true);
		}

		/// <summary>
		/// Hash of a row made from its id and the names of the row and its parents, so the same
		/// row of a rebuilt grid gets the same hash.
		/// </summary>
		public int GetPropertyHashCode(PropertyEnumerator propEnum)
		{
			int hash = propEnum.Property.Id;
			unchecked
			{
				for (PropertyEnumerator e = propEnum; e.Property != null; e = e.Parent)
					hash = hash * 31 + (e.Property.Name ?? "").GetHashCode();
			}
			return hash;
		}
		#endregion

		#region States
		public PropertiesStates CaptureState(PropertyEnumerator propEnum, PropertyStateFlags flags) { return (PropertiesStates)InternalGrid.CaptureState(propEnum, flags); }

		/// <summary>
		/// Restores every row from propEnum on (walked as CaptureState walked it) and scrolls the
		/// row that was at the top back there.
		/// </summary>
		public void RestoreState(PropertyEnumerator propEnum, PropertiesStates states)
		{
			PropertyEnumerator top = null;
			BeginUpdate();
			try
			{
				for (PropertyEnumerator e = (PropertyEnumerator)propEnum.Clone(); e != e.RightBound; e.MoveNext())
				{
					bool isTop;
					InternalGrid.RestoreState(e, states, out isTop);
					if (isTop)
						top = (PropertyEnumerator)e.Clone();
				}
				if (top != null && PropertyGridControl.IsRowVisible(top))
					InternalGrid.VisibleDeepEnumerator = top.GetVisibleDeepEnumerator();
			}
			finally
			{
				EndUpdate();
			}
		}
		#endregion

		#region Behaviour
		public bool LazyLoading { get; set; }

		private bool showDefaultValues;
		public bool ShowDefaultValues
		{
			get { return showDefaultValues; }
			set { showDefaultValues = value; InternalGrid.Invalidate(); }
		}

		private EllipsisModes ellipsisMode;
		public EllipsisModes EllipsisMode
		{
			get { return ellipsisMode; }
			set { ellipsisMode = value; InternalGrid.Invalidate(); }
		}

		public NavigationKeyModes NavigationKeyMode { get; set; }

		public TabKeyNavigationModes TabKeyNavigationMode { get; set; }

		public ValueNotValidBehaviorModes ValueNotValidBehaviorMode { get; set; }

		internal bool ClickThroughInProgress { get; set; }

		private bool insideRefreshProperties;
		internal bool IsInsideRefreshProperties { get { return insideRefreshProperties; } }

		private int commitDepth;
		/// <summary>
		/// True while a commit runs inside another commit.
		/// </summary>
		internal bool IsInsideCommitChangesRecursion { get { return commitDepth > 1; } }

		private int updateCount;

		/// <summary>
		/// Stops the inner grid from redrawing until the matching EndUpdate.
		/// </summary>
		public void BeginUpdate()
		{
			if (updateCount++ == 0 && InternalGrid.IsHandleCreated)
				Win32Calls.SendMessage(InternalGrid.Handle, 11, IntPtr.Zero, IntPtr.Zero);
		}

		public void EndUpdate()
		{
			if (updateCount == 0 || --updateCount > 0)
				return;
			if (InternalGrid.IsHandleCreated)
				Win32Calls.SendMessage(InternalGrid.Handle, 11, (IntPtr)1, IntPtr.Zero);
			InternalGrid.Invalidate();
			Invalidate();
		}

		/// <summary>
		/// Mirrors a rectangle horizontally within the given width when the grid is right to left.
		/// </summary>
		public Rectangle TransformRectIfRTL(Rectangle rect, int clientWidth)
		{
			if (RightToLeft == RightToLeft.Yes)
				rect.X = clientWidth - rect.Right;
			return rect;
		}

		public Rectangle TransformRectIfRTL(Rectangle rect) { return TransformRectIfRTL(rect, InternalGrid.ClientSize.Width); }

		public Rectangle TransformRectIfRTL(int x, int y, int width, int height, int clientWidth) { return TransformRectIfRTL(new Rectangle(x, y, width, height), clientWidth); }
		#endregion

		#region Selected objects
		private object[] selectedObjects;
		private bool filling;

		public event EventHandler<SelectedObjectChangedEventArgs> SelectedObjectChanged;

		public object SelectedObject
		{
			get { return selectedObjects != null && selectedObjects.Length > 0 ? selectedObjects[0] : null; }
			set { SelectedObjects = value == null ? null : new object[] { value }; }
		}

		/// <summary>
		/// The objects shown; with several, only the properties they all have (same name and type).
		/// </summary>
		public object[] SelectedObjects
		{
			get { return selectedObjects == null ? new object[0] : (object[])selectedObjects.Clone(); }
			set
			{
				object[] previous = selectedObjects;
				selectedObjects = null;
				if (value != null)
				{
					ArrayList targets = new ArrayList();
					foreach (object o in value)
						if (o != null)
							targets.Add(o);
					selectedObjects = targets.ToArray();
				}
				FillFromSelectedObjects();
				OnSelectedObjectChanged(new SelectedObjectChangedEventArgs(previous));
			}
		}

		protected virtual void OnSelectedObjectChanged(SelectedObjectChangedEventArgs e)
		{
			Raise(SelectedObjectChanged, e);
		}

		/// <summary>
		/// Rebuilds the rows from the selected objects, keeping the rows' state, after a change.
		/// </summary>
		internal void RefreshProperties()
		{
			if (selectedObjects == null)
			{
				InternalGrid.Invalidate();
				return;
			}
			insideRefreshProperties = true;
			try
			{
				PropertiesStates states = CaptureState(FirstEnumerator, PropertyStateFlags.All);
				FillFromSelectedObjects();
				RestoreState(FirstEnumerator, states);
			}
			finally
			{
				insideRefreshProperties = false;
			}
		}

		/// <summary>
		/// Clears the grid and adds the selected objects' browsable properties in root categories.
		/// Rows can only be added in tree mode, so another mode is left and restored around it.
		/// </summary>
		private void FillFromSelectedObjects()
		{
			DisplayModes mode = DisplayMode;
			filling = true;
			BeginUpdate();
			try
			{
				InternalGrid.DisplayMode = DisplayModes.Tree;
				InternalGrid.ClearProperties();
				if (selectedObjects != null && selectedObjects.Length > 0)
					AddProperties(selectedObjects);
				InternalGrid.DisplayMode = mode;
			}
			finally
			{
				InternalGrid.DefaultTargetInstances = null;
				filling = false;
				EndUpdate();
			}
		}

		private void AddProperties(object[] targets)
		{
			Attribute[] browsable = new Attribute[] { BrowsableAttribute.Yes };
			PropertyDescriptorCollection[] props = new PropertyDescriptorCollection[targets.Length];
			for (int i = 0; i < targets.Length; i++)
				props[i] = TypeDescriptor.GetProperties(targets[i], browsable);

			// Properties of the first object that all others have.
			ArrayList shared = new ArrayList();
			Hashtable categoryRank = new Hashtable();
			foreach (PropertyDescriptor pd in props[0])
			{
				if (DescriptorCollection.FindShared(pd, props) == null)
					continue;
				shared.Add(pd);
				// A category ranks by the lowest SortedCategory index of its properties.
				string category = CategoryOf(pd);
				int rank = SortIndex(pd, true);
				if (!categoryRank.Contains(category) || rank < (int)categoryRank[category])
					categoryRank[category] = rank;
			}

			PropertyDescriptor[] sorted = (PropertyDescriptor[])shared.ToArray(typeof(PropertyDescriptor));
			Array.Sort(sorted, new FillOrder(categoryRank, props[0]));

			// With several objects the rows are inserted at the end of their category, which is
			// where the grid adds the other objects (defaultTargetInstances) to each value.
			InternalGrid.DefaultTargetInstances = targets.Length > 1 ? targets : null;
			Hashtable categories = new Hashtable();
			int id = 1;
			foreach (PropertyDescriptor pd in sorted)
			{
				string name = CategoryOf(pd);
				PropertyEnumerator category = (PropertyEnumerator)categories[name];
				if (category == null)
				{
					category = InternalGrid.CreateRootCategory(InternalGrid.EndEnumerator, id++, name);
					categories[name] = category;
				}
				if (DescriptionCacheField != null)
					DescriptionCacheField.SetValue(pd, null);
				if (targets.Length == 1)
					InternalGrid.AddIndirectProperty(category, id++, pd.DisplayName, targets[0], pd, pd.Description, null);
				else
					InternalGrid.AddIndirectPropertyUnder(category.Children.RightBound, id++, pd.DisplayName, targets[0], pd, pd.Description, null);
			}
		}

		/// <summary>
		/// Categories by SortedCategory index, then by name; inside one, properties by
		/// SortedProperty index, then in the objects' own order.
		/// </summary>
		private class FillOrder : IComparer
		{
			private Hashtable categoryRank;
			private PropertyComparerNoSort byCategory = new PropertyComparerCatSortPropNoSort();
			private PropertyComparerNoSort byOrder = new PropertyComparerNoSort();

			internal FillOrder(Hashtable categoryRank, PropertyDescriptorCollection order)
			{
				this.categoryRank = categoryRank;
				byCategory.PropertyOrder = order;
				byOrder.PropertyOrder = order;
			}

			public int Compare(object a, object b)
			{
				PropertyDescriptor x = (PropertyDescriptor)a, y = (PropertyDescriptor)b;
				if (x == y)
					return 0;
				string cx = CategoryOf(x), cy = CategoryOf(y);
				int c = cx == cy ? 0 : ((int)categoryRank[cx]).CompareTo((int)categoryRank[cy]);
				if (c == 0 && cx != cy)
					c = byCategory.Compare(x, y);
				if (c == 0)
					c = SortIndex(x, false).CompareTo(SortIndex(y, false));
				return c != 0 ? c : byOrder.Compare(x, y);
			}
		}

		private static string CategoryOf(PropertyDescriptor pd)
		{
			string category = pd.Category;
			return (category == null || category == CategoryAttribute.Default.Category) ? MiscCategoryName : category;
		}

		private static int SortIndex(PropertyDescriptor pd, bool category)
		{
			if (category)
			{
				SortedCategoryAttribute categoryAttribute = pd.Attributes[typeof(SortedCategoryAttribute)] as SortedCategoryAttribute;
				return categoryAttribute == null ? int.MaxValue : categoryAttribute.SortedIndex;
			}
			SortedPropertyAttribute propertyAttribute = pd.Attributes[typeof(SortedPropertyAttribute)] as SortedPropertyAttribute;
			return propertyAttribute == null ? int.MaxValue : propertyAttribute.SortedIndex;
		}
		#endregion

		#region Comments area
		/// <summary>
		/// Shows the selected property's name and comment under the rows.
		/// </summary>
		public bool CommentsVisibility
		{
			get { return InternalGrid.ShowHelpText; }
			set
			{
				InternalGrid.ShowHelpText = value;
				PerformLayout();
				Invalidate();
			}
		}

		/// <summary>
		/// The comments area: about three rows at the bottom, empty when hidden.
		/// </summary>
		private Rectangle CommentsRect
		{
			get
			{
				Rectangle r = ClientRectangle;
				int height = CommentsVisibility ? Math.Min(r.Height, 3 * Math.Max(BasicPropertyHeight, Font.Height) + 6) : 0;
				return new Rectangle(r.X, r.Bottom - height, r.Width, height);
			}
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			// Layout can run while the base class is built, before the inner grid exists.
			if (InternalGrid == null)
				return;
			Rectangle r = ClientRectangle;
			r.Height -= CommentsRect.Height;
			// A shown scroll bar stands beside the rows, which get the width that is left.
			VScrollBar bar = InternalGrid.ShownScrollBar;
			if (bar != null)
			{
				int barWidth = SystemInformation.VerticalScrollBarWidth;
				r.Width -= barWidth;
				bar.SetBounds(RightToLeft == RightToLeft.Yes ? r.X : r.Right, r.Y, barWidth, r.Height);
				if (RightToLeft == RightToLeft.Yes)
					r.X += barWidth;
			}
			InternalGrid.Bounds = r;
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			if (InternalGrid == null)
				return;
			InternalGrid.Font = Font;
			PerformLayout();
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle r = CommentsRect;
			Property p = InternalGrid.SelectedEnumerator.Property;
			if (r.Height == 0 || p == null)
				return;
			r.Inflate(-3, -3);
			TextFormatFlags flags = TextFormatFlags.NoPrefix | (RightToLeft == RightToLeft.Yes ? TextFormatFlags.Right | TextFormatFlags.RightToLeft : 0);
			using (Font bold = new Font(Font, FontStyle.Bold))
			{
				TextRenderer.DrawText(e.Graphics, p.DisplayName, bold, r, ForeColor, flags | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
				r.Y += bold.Height + 2;
				r.Height -= bold.Height + 2;
			}
			TextRenderer.DrawText(e.Graphics, p.Comment, Font, r, ForeColor, flags | TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Rectangle r = CommentsRect;
			if (r.Contains(e.Location))
				OnPropertyMouseDown(new SPGMouseEventArgs(null, HitTests.Comments, r, e));
		}
		#endregion

		#region Events
		public event EventHandler<PropertySelectingEventArgs> PropertySelecting;
		public event EventHandler<PropertySelectedEventArgs> PropertySelected;
		public event EventHandler<InPlaceCtrlVisibleEventArgs> InPlaceCtrlVisible;
		public event EventHandler<InPlaceCtrlVisibleEventArgs> InPlaceCtrlHidden;
		public event EventHandler<InPlaceCtrlCreatedEventArgs> InPlaceCtrlCreated;
		public event EventHandler<PropertyCreatedEventArgs> PropertyCreated;
		public event EventHandler<PropertyValueAttributesNeededEventArgs> PropertyValueAttributesNeeded;
		public event EventHandler<PropertyRestoredEventArgs> PropertyRestored;
		public event EventHandler<PropertyChangingEventArgs> PropertyChanging;
		public event EventHandler<PropertyChangedEventArgs> PropertyChanged;
		public event EventHandler<CommitChangesEventArgs> BeginCommitChanges;
		public event EventHandler<CommitChangesEventArgs> EndCommitChanges;
		public event EventHandler<ValueValidationEventArgs> ValueValidation;
		public event EventHandler<SPGMouseEventArgs> PropertyMouseDown;
		public event EventHandler DisplayModeChanged;
		public event EventHandler ColumnWidthChanged;

		internal bool HasPropertyValueAttributesNeededHandlers { get { return PropertyValueAttributesNeeded != null; } }

		protected internal virtual void OnPropertySelecting(PropertySelectingEventArgs e) { Raise(PropertySelecting, e); }
		protected internal virtual void OnPropertySelected(PropertySelectedEventArgs e) { Raise(PropertySelected, e); }
		protected internal virtual void OnInPlaceCtrlVisible(InPlaceCtrlVisibleEventArgs e) { Raise(InPlaceCtrlVisible, e); }
		protected internal virtual void OnInPlaceCtrlHidden(InPlaceCtrlVisibleEventArgs e) { Raise(InPlaceCtrlHidden, e); }
		protected internal virtual void OnInPlaceCtrlCreated(InPlaceCtrlCreatedEventArgs e) { Raise(InPlaceCtrlCreated, e); }
		protected internal virtual void OnPropertyCreated(PropertyCreatedEventArgs e) { Raise(PropertyCreated, e); }
		protected internal virtual void OnPropertyValueAttributesNeeded(PropertyValueAttributesNeededEventArgs e) { Raise(PropertyValueAttributesNeeded, e); }
		protected internal virtual void OnPropertyRestored(PropertyRestoredEventArgs e) { Raise(PropertyRestored, e); }
		protected internal virtual void OnPropertyChanging(PropertyChangingEventArgs e) { Raise(PropertyChanging, e); }
		protected internal virtual void OnPropertyMouseDown(SPGMouseEventArgs e) { Raise(PropertyMouseDown, e); }

		/// <summary>
		/// Raises an event with this grid as the sender, when it has handlers.
		/// </summary>
		private void Raise<T>(EventHandler<T> handler, T e)
		{
			if (handler != null) handler(this, e);
		}

		/// <summary>
		/// A derived grid returns true when it selected the text of the in-place text box itself.
		/// </summary>
		protected internal virtual bool OnHandlesSelectAllText(TextBoxBase textBox, PropertyEnumerator propEnum) { return false; }

		/// <summary>
		/// The mode switches made while filling the grid are not a change of the host's mode.
		/// </summary>
		protected internal virtual void OnDisplayModeChanged(EventArgs e)
		{
			if (filling)
				return;
			EventHandler handler = DisplayModeChanged;
			if (handler != null) handler(this, e);
		}

		public void NotifyColumnWidthChanged()
		{
			EventHandler handler = ColumnWidthChanged;
			if (handler != null) handler(this, EventArgs.Empty);
		}

		public void NotifyBeginCommitChanges(CommitChangesEventArgs e)
		{
			commitDepth++;
			Raise(BeginCommitChanges, e);
		}

		public void NotifyEndCommitChanges(CommitChangesEventArgs e)
		{
			try
			{
				Raise(EndCommitChanges, e);
			}
			finally
			{
				if (commitDepth > 0)
					commitDepth--;
			}
		}

		public void NotifyValueValidation(ValueValidationEventArgs e)
		{
			Raise(ValueValidation, e);
		}

		/// <summary>
		/// Raises PropertyChanged, then shows the objects' new values unless the changed property
		/// carries PreventRefreshPropertiesAttribute.
		/// </summary>
		public void NotifyPropertyChanged(PropertyChangedEventArgs e)
		{
			Raise(PropertyChanged, e);
			PropertyValue value = e.PropertyEnum == null || e.PropertyEnum.Property == null ? null : e.PropertyEnum.Property.Value;
			if (!insideRefreshProperties && (value == null || value.GetAttribute(typeof(PreventRefreshPropertiesAttribute)) == null))
				RefreshProperties();
		}
		#endregion
	}
}
