/*
 * Hosts a property grid's rows inside a WinForms control: it keeps a category tree and a flat tree
 * of properties and points `propertyTree` at whichever one the current `DisplayMode` uses. Rows
 * are reached through enumerators. `currentEnumerator` is the selected row,
 * `firstVisibleEnumerator` is the top visible row and `mouseOverEnumerator` is the row under the
 * mouse. Each time the display mode changes, all three are rebound to the tree that becomes
 * active. The column layout comes from `splitFraction`, clamped so that each column keeps at least
 * `MinSplitWidth` pixels. Setters repaint and move the in-place editor, and report width changes
 * back to the owning `PropertyGrid`.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Printing;
using System.Drawing;
using System.Reflection;
using RenbeTra.SmartPropertyGrid;
using PropertyGrid = RenbeTra.SmartPropertyGrid.PropertyGrid;

namespace App
{
	/// <summary>
	/// Inner control of the SmartPropertyGrid Control
	/// </summary>
	[ToolboxItem(false)]
	internal partial class PropertyGridControl:Control,IKeyboardHookHandler,IMouseHookHandler,IMessageHookHandler
	{		
		#region constructor
		/// <summary>
		/// 
		/// </summary>
		/// <param name="grid"></param>
		public PropertyGridControl(PropertyGrid grid)
		{
			// The owning grid is stored first because later setters and the RTL rectangle
			// transform call back into it.
			propertyGrid=grid;
			ValidateLicense();
			// Opaque plus `AllPaintingInWmPaint` means the background is never erased separately,
			// so every pixel must be drawn in the paint handler; double buffering avoids flicker.
			SetStyle (ControlStyles.AllPaintingInWmPaint|ControlStyles.UserPaint|ControlStyles.OptimizedDoubleBuffer|ControlStyles.Opaque,true);
			UpdateStyles ();					
			LabelWidth=16;
			DefaultLineColor=SystemColors.ActiveBorder;							
			// Starts in category mode. Both enumerators below are placed at the tree's right
			// bound, the end position, so no row is selected or scrolled to yet.
			propertyTree=categoryRoot;		
			firstVisibleEnumerator=propertyTree.GetVisibleEnumerator().RightBound.GetVisibleDeepEnumerator();
			currentEnumerator=propertyTree.GetVisibleEnumerator().RightBound.GetVisibleDeepEnumerator();			
			TabStop=true;
			BackColor=SystemColors.Window;
			// The hooks are created last, after the fields they may read are set, and each
			// receives this control as both target and handler.
			keyboardHook=new KeyboardHook(this,this);
			messageHook=new ControlMessageHook(this,this);
			mouseHook=new MouseHook(this,this);
		}
		#endregion constructor

		#region licensing
		/// <summary>
		/// Static, so one licensing state is shared by every instance. `SplitRatio` checks it to
		/// force a parent refresh in trial or expired state.
		/// </summary>
		internal static LicenseContext licenseContext=new LicenseContext(AppInfo.Licensed,StringTable.GetString(1623),StringTable.GetString(2169));
		#endregion licensing
	
		#region Base Class Methodes and Properties

		#region paint
		private static int instanceCount=0;

		internal bool IsCommitPending
		{
			get { return commitPending; }
		}
		#endregion

		#region Splitter properties
		/// <summary>
		/// Gets/Sets the width in pixel of the splitter
		/// </summary>
		public int SplitterWidth
		{
			get 
			{ 
				return splitterWidth; 
			}
			set 
			{ 
				splitterWidth=value;
				// The row height is recomputed from the new splitter width.
				RecalculateRowHeight();
			}
		}

		private int splitterWidth=4;
		#endregion

		#region position managment		

		#region width managment
		public int ExtraWidth
		{
			// Width in pixels of the middle column, taken as `splitFraction` of the space right of
			// the label strip and then clamped. Example: client width 216, `LabelWidth` 16,
			// fraction 0.5 gives round(0.5*200)=100. With fraction 0.95 it gives 190, and since
			// 16+190+20=226 exceeds 216 it becomes 216-16-20=180.
			get 
			{
				Rectangle r=ClientRectangle;
				int width=(int)Math.Round(splitFraction*(r.Width-LabelWidth));				
				
				if (width<MinSplitWidth)
				{										
					width=MinSplitWidth;
				}			
				else if ((LabelWidth+width+MinSplitWidth)>r.Width)
				{				
					width=r.Width-LabelWidth-MinSplitWidth;					
				}		

				return width;				
			}
		}

		public int RightPaneWidth
		{
			get
			{					
				// Whatever is left after the label strip and `ExtraWidth`. With the figures above
				// this is 100, or 20 in the clamped case, which is never below `MinSplitWidth`
				// unless the client itself is narrower.
				return ClientRectangle.Width-LabelWidth-ExtraWidth;				
			}		
		}				
		#endregion

		#region area width managment
		/// <summary>
		/// Gets/Sets the ratio between the two columns, kept between 0 and 1
		/// </summary>
		public double SplitRatio
		{
			get {return splitFraction;}
			set
			{
				// Values outside 0..1 are pinned rather than rejected, so 1.7 becomes 1.
				if (value<0d)
				{
					value=0d;
				}
				else if (value>1d)
				{
					value=1d;
				}

				// Nothing happens when the ratio is unchanged, which avoids needless repaints and
				// notifications.
				if (value!=splitFraction)
				{
					int oldWidth=ExtraWidth;
					splitFraction=value;
					Rectangle r=ClientRectangle;

					// When the middle column shrinks, the area right of the label strip is
					// repainted synchronously before the editor is moved. When it grows, the
					// repaint comes after the move (see below).
					if (oldWidth>ExtraWidth)
					{
						Invalidate(propertyGrid.TransformRectIfRTL(new Rectangle(LabelWidth+1,0,r.Width-LabelWidth,r.Height)),false);
						Update();
					}

					// An open in-place editor is repositioned into the recomputed value rectangle
					// of the selected row so it follows the splitter.
					if (inPlaceControl!=null)
					{
						Property p=SelectedEnumerator.Property;
						Rectangle valueRect=GetItemRect(SelectedEnumerator);
						valueRect=p.GetValueRect(valueRect);
						PropertyFeel feel=p.Feel;
						feel.MoveControl(valueRect,SelectedEnumerator);
					}

					if (oldWidth<ExtraWidth)
					{
						Invalidate(propertyGrid.TransformRectIfRTL(new Rectangle(LabelWidth+1,0,r.Width-LabelWidth,r.Height)),false);
						Update();
					}

					if (licenseContext.IsTrial() || licenseContext.IsExpired)
					{
						Parent.Refresh();
					}

					// Listeners are notified only when the rounded pixel width changed, so a ratio
					// change too small to move a pixel raises no event.
					if (oldWidth!=ExtraWidth)
					{
						propertyGrid.NotifyColumnWidthChanged();
					}
				}
			}
		}

		/// <summary>
		/// Modifies the grid proportions between the two columns while keeping the minimum width
		/// </summary>
		/// <param name="ratio">Requested ratio</param>
		internal void SetSplitRatioClamped(double ratio)
		{
			// Converts the ratio to pixels first. If the right side would fall under
			// `MinSplitWidth`, the ratio is reduced so that side gets exactly the minimum.
			// Example: 200 usable pixels and ratio 0.95 give width 190, leaving 10, so the ratio
			// becomes (200-20)/200=0.9. A width below the minimum still passes through
			// `SplitRatio`, where `ExtraWidth` clamps it when read.
			Rectangle r=ClientRectangle;
			int width=(int)Math.Round(ratio*(r.Width-LabelWidth));
			if (width<MinSplitWidth)
			{				
				SplitRatio=(double)width/(r.Width-LabelWidth);
			}
			else if (r.Width-LabelWidth-width<MinSplitWidth)
			{				
				SplitRatio=(r.Width-LabelWidth-(double)MinSplitWidth)/(r.Width-LabelWidth);
			}
			else
			{				
				SplitRatio=ratio;
			}
		}

		#endregion area width managment

		#endregion position managment

		#endregion Base Class Methods and Properties

		#region public const/enums/Methods and properties

		#region Disable mode
		/// <summary>
		/// Gets/Sets the way disabled properties are handled.
		/// </summary>
		public PropertyGrid.DisableModes DisableMode
		{
			get {return disableMode;}
			set
			{
				// The setter acts only on a real change, then repaints and reapplies the disable
				// rules to the rows.
				if (disableMode!=value)
				{
					disableMode=value;
					Invalidate();
					ApplyDisableMode();
				}
			}
		}

		public bool ShowToolbar
		{
			get {return showToolbar;}
			set
			{
				if (showToolbar!=value)
				{
					showToolbar=value;
					Invalidate();
					ApplyDisableMode();
				}
			}
		}

		public bool AllowSelectWhenDisabled
		{
			get {return allowSelectWhenDisabled;}
			set
			{
				// Unlike the two setters above, this one repaints and reapplies on every
				// assignment, even when the value is unchanged.
				allowSelectWhenDisabled=value;
				Invalidate();
				ApplyDisableMode();
			}
		}

		private bool CanSelectProperties
		{
			get
			{
				// Selection is blocked only when `AllowSelectWhenDisabled` is false and the mode
				// is `NoPropertySelection`; every other combination allows it.
				if (AllowSelectWhenDisabled || DisableMode==PropertyGrid.DisableModes.None)
				{
					return true;
				}

				if (disableMode==PropertyGrid.DisableModes.NoPropertySelection)
				{
					return false;
				}

				return true;
			}
		}
		#endregion Disable mode

		#region Images
		public ImageList Images
		{
			get {return imageList;}
			set {imageList=value;}
		}
		#endregion Images

		#region Help text
		public bool ShowHelpText
		{
			get {return showHelpText;}
			set {showHelpText=value;}
		}
		#endregion Help text

		#region ToolTipMode
		PropertyGrid.ToolTipModes toolTipMode;
		/// <summary>
		/// Gets/sets the item's tool tip displayed when the mouse hovers over it.
		/// </summary>
		public PropertyGrid.ToolTipModes ToolTipMode
		{
			get {return toolTipMode;}
			set 
			{
				// Switching to `None` disposes any existing tooltip host. Switching to another
				// mode does not create one here.
				toolTipMode=value;
				if (toolTipMode==PropertyGrid.ToolTipModes.None)
				{
					if (toolTipHost!=null)
					{
						toolTipHost.Dispose();
						toolTipHost=null;
					}
				}
			}
		}
		#endregion ToolTipMode

		#region Read only visual
		/// <summary>
		/// Gets/Sets how read only values are shown.
		/// </summary>
		public PropertyGrid.ReadOnlyVisuals ReadOnlyVisual
		{
			get {return readOnlyVisual;}
			set
			{
				readOnlyVisual=value;

				// Walks every row from the first to the end enumerator and restyles only rows
				// whose value is read-only. The flag passed is true exactly when the mode is
				// `ReadOnlyFeel`.
				PropertyEnumerator e=FirstEnumerator;
				while (e!=EndEnumerator)
				{
					PropertyValue propertyValue=e.Property.Value;
					if (propertyValue!=null)
					{
						if (propertyValue.ReadOnly)
						{
							ApplyReadOnlyFeel(e,readOnlyVisual==PropertyGrid.ReadOnlyVisuals.ReadOnlyFeel);
						}
					}

					e.MoveNext();
				}

				Refresh();
			}
		}
		#endregion Read only visual

		#region CustomDrawManager
		private CustomDrawManager customDrawManager;
		/// <summary>
		/// Gets/Sets the CustomDrawManager object that is used for drawing a grid's element.
		/// </summary>
		public CustomDrawManager CustomDraw
		{
			get {return customDrawManager;}
			set 
			{
				customDrawManager=value;				
				// The manager gets a back-reference to the owning grid so its drawing code can
				// reach grid state.
				customDrawManager.Grid=propertyGrid;
				
				// Reading `Handle` before the window exists would force its creation, so the
				// native call is made only once a handle is present.
				if (IsHandleCreated)
				{
					Win32Calls.SetWindowPos(Handle,IntPtr.Zero,0,0,0,0,55);
				}
				
				Refresh();
			}
		}
		#endregion CustomDrawManager

		#region Flat list building
		/// <summary>
		/// Copies the categorized children of `propertyEnumerator`, recursively, under the flat
		/// node `property`, linking each copy back to its source. When a copied child matches
		/// `previouslySelectedProperty`, that copy is stored in `newSelectedPropertyEnum`. It
		/// returns a deep enumerator at the last copied descendant, or the input itself when there
		/// are no children, so the caller can jump past the whole subtree.
		/// </summary>
		private PropertyEnumerator AddChildEnumerators(PropertyEnumerator propertyEnumerator, PropertyEnumerator property ,Property previouslySelectedProperty, ref PropertyEnumerator newSelectedPropertyEnum)
		{
			PropertyEnumerator fenumchild=propertyEnumerator.Children.GetSiblingEnumerator();
			PropertyEnumerator fenumparent=propertyEnumerator;

			while (fenumchild!=fenumchild.RightBound)
			{				
				PropertyEnumerator flatChild=AddChildProperty(property,fenumchild.Property);													
				flatChild.CategorizedPropertyEnumerator=fenumchild;
									
				if (fenumchild.Property==previouslySelectedProperty)
				{
					newSelectedPropertyEnum=flatChild;												
				}

				// Each recursion moves `fenumparent` to the end of that child's subtree, so after
				// the loop it marks the last node visited.
				fenumparent=AddChildEnumerators(fenumchild,flatChild,previouslySelectedProperty,ref newSelectedPropertyEnum).GetDeepEnumerator();

				fenumchild.MoveNext();
			}

			return fenumparent;
		}
		#endregion Flat list building

		#region Mouse over
		public PropertyEnumerator CurrentEnumerator
		{
			get {return mouseOverEnumerator;}
			set {mouseOverEnumerator=value;}
		}
		#endregion Mouse over

		#region DisplayMode
		private PropertyGrid.DisplayModes displayMode;
		/// <summary>
		/// Gets/Sets the display mode.
		/// </summary>
		public PropertyGrid.DisplayModes DisplayMode
		{
			get {return displayMode;}
			set 
			{
				// Setting the same mode again does nothing. That matters because a rebuild
				// reselects rows and fires `OnDisplayModeChanged`.
				if (displayMode==value)
				{
					return;
				}

				propertyGrid.BeginUpdate ();

				// The editor is hidden before the trees are swapped because it is bound to an
				// enumerator of the old tree.
				HideInPlaceControl();

				displayMode=value;
				
				// Stays -1 when nothing is selected. The row's pixel offset is recorded so the
				// same property can be scrolled back to the same spot after the rebuild.
				int oldSelectedOffset=-1;
				if (SelectedEnumerator!=EndEnumerator)
				{
					oldSelectedOffset=GetPropertyOffset(SelectedEnumerator);	
				}

				if (displayMode==PropertyGrid.DisplayModes.Tree)
				{
					RestoreFlatHiddenItems();
					
					propertyTree=categoryRoot;							
					
					// The category tree is kept across mode switches, so only links have to be
					// repaired. Each value's `OwnerEnumerator` is repointed at its category node,
					// and the selected and hovered rows are rebound by matching `Property`
					// objects.
					PropertyEnumerator fenum=propertyTree.GetDeepEnumerator().MoveFirst();

					while (fenum!=fenum.RightBound)
					{
						Property p=fenum.Property;
						if (p!=null)
						{
							if (p.Value!=null)
							{
								p.Value.OwnerEnumerator=fenum;
							}
						
							if (p.Selected)
							{
								currentEnumerator=fenum.GetVisibleDeepEnumerator();
							}

							if (mouseOverEnumerator!=null)
							{
								if (mouseOverEnumerator.Property==p)
								{
									mouseOverEnumerator=(PropertyEnumerator)fenum.Clone();									
								}
							}
						}
						
						fenum.MoveNext();
					}
					
					firstVisibleEnumerator=propertyTree.GetVisibleEnumerator();

					firstVisibleStage=1;
						
					firstVisibleEnumerator.MoveFirst();
					
					// The flat copies are discarded once nothing points into them anymore.
					flatRoot.Clear();						 
				}																
				else if (displayMode==PropertyGrid.DisplayModes.Flat ||
					displayMode==PropertyGrid.DisplayModes.FlatSorted ||
					displayMode==PropertyGrid.DisplayModes.FlatCustomSort)
				{									
					Property previouslySelectedProperty=null;

					if (currentEnumerator.Property!=null)
					{									
						previouslySelectedProperty=currentEnumerator.Property;
						// Before the flat tree is cleared, the selection is moved to the end
						// position of the category tree, so no enumerator still points into nodes
						// that are being removed.
						SelectPropertyCore(propertyTree.GetVisibleEnumerator().RightBound);
					}

					flatRoot.Clear();
					propertyTree=flatRoot;
				
					firstVisibleEnumerator=propertyTree.GetVisibleEnumerator().RightBound.GetVisibleDeepEnumerator();
					currentEnumerator=firstVisibleEnumerator;

					RestoreFlatHiddenItems();										

					UpdateListLayout();
					
					// Marks the rebuild as in progress until the new selection has been made.
					isRebuilding=true;						
					
					PropertyEnumerator flatListenum=categoryRoot.GetDeepEnumerator().MoveFirst();
					PropertyEnumerator newSelectedPropertyEnum=null;

					while (flatListenum!=flatListenum.RightBound)
					{
						Property p=flatListenum.Property;

						// Only rows that carry a value, or hyperlink rows, are copied. A row goes
						// to the flat root only if its parent has no value, so nested value rows
						// arrive through `AddChildEnumerators` instead.
						if (p.Value!=null || p is PropertyHyperLink)
						{													
							if (flatListenum.Parent.Property.Value==null)
							{
								PropertyEnumerator flatEnum=AddPropertyUnder(flatRoot.GetDeepEnumerator().RightBound,p);													
								flatEnum.CategorizedPropertyEnumerator=flatListenum;
								
								if (!flatListenum.Parent.Property.Visible)
								{
									SetFlatItemVisible(flatEnum,false);
								}

								// Continues the walk from the end of the copied subtree, so the
								// `MoveNext` below skips children that were already copied.
								flatListenum=AddChildEnumerators(flatListenum,flatEnum,previouslySelectedProperty,ref newSelectedPropertyEnum);

								if (p==previouslySelectedProperty)
								{
									newSelectedPropertyEnum=flatEnum;
								}
		
								if (mouseOverEnumerator!=null)
								{
									if (mouseOverEnumerator.Property==p)
									{										
										mouseOverEnumerator=(PropertyEnumerator)flatEnum.Clone();									
									}
								}							
							}							
						}						
						
						flatListenum.MoveNext();
					}					
								
					// `FlatSorted` sorts the top-level flat rows by name. `FlatCustomSort` without
					// a comparer keeps the category walk order.
					if (displayMode==PropertyGrid.DisplayModes.FlatSorted)
					{
						flatRoot.SortRightBoundElements(new NameComparer());
					}
					else if (displayMode==PropertyGrid.DisplayModes.FlatCustomSort)
					{
						if (SortComparer!=null)
						{
							flatRoot.SortRightBoundElements(SortComparer);
						}
					}

					firstVisibleEnumerator=flatRoot.GetVisibleEnumerator();
					firstVisibleStage=1;
						
					firstVisibleEnumerator.MoveFirst();

					// Reselects the same property in the flat tree if it was found there,
					// otherwise the first visible row.
					if (newSelectedPropertyEnum!=null)
					{
						SelectPropertyCore(newSelectedPropertyEnum);
					}
					else
					{
						SelectPropertyCore(firstVisibleEnumerator);
					}

					isRebuilding=false;
				}								

				OnDisplayModeReady();

				// Restores the old on-screen offset of the selected row when one was recorded, and
				// otherwise just scrolls the new selection into view.
				if (oldSelectedOffset!=-1)
				{
					ScrollRowToOffset(SelectedEnumerator,oldSelectedOffset,false);
				}
				else
				{
					EnsureVisible(SelectedEnumerator);
				}

				ApplyDisableMode();
				UpdateListLayout();

				propertyGrid.EndUpdate();
				
				// With Tab-key navigation and auto focus on, the editor is opened on the new
				// selection right away.
				if (propertyGrid.NavigationKeyMode==PropertyGrid.NavigationKeyModes.TabKey)
				{
					if ((propertyGrid.TabKeyNavigationMode&PropertyGrid.TabKeyNavigationModes.TabKeyWithAutoFocus)!=0)
					{
						ShowInPlaceControl(SelectedEnumerator);						
					}					
				}

				propertyGrid.OnDisplayModeChanged(EventArgs.Empty);
			}		
		}		
		#endregion DisplayMode

		#region MultiSelectMode
		private PropertyGrid.MultiSelectModes multiSelectMode;
		/// <summary>
		/// Gets/sets the multiple selection mode
		/// </summary>
		public PropertyGrid.MultiSelectModes MultiSelect
		{
			get {return multiSelectMode;}
			set {multiSelectMode=value;}
		}
		#endregion MultiSelectMode

		#region Sort

		private IComparer sortComparer;
		/// <summary>
		/// Gets/sets the comparer object used to sort the properties in the custom sorted flat mode.
		/// </summary>
		public IComparer SortComparer
		{
			get {return sortComparer;}
			set {sortComparer=value;}
		}
		#endregion Sort
		
		#region Properties list management
		/// <summary>
		/// Always bound to the tree currently held in `propertyTree`. The end position means no row
		/// is selected.
		/// </summary>
		private PropertyVisibleDeepEnumerator currentEnumerator;
		/// <summary>
		/// Property used to access the enumerator which determines the current selected row.
		/// </summary>
		public PropertyVisibleDeepEnumerator SelectedEnumerator
		{
			get {return currentEnumerator;}
		}		
		#endregion Properties list management

		#region selection focus mgt
		Control inPlaceControl;
		/// <summary>
		/// Property used to access the control currently used for editing the value.
		/// </summary>
		public Control EditorControl
		{
			get 
			{
				return inPlaceControl;
			}
		}
		#endregion selection focus mgt

		#region Resources
		internal static void RegisterAssemblyResources(Assembly assembly)
		{
			AssemblyRegistry.Register(assembly);
		}
		#endregion Resources

		#endregion public const/enums/Methods and properties

		#region internal and private methods and properties	

		#region private variables
		/// <summary>
		/// Minimum pixel width each column keeps when the split is computed.
		/// </summary>
		private const int MinSplitWidth=20;

		private bool commitPending;
		private int dragOffset;
		private KeyboardHook keyboardHook;
		private ControlMessageHook messageHook;
		private MouseHook mouseHook;
		private Keys pendingKey;
		private Control newFocusControl;
		private Control focusedControl;
		private long lastClickTicks;
		private long lastHoverTicks;
		private Point mouseDownLocation;
		private Point lastMouseLocation;
		private bool isDragging;
		private bool isSplitterDragging;
		private bool allowUserEdits;
		private bool isRebuilding;
		private bool hasFocusWithin;
		private bool isPainting;
		private bool hasPendingRefresh;
		private bool isUpdatingValue;
		private PropertyGrid propertyGrid;
		private PropertyTree propertyTree;
		private bool isPropertyEditing;
		private int scrollOffset;
		private int paintIndex;
		private ImageList imageList;
		private TooltipHostControl toolTipHost;
		private PropertyEnumerator mouseOverEnumerator;
		static private string defaultTextFormat;
		private PropertyVisibleDeepEnumerator firstVisibleEnumerator;
		private int labelWidth;
		private Color defaultLineColor;
		private PropertyGrid.HideCategoriesModes hideCategoriesMode;
		private bool keepsSelection;
		private object[] defaultTargetInstances;
		private int hoverState;
		private PropertyEnumerator focusedEnumerator;
		private bool hideInProgress;
		private bool suppressRefresh;
		private bool isMouseCaptured;
		private bool isInitializing;

		private Rectangle dirtyRegion=Rectangle.Empty;	

		/// <summary>
		/// Both trees live for the whole life of the control; `propertyTree` only switches between
		/// them.
		/// </summary>
		private PropertyTree categoryRoot=new PropertyTree(0);
		private PropertyTree flatRoot=new PropertyTree(1);

		/// <summary>
		/// Reset to 1 whenever the first visible enumerator is rebound in a mode switch.
		/// </summary>
		private int firstVisibleStage=1;
		private int rowHeight=-1;
		private ArrayList changedItems=new ArrayList();
		#endregion private variables

		#region colors
		private Color selectionBackColor=SystemColors.GrayText;
		private Color selectionForeColor=SystemColors.GrayText;

		private Color categoryBackColor=Color.Empty;
		private Color editorBackColor=Color.Empty;
		#endregion colors

		#region Separator
		/// <summary>
		/// Fraction of the space right of the label strip given to the middle column, kept within
		/// 0..1 by `SplitRatio`.
		/// </summary>
		private double splitFraction=0.5;
		#endregion Separator

		#region visibility control
		private PropertyGrid.DisableModes disableMode=PropertyGrid.DisableModes.Simple;

		private bool showToolbar=true;
		private bool allowSelectWhenDisabled=true;
		private bool showHelpText=true;

		private PropertyGrid.ReadOnlyVisuals readOnlyVisual=PropertyGrid.ReadOnlyVisuals.Disabled;
		#endregion visibility control

		#region Focus

		#region border
		private Color captionColor=SystemColors.Highlight;
		private Color lineColor=Color.Empty;
		#endregion border

		#region text
		private Color titleColor=SystemColors.HighlightText;
		#endregion text

		#endregion focus

		#region LeftMarginWidth
		private int indentWidth=10;
		#endregion LeftMarginWidth
		
		private int lastSelectedIndex=-1;

		private bool autoSizeColumns=true;

		#endregion internal and private methods and properties
	}
}
