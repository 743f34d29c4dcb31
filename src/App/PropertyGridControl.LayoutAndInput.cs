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
	internal partial class PropertyGridControl:Control,IKeyboardHookHandler,IMouseHookHandler,IMessageHookHandler
	{
		#region private variables
		/// <summary>
		/// The vertical scroll bar; the outer grid holds it beside this control.
		/// </summary>
		private VScrollBar vScrollBar;
		private bool scrollBarShown;
		/// <summary>
		/// Properties hidden in the flat list because their category is hidden; they are made
		/// visible again before the next rebuild and when going back to the tree.
		/// </summary>
		private ArrayList flatHiddenItems=new ArrayList();
		/// <summary>
		/// Root categories hidden by HideEmptyRootCategories; only these are shown again by it.
		/// </summary>
		private ArrayList emptyHiddenCategories=new ArrayList();
		#endregion private variables

		#region Tree access
		/// <summary>
		/// The first property of the current tree, hidden or not, walked in tree order.
		/// </summary>
		internal PropertyEnumerator FirstEnumerator
		{
			get {return propertyTree.GetDeepEnumerator();}
		}

		/// <summary>
		/// The position after the last property of the current tree; selecting it clears the selection.
		/// </summary>
		internal PropertyEnumerator EndEnumerator
		{
			get {return propertyTree.GetVisibleEnumerator().RightBound;}
		}

		/// <summary>
		/// Target objects given to every indirect property added from now on (multi-selection).
		/// </summary>
		internal object[] DefaultTargetInstances
		{
			set {defaultTargetInstances=value;}
		}

		internal void ClearProperties()
		{
			HideInPlaceControl();
			categoryRoot.Clear();
			flatRoot.Clear();
			changedItems.Clear();
			flatHiddenItems.Clear();
			emptyHiddenCategories.Clear();
			mouseOverEnumerator=null;
			firstVisibleEnumerator=EndEnumerator.GetVisibleDeepEnumerator();
			currentEnumerator=EndEnumerator.GetVisibleDeepEnumerator();
			firstVisibleStage=1;
			RefreshLayout();
		}

		private PropertyEnumerator AppendRootCategory(int id, string label)
		{
			if (DisplayMode!=PropertyGrid.DisplayModes.Tree)
			{
				throw new Exception(StringTable.GetString(1726));
			}
			RootCategory category=new RootCategory(id,label==null ? string.Empty : label);
			category.ParentGrid=propertyGrid;
			PropertyEnumerator enumerator=propertyTree.InsertBefore(propertyTree.GetRootEnumerator().RightBound,category);
			UpdateGridLayout();
			propertyGrid.OnPropertyCreated(new PropertyCreatedEventArgs(enumerator));
			return enumerator;
		}

		private static bool IsAncestor(PropertyEnumerator ancestor, PropertyEnumerator propEnum)
		{
			for (PropertyEnumerator p=propEnum.Parent; p!=p.RightBound; p=p.Parent)
			{
				if (p==ancestor)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True when the row is shown: it and its ancestors are visible and its ancestors expanded.
		/// </summary>
		internal static bool IsRowVisible(PropertyEnumerator propEnum)
		{
			if (propEnum.Property==null || !propEnum.Property.Visible)
			{
				return false;
			}
			for (PropertyEnumerator p=propEnum.Parent; p!=p.RightBound; p=p.Parent)
			{
				if (!p.Property.Visible || !p.Property.Expanded)
				{
					return false;
				}
			}
			return true;
		}
		#endregion Tree access

		#region Layout
		/// <summary>
		/// Keeps the first drawn row on a shown row: the first row when there was none, the
		/// nearest shown ancestor when it was hidden or collapsed away.
		/// </summary>
		private void UpdateVisibleItems()
		{
			if (firstVisibleEnumerator==firstVisibleEnumerator.RightBound)
			{
				firstVisibleEnumerator=propertyTree.GetVisibleEnumerator();
				firstVisibleStage=1;
			}
			else if (!IsRowVisible(firstVisibleEnumerator))
			{
				PropertyEnumerator p=firstVisibleEnumerator.Parent;
				while (p!=p.RightBound && !IsRowVisible(p))
				{
					p=p.Parent;
				}
				firstVisibleEnumerator=p!=p.RightBound ? p.GetVisibleDeepEnumerator() : propertyTree.GetVisibleEnumerator();
				firstVisibleStage=1;
			}
			if (firstVisibleEnumerator.Property!=null && firstVisibleStage>firstVisibleEnumerator.Property.HeightMultiplier)
			{
				firstVisibleStage=1;
			}
		}

		private void UpdateCategoryLayout()
		{
			if ((hideCategoriesMode&PropertyGrid.HideCategoriesModes.HideEmptyRootCategories)!=0)
			{
				RefreshCategoryVisibility();
			}
		}

		/// <summary>
		/// With HideEmptyRootCategories, root categories without a visible child are hidden; those
		/// it hid are shown again once they have one or the mode is off. A category hidden by the
		/// host stays hidden.
		/// </summary>
		private void RefreshCategoryVisibility()
		{
			bool hideEmpty=(hideCategoriesMode&PropertyGrid.HideCategoriesModes.HideEmptyRootCategories)!=0;
			for (PropertyEnumerator e=categoryRoot.GetRootEnumerator(); e!=e.RightBound; e.MoveNext())
			{
				bool empty=hideEmpty && !HasVisibleChildren(e);
				if (empty && e.Property.Visible)
				{
					emptyHiddenCategories.Add(e.Property);
					ShowProperty(e,false);
				}
				else if (!empty && emptyHiddenCategories.Contains(e.Property))
				{
					emptyHiddenCategories.Remove(e.Property);
					ShowProperty(e,true);
				}
			}
		}

		/// <summary>
		/// Brings the scroll position, the scroll bar, the editor and the painting in line with the tree.
		/// </summary>
		private void UpdateGridLayout()
		{
			UpdateVisibleItems();
			UpdateCategoryLayout();
			RefreshLayout();
		}

		private void RefreshLayout()
		{
			if (!IsHandleCreated)
			{
				return;
			}
			Rectangle r=ClientRectangle;
			UpdateScrollBars(r.Width,r.Height);
			MoveEditor();
			Invalidate();
		}

		/// <summary>
		/// The current list's layout after the tree of a display mode was switched or rebuilt.
		/// </summary>
		private void UpdateListLayout()
		{
			UpdateVisibleItems();
			RefreshLayout();
		}

		/// <summary>
		/// Called once the new display mode's tree is in place; a selection left on the other
		/// tree's end position is moved to this tree's.
		/// </summary>
		private void OnDisplayModeReady()
		{
			if (currentEnumerator.Property==null)
			{
				currentEnumerator=EndEnumerator.GetVisibleDeepEnumerator();
			}
			UpdateVisibleItems();
			RefreshLayout();
		}

		/// <summary>
		/// Sizes the vertical scroll bar. Scrolling counts rows of the basic height: a property
		/// takes HeightMultiplier of them. The bar stands in the outer grid beside this control,
		/// which is laid out anew, narrower or wider, when the bar is shown or hidden.
		/// </summary>
		private void UpdateScrollBars(int width, int height)
		{
			int total=CountUnits();
			int page=PageUnits(height);
			int top=Math.Max(0,Math.Min(GetTopUnit(),total-page));
			SetTopUnit(top);
			if (vScrollBar==null)
			{
				vScrollBar=new VScrollBar();
				vScrollBar.TabStop=false;
				vScrollBar.Visible=false;
				vScrollBar.Scroll+=new ScrollEventHandler(OnScrollBarScroll);
				propertyGrid.Controls.Add(vScrollBar);
			}
			if (vScrollBar.Value>top)
			{
				vScrollBar.Value=top;
			}
			vScrollBar.Maximum=Math.Max(0,total-1);
			vScrollBar.LargeChange=page;
			vScrollBar.Value=top;
			if (scrollBarShown!=total>page)
			{
				scrollBarShown=total>page;
				vScrollBar.Visible=scrollBarShown;
				propertyGrid.PerformLayout();
			}
		}

		/// <summary>
		/// The shown scroll bar, or null while it is hidden.
		/// </summary>
		internal VScrollBar ShownScrollBar
		{
			get {return scrollBarShown ? vScrollBar : null;}
		}

		private void OnScrollBarScroll(object sender, ScrollEventArgs e)
		{
			ScrollTo(e.NewValue);
		}

		private int PageUnits(int height)
		{
			return rowHeight>0 ? Math.Max(1,height/rowHeight) : 1;
		}

		private int CountUnits()
		{
			bool found;
			return UnitsBefore(null,out found);
		}

		/// <summary>
		/// Basic rows shown before the row, counted from the first one; found tells whether the
		/// walk met the row before the end.
		/// </summary>
		private int UnitsBefore(PropertyEnumerator propEnum, out bool found)
		{
			int index=0;
			PropertyEnumerator e=propertyTree.GetVisibleEnumerator();
			for (; e!=e.RightBound && e!=propEnum; e.MoveNext())
			{
				index+=e.Property.HeightMultiplier;
			}
			found=e!=e.RightBound;
			return index;
		}

		/// <summary>
		/// Position of a row counted in basic rows from the first one; -1 when it is not shown.
		/// </summary>
		private int UnitIndexOf(PropertyEnumerator propEnum)
		{
			bool found;
			int index=UnitsBefore(propEnum,out found);
			return found ? index : -1;
		}

		private int GetTopUnit()
		{
			bool found;
			return UnitsBefore(firstVisibleEnumerator,out found)+firstVisibleStage-1;
		}

		private void SetTopUnit(int top)
		{
			PropertyVisibleDeepEnumerator e=propertyTree.GetVisibleEnumerator();
			while (e!=e.RightBound && top>=e.Property.HeightMultiplier)
			{
				top-=e.Property.HeightMultiplier;
				e.MoveNext();
			}
			firstVisibleEnumerator=e;
			firstVisibleStage=e==e.RightBound ? 1 : Math.Max(0,top)+1;
		}

		private void ScrollTo(int top)
		{
			SetTopUnit(Math.Max(0,Math.Min(top,CountUnits()-PageUnits(ClientRectangle.Height))));
			RefreshLayout();
		}

		/// <summary>
		/// Scrolls the least needed to show the whole row.
		/// </summary>
		private void EnsureVisible(PropertyEnumerator propEnum)
		{
			int index=UnitIndexOf(propEnum);
			if (index<0)
			{
				return;
			}
			int top=GetTopUnit();
			int page=PageUnits(ClientRectangle.Height);
			int height=propEnum.Property.HeightMultiplier;
			if (index<top)
			{
				ScrollTo(index);
			}
			else if (index+height>top+page)
			{
				ScrollTo(Math.Min(index,index+height-page));
			}
		}

		/// <summary>
		/// Scrolls so the row stands offset basic rows below the top (as GetPropertyOffset counts).
		/// The one caller passes the selected row and false for select, so nothing is selected here.
		/// </summary>
		private void ScrollRowToOffset(PropertyEnumerator propEnum, int offset, bool select)
		{
			int index=UnitIndexOf(propEnum);
			if (index>=0)
			{
				ScrollTo(index-offset);
			}
		}

		/// <summary>
		/// The row's rectangle in client coordinates (left to right), above or below the client
		/// area when scrolled out; a zero-height rectangle above the top when the row is not shown.
		/// </summary>
		private Rectangle GetItemRect(PropertyEnumerator propEnum)
		{
			int width=ClientRectangle.Width;
			int topY=-(firstVisibleStage-1)*rowHeight;
			int y=topY;
			for (PropertyEnumerator e=VisibleDeepEnumerator; e!=e.RightBound; e.MoveNext())
			{
				int height=CustomDraw.GetPropertyHeight(e.Property);
				if (e==propEnum)
				{
					return new Rectangle(0,y,width,height);
				}
				y+=height;
			}
			// Rows above the first drawn one.
			int position=0;
			int found=int.MinValue;
			PropertyEnumerator d=propertyTree.GetVisibleEnumerator();
			for (; d!=d.RightBound && d!=firstVisibleEnumerator; d.MoveNext())
			{
				if (d==propEnum)
				{
					found=position;
				}
				position+=CustomDraw.GetPropertyHeight(d.Property);
			}
			if (found!=int.MinValue)
			{
				return new Rectangle(0,topY+found-position,width,CustomDraw.GetPropertyHeight(propEnum.Property));
			}
			return new Rectangle(0,-1,width,0);
		}

		/// <summary>
		/// Moves an open editor with its row.
		/// </summary>
		private void MoveEditor()
		{
			if (inPlaceControl!=null && SelectedEnumerator.Property!=null && SelectedEnumerator.Property.Feel!=null)
			{
				Property p=SelectedEnumerator.Property;
				p.Feel.MoveControl(p.GetValueRect(GetItemRect(SelectedEnumerator)),SelectedEnumerator);
			}
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			if (rowHeight<0)
			{
				RecalculateRowHeight();
			}
			RefreshLayout();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			RefreshLayout();
		}

		/// <summary>
		/// The three hooks are released with the control, so none outlives it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				messageHook.Release();
				keyboardHook.Release();
				mouseHook.Release();
			}
			base.Dispose(disposing);
		}
		#endregion Layout

		#region Property state
		internal void ExpandProperty(PropertyEnumerator propEnum, bool expand)
		{
			Property p=propEnum.Property;
			if (expand && p.ChildrenState==Property.ChildrenStates.Deferred)
			{
				// Lazy loading: the children are built on the first expansion.
				ShouldLoadChildren(propEnum);
			}
			else if (p.Expanded==expand)
			{
				return;
			}
			p.Expanded=expand;
			if (!expand && IsAncestor(propEnum,currentEnumerator))
			{
				SelectPropertyCore(propEnum);
			}
			UpdateVisibleItems();
			RefreshLayout();
		}

		internal void ShowProperty(PropertyEnumerator propEnum, bool show)
		{
			if (propEnum.Property.Visible==show)
			{
				return;
			}
			propEnum.Property.Visible=show;
			if (!show && (propEnum==currentEnumerator || IsAncestor(propEnum,currentEnumerator)))
			{
				SelectPropertyCore(EndEnumerator);
			}
			UpdateVisibleItems();
			RefreshLayout();
		}

		/// <summary>
		/// Sets the row's own enabled state; its children follow it.
		/// </summary>
		internal void EnableProperty(PropertyEnumerator propEnum, bool enable)
		{
			propEnum.Property.SetEnabledState(propEnum,enable,true,false);
			HideDisabledEditor();
			Invalidate();
		}

		private void SetManuallyDisabled(PropertyEnumerator propEnum, bool enabled)
		{
			propEnum.Property.SetManuallyDisabled(propEnum,enabled);
			HideDisabledEditor();
			Invalidate();
		}

		private void HideDisabledEditor()
		{
			if (inPlaceControl!=null && SelectedEnumerator.Property!=null && !SelectedEnumerator.Property.Enabled)
			{
				HideInPlaceControl();
			}
		}

		/// <summary>
		/// A read-only value looks disabled unless the read-only feel is asked for.
		/// </summary>
		private void ApplyReadOnlyFeel(PropertyEnumerator propEnum, bool readOnlyFeel)
		{
			EnableProperty(propEnum,readOnlyFeel);
		}

		private void SetFlatItemVisible(PropertyEnumerator propEnum, bool visible)
		{
			Property p=propEnum.Property;
			if (p.Visible!=visible)
			{
				p.Visible=visible;
				if (!visible)
				{
					flatHiddenItems.Add(p);
				}
			}
		}

		/// <summary>
		/// Gives back their visibility to the properties hidden for the flat list.
		/// </summary>
		private void RestoreFlatHiddenItems()
		{
			foreach (Property p in flatHiddenItems)
			{
				p.Visible=true;
			}
			flatHiddenItems.Clear();
		}

		/// <summary>
		/// The feel named by a PropertyFeelAttribute on the value or on its parent for this child;
		/// else the text feel for a value that is editable as a string.
		/// </summary>
		private PropertyFeel GetInheritedFeel(PropertyEnumerator parentEnum, PropertyEnumerator propEnum)
		{
			PropertyValue value=propEnum.Property.Value;
			foreach (PropertyFeelAttribute attribute in value.GetAttributes(typeof(PropertyFeelAttribute)))
			{
				if (attribute.ChildPropertyName.Length==0)
				{
					return propertyGrid.RegisteredFeels[attribute.PropertyFeelName] as PropertyFeel;
				}
			}
			if (parentEnum.Property!=null && parentEnum.Property.Value!=null)
			{
				foreach (PropertyFeelAttribute attribute in parentEnum.Property.Value.GetAttributes(typeof(PropertyFeelAttribute)))
				{
					if (attribute.ChildPropertyName==value.DisplayName)
					{
						return propertyGrid.RegisteredFeels[attribute.PropertyFeelName] as PropertyFeel;
					}
				}
			}
			TypeConverter converter=value.TypeConverter;
			if (!value.IsReadOnly(propEnum) && converter!=null && converter.CanConvertFrom(value.GetTypeDescriptorContext(propEnum),typeof(string)))
			{
				return propertyGrid.RegisteredFeels[PropertyGrid.FeelEdit] as PropertyFeel;
			}
			return null;
		}

		/// <summary>
		/// The look of a PropertyLookAttribute on the value or on its parent for this child; else
		/// the look its type calls for.
		/// </summary>
		private PropertyLook GetInheritedLook(PropertyEnumerator parentEnum, PropertyEnumerator propEnum)
		{
			PropertyValue value=propEnum.Property.Value;
			foreach (PropertyLookAttribute attribute in value.GetAttributes(typeof(PropertyLookAttribute)))
			{
				PropertyLook look=attribute.GetPropertyLook(string.Empty);
				if (look!=null)
				{
					return look;
				}
			}
			if (parentEnum.Property!=null && parentEnum.Property.Value!=null)
			{
				foreach (PropertyLookAttribute attribute in parentEnum.Property.Value.GetAttributes(typeof(PropertyLookAttribute)))
				{
					PropertyLook look=attribute.GetPropertyLook(value.DisplayName);
					if (look!=null)
					{
						return look;
					}
				}
			}
			if (value.UnderlyingType==typeof(Pen))
			{
				return new PropertyPenLook();
			}
			if (value.UnderlyingType==typeof(Color))
			{
				return new PropertyAlphaColorLook();
			}
			if (value.TypeConverter is FontConverter.FontNameConverter)
			{
				return new PropertyFontNameLook();
			}
			return null;
		}

		/// <summary>
		/// A validator given as an attribute of the value becomes the value's validator.
		/// </summary>
		private void AssignValidator(PropertyEnumerator propEnum)
		{
			PropertyValue value=propEnum.Property.Value;
			PropertyValidatorBase validator=(object)value.GetAttribute(typeof(PropertyValidatorBase)) as PropertyValidatorBase;
			if (validator!=null)
			{
				value.Validator=validator;
			}
		}
		#endregion Property state

		#region Selection and editor
		private bool IsSelectable(PropertyEnumerator propEnum)
		{
			if (!CanSelectProperties)
			{
				return false;
			}
			return AllowSelectWhenDisabled || disableMode!=PropertyGrid.DisableModes.Full;
		}

		/// <summary>
		/// The editor got the focus: its row is brought into view and repainted as focused.
		/// </summary>
		private void OnEditorGotFocus(object sender, EventArgs e)
		{
			EnsureVisible(SelectedEnumerator);
			Invalidate();
		}

		/// <summary>
		/// True when a press at this point (editor client coordinates) lands on the editor's text box.
		/// </summary>
		private bool ShouldFocusEditor(Point point)
		{
			IInPlaceControl editor=inPlaceControl as IInPlaceControl;
			Control textBox=editor!=null && editor.TextBox!=null ? (Control)editor.TextBox : inPlaceControl as TextBoxBase;
			if (textBox==null)
			{
				return false;
			}
			return inPlaceControl.RectangleToClient(textBox.RectangleToScreen(textBox.ClientRectangle)).Contains(point);
		}

		private bool IsInEditorBounds(Point point)
		{
			return inPlaceControl!=null && inPlaceControl.ClientRectangle.Contains(point);
		}

		/// <summary>
		/// The focus left the editor for a window outside the grid: the commit is done on the next
		/// click or activation (see the hooks), with the focus given back to the editor.
		/// </summary>
		private void OnFocusChanged()
		{
			if (hideInProgress || inPlaceControl==null)
			{
				return;
			}
			if (newFocusControl!=null && (newFocusControl==this || propertyGrid.Contains(newFocusControl)))
			{
				return;
			}
			commitPending=true;
		}

		/// <summary>
		/// The next (or previous) shown row from the selected one, only rows with a value when
		/// asked; with nothing selected, the first (or last) row; null past the end.
		/// </summary>
		private PropertyVisibleDeepEnumerator GetNeighbourRow(bool forward, bool withValue)
		{
			PropertyVisibleDeepEnumerator found=null;
			bool passed=currentEnumerator.Property==null;
			for (PropertyVisibleDeepEnumerator e=propertyTree.GetVisibleEnumerator(); e!=e.RightBound; e.MoveNext())
			{
				if (e==currentEnumerator)
				{
					if (!forward)
					{
						return found;
					}
					passed=true;
				}
				else if (!withValue || e.Property.Value!=null)
				{
					if (passed)
					{
						return (PropertyVisibleDeepEnumerator)e.Clone();
					}
					found=(PropertyVisibleDeepEnumerator)e.Clone();
				}
			}
			return forward ? null : found;
		}
		#endregion Selection and editor

		#region Mouse
		private int MirrorX(int x)
		{
			return RightToLeft==RightToLeft.Yes ? ClientRectangle.Width-1-x : x;
		}

		/// <summary>
		/// The part of the grid under a client point, with the row there and its rectangle.
		/// </summary>
		private PropertyGrid.HitTests HitTestAt(Point point, out PropertyVisibleDeepEnumerator row, out Rectangle rowRect)
		{
			row=null;
			rowRect=Rectangle.Empty;
			int y=-(firstVisibleStage-1)*rowHeight;
			for (PropertyVisibleDeepEnumerator e=VisibleDeepEnumerator; e!=e.RightBound && y<=point.Y; e.MoveNext())
			{
				int height=CustomDraw.GetPropertyHeight(e.Property);
				if (point.Y<y+height)
				{
					row=(PropertyVisibleDeepEnumerator)e.Clone();
					rowRect=new Rectangle(0,y,ClientRectangle.Width,height);
					break;
				}
				y+=height;
			}
			int x=MirrorX(point.X);
			int splitter=LabelWidth+ExtraWidth;
			if (Math.Abs(x-splitter)<=2)
			{
				return PropertyGrid.HitTests.Splitter;
			}
			if (row==null)
			{
				return PropertyGrid.HitTests.None;
			}
			if (HasVisibleChildren(row) && row.Property.GetGlyphRect(rowRect,row).Contains(x,point.Y))
			{
				return PropertyGrid.HitTests.Glyph;
			}
			if (x<splitter || row.Property.Value==null)
			{
				return PropertyGrid.HitTests.Label;
			}
			return PropertyGrid.HitTests.Value;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			PropertyVisibleDeepEnumerator row;
			Rectangle rowRect;
			PropertyGrid.HitTests hit=HitTestAt(e.Location,out row,out rowRect);
			if (e.Button==MouseButtons.Left)
			{
				// Read by the mouse hook to pass a quick second press on the editor as a double click.
				mouseDownLocation=PointToScreen(e.Location);
				lastClickTicks=DateTime.Now.Ticks;
				if (hit==PropertyGrid.HitTests.Splitter)
				{
					isSplitterDragging=true;
					dragOffset=MirrorX(e.X)-(LabelWidth+ExtraWidth);
					Capture=true;
				}
			}
			if (row!=null && hit!=PropertyGrid.HitTests.Splitter)
			{
				if (!ContainsFocus)
				{
					Focus();
				}
				SelectPropertyCore(row,e.Location);
				if (inPlaceControl==null && currentEnumerator==row)
				{
					ShowInPlaceControl(row,e.Location);
				}
				if (e.Button==MouseButtons.Left)
				{
					IInPlaceControl editor=inPlaceControl as IInPlaceControl;
					if (e.Clicks==2 && hit==PropertyGrid.HitTests.Value && editor!=null && row.Property.Value.ScrollValueOnTextboxDoubleClick)
					{
						editor.ScrollValueOnDoubleClick(true,ScrollValueOnDoubleClickSource.FromTextBox);
					}
					else if (hit==PropertyGrid.HitTests.Glyph ? e.Clicks==1 : e.Clicks==2 && HasVisibleChildren(row))
					{
						ExpandProperty(row,!row.Property.Expanded);
					}
				}
			}
			propertyGrid.OnPropertyMouseDown(new SPGMouseEventArgs(row,hit,rowRect,e));
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (isSplitterDragging)
			{
				int width=ClientRectangle.Width-LabelWidth;
				if (width>0)
				{
					SetSplitRatioClamped((double)(MirrorX(e.X)-dragOffset-LabelWidth)/width);
				}
				return;
			}
			PropertyVisibleDeepEnumerator row;
			Rectangle rowRect;
			PropertyGrid.HitTests hit=HitTestAt(e.Location,out row,out rowRect);
			Cursor=hit==PropertyGrid.HitTests.Splitter ? Cursors.VSplit : Cursors.Default;
			mouseOverEnumerator=row;
			UpdateToolTip(row,rowRect,hit);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (isSplitterDragging)
			{
				isSplitterDragging=false;
				Capture=false;
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			mouseOverEnumerator=null;
			if (!isSplitterDragging)
			{
				Cursor=Cursors.Default;
			}
			UpdateToolTip(null,Rectangle.Empty,PropertyGrid.HitTests.None);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			ScrollTo(GetTopUnit()-e.Delta/120*Math.Max(1,SystemInformation.MouseWheelScrollLines));
		}

		/// <summary>
		/// Shows the full text of a label or value that does not fit its column, or clears the tip.
		/// </summary>
		private void UpdateToolTip(PropertyVisibleDeepEnumerator row, Rectangle rowRect, PropertyGrid.HitTests hit)
		{
			string text=null;
			int margin=propertyGrid.GlobalTextMargin;
			if (toolTipMode!=PropertyGrid.ToolTipModes.None && row!=null && IsHandleCreated)
			{
				Property p=row.Property;
				if (hit==PropertyGrid.HitTests.Value)
				{
					string s=p.Look!=null ? p.Look.DisplayString : p.Value.DisplayString;
					if (!string.IsNullOrEmpty(s) && TextRenderer.MeasureText(s,p.Value.Font).Width>p.GetValueRect(rowRect).Width-2*margin)
					{
						text=s;
					}
				}
				else if (hit!=PropertyGrid.HitTests.None && !string.IsNullOrEmpty(p.DisplayName))
				{
					int right=p.Value==null ? rowRect.Right : LabelWidth+ExtraWidth;
					int left=p.GetGlyphRect(rowRect,row).Right+margin;
					if (TextRenderer.MeasureText(p.DisplayName,p.Font).Width>right-left-margin/2)
					{
						text=p.DisplayName;
					}
				}
			}
			if (text==null)
			{
				if (toolTipHost!=null)
				{
					toolTipHost.SetCaption(string.Empty,null);
				}
				return;
			}
			if (toolTipHost==null)
			{
				toolTipHost=new TooltipHostControl(this);
				toolTipHost.SetMargins(margin,1,margin,1);
			}
			toolTipHost.SetCaption(text,row);
		}
		#endregion Mouse

		#region Keyboard
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Handled)
			{
				return;
			}
			// A shown editor is offered the key first; F4 gives it the focus.
			IInPlaceControl editor=inPlaceControl as IInPlaceControl;
			if (editor!=null && editor.OnParentKeyDown(e))
			{
				e.Handled=true;
			}
			else if (editor!=null && e.KeyCode==Keys.F4)
			{
				editor.OnF4();
				e.Handled=true;
			}
			else if (e.KeyCode==Keys.Up || e.KeyCode==Keys.Down)
			{
				PropertyVisibleDeepEnumerator row=GetNeighbourRow(e.KeyCode==Keys.Down,false);
				if (row!=null)
				{
					SelectPropertyCore(row);
				}
				e.Handled=true;
			}
			else if ((e.KeyCode==Keys.Left || e.KeyCode==Keys.Right) && currentEnumerator.Property!=null && HasVisibleChildren(currentEnumerator))
			{
				ExpandProperty(currentEnumerator,e.KeyCode==Keys.Right);
				e.Handled=true;
			}
		}

		/// <summary>
		/// In tab-key navigation, Tab (also from the editor) commits the edit and moves to the
		/// next row with a value, Shift+Tab to the previous one; past the last row it leaves the grid.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			if ((keyData&Keys.KeyCode)==Keys.Tab && (keyData&(Keys.Control|Keys.Alt))==0 &&
				propertyGrid.NavigationKeyMode==PropertyGrid.NavigationKeyModes.TabKey)
			{
				bool forward=(keyData&Keys.Shift)==0;
				IInPlaceControl editor=inPlaceControl as IInPlaceControl;
				if (editor!=null && inPlaceControl.ContainsFocus)
				{
					if (!editor.GoToNextPropertyOnTab(forward))
					{
						return base.ProcessDialogKey(keyData);
					}
					if (PropertyValue.IsErrorCode(editor.CommitChanges(true)) &&
						propertyGrid.ValueNotValidBehaviorMode==PropertyGrid.ValueNotValidBehaviorModes.KeepFocus)
					{
						SelectAllInPlaceText();
						return true;
					}
				}
				PropertyVisibleDeepEnumerator row=GetNeighbourRow(forward,true);
				if (row!=null)
				{
					if (forward)
					{
						HandleTabNavigation();
					}
					else
					{
						SelectProperty(row,true);
					}
					return true;
				}
			}
			return base.ProcessDialogKey(keyData);
		}
		#endregion Keyboard
	}
}
