/*
 * Routes hooked mouse, window and keyboard messages for a property grid's in-place editor, and
 * saves and restores per-row display state. OnMouseHooked checks each hooked button message for
 * hooks being enabled. It then decides whether the click lands inside the editor, forwards a
 * double-click itself, or commits the edit when the click lands elsewhere. OnMessageHooked
 * completes a deferred commit on message 6 and reports focus leaving the editor on message 8. The
 * fields commitPending and isDragging carry state between these callbacks and HandleTabNavigation.
 * CaptureState walks the rows into a PropertiesStates table keyed by property hash codes, and
 * RestoreState is called per row to apply and consume those entries.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using RenbeTra.SmartPropertyGrid;
namespace App
{
	internal partial class PropertyGridControl : Control, IKeyboardHookHandler, IMouseHookHandler, IMessageHookHandler
	{
		/// <summary>
		/// The result is true only when a deferred commit runs, a double-click message is sent, or
		/// a commit fails in KeepFocus mode; every other path returns false. Nothing is done while
		/// hooks are disabled or for messages other than the five listed.
		/// </summary>
		public bool OnMouseHooked(IntPtr hWnd, uint message, Point pt, uint hitTest)
		{
		if (!RenbeTra.SmartPropertyGrid.PropertyGrid.HooksDisabled && (message == 513U || message == 516U || message == 519U || message == 515U || message == 161U))
		{
			Control control = Control.FromHandle(hWnd);
			// A listening editor sees the click only when it is the control in action for the
			// selected property and the point, converted to its client coordinates, lies within
			// the editor bounds.
			if (this.SelectedEnumerator.Property.InPlaceCtrlInAction == this.inPlaceControl && control == this.inPlaceControl && this.IsInEditorBounds(this.inPlaceControl.PointToClient(pt)) && control is RenbeTra.SmartPropertyGrid.IMouseHookListener)
			{
				(control as RenbeTra.SmartPropertyGrid.IMouseHookListener).OnListenMouseHook(control, message, pt, hitTest);
			}
			// A commit deferred earlier is completed on this click. The message hook is disabled
			// while focus moves and the commit runs, then re-enabled, and the click is reported as
			// handled.
			if (this.commitPending)
			{
				this.messageHook.Enabled = false;
				// Focus goes to the editor's text box when it has one, otherwise to the editor
				// itself, before the commit runs.
				if ((this.inPlaceControl as RenbeTra.SmartPropertyGrid.IInPlaceControl).TextBox == null)
				{
					this.inPlaceControl.Focus();
				}
				else
				{
					(this.inPlaceControl as RenbeTra.SmartPropertyGrid.IInPlaceControl).TextBox.Focus();
				}
				// Clearing the flag before CommitChanges means a reentrant hook call during the
				// commit does not start the same commit again.
				this.commitPending = false;
				RenbeTra.SmartPropertyGrid.PropertyValue.ValueValidationResult valueValidationResult = (this.inPlaceControl as RenbeTra.SmartPropertyGrid.IInPlaceControl).CommitChanges(true);
				if ((valueValidationResult & RenbeTra.SmartPropertyGrid.PropertyValue.ValueValidationResult.ErrorCode) != RenbeTra.SmartPropertyGrid.PropertyValue.ValueValidationResult.None && this.propertyGrid.ValueNotValidBehaviorMode == RenbeTra.SmartPropertyGrid.PropertyGrid.ValueNotValidBehaviorModes.KeepFocus)
				{
					this.SelectAllInPlaceText();
				}
				this.messageHook.Enabled = true;
				return true;
			}
			// The click is on the editor or one of its child controls.
			if (this.inPlaceControl != null && (control == this.inPlaceControl || this.inPlaceControl.Contains(control)))
			{
				// Ticks are 100 ns units, so dividing by 10000 gives milliseconds to compare with
				// DoubleClickTime; a gap of 3,000,000 ticks is 300 ms. A lastClickTicks of 0 makes
				// the gap huge, so the reset below stops a third click from pairing with the
				// second.
				if ((DateTime.Now.Ticks - this.lastClickTicks) / 10000L < SystemInformation.DoubleClickTime)
				{
					bool doubleClickSent = false;
					// The two presses count as a double-click only when they are closer than the
					// system double-click rectangle on both axes. The double-click message is then
					// sent straight to the child in its own client coordinates, packed as a low/high
					// word pair.
					if (Math.Abs(pt.X - this.mouseDownLocation.X) < SystemInformation.DoubleClickSize.Width && Math.Abs(pt.Y - this.mouseDownLocation.Y) < SystemInformation.DoubleClickSize.Height)
					{
						pt = control.PointToClient(pt);
						Win32Calls.SendMessage(control.Handle, 515U, IntPtr.Zero, (IntPtr)Win32Calls.MakeLong(pt.X, pt.Y));
						doubleClickSent = true;
					}
					// Both values are cleared whether or not the message was sent, so the next
					// press starts a fresh pair; the result is true only if the message went out.
					this.mouseDownLocation = Point.Empty;
					this.lastClickTicks = 0L;
					return doubleClickSent;
				}
				// In realtime-change mode, a click on another part of the editor while its text
				// box has focus calls CommitChanges(false) at once, but only when the typed text
				// differs from the value's display string.
				if ((this.inPlaceControl as RenbeTra.SmartPropertyGrid.IInPlaceControl).RealtimeChange)
				{
					TextBox textBox = (this.inPlaceControl as RenbeTra.SmartPropertyGrid.IInPlaceControl).TextBox;
					RenbeTra.SmartPropertyGrid.PropertyEnumerator ownerPropertyEnumerator = (this.inPlaceControl as RenbeTra.SmartPropertyGrid.IInPlaceControl).OwnerPropertyEnumerator;
					if (textBox != null && textBox.Focused && control != textBox)
					{
						if (!ownerPropertyEnumerator.Property.Value.DisplayString.Equals(textBox.Text))
						{
							RenbeTra.SmartPropertyGrid.PropertyValue.ValueValidationResult realtimeResult = (this.inPlaceControl as RenbeTra.SmartPropertyGrid.IInPlaceControl).CommitChanges(false);
							if ((realtimeResult & RenbeTra.SmartPropertyGrid.PropertyValue.ValueValidationResult.ErrorCode) != RenbeTra.SmartPropertyGrid.PropertyValue.ValueValidationResult.None && this.propertyGrid.ValueNotValidBehaviorMode == RenbeTra.SmartPropertyGrid.PropertyGrid.ValueNotValidBehaviorModes.KeepFocus)
							{
								this.SelectAllInPlaceText();
								return true;
							}
						}
					}
					// A press inside the editor while an in-place control is in action marks a
					// drag, which HandleTabNavigation later reads and clears.
					if (ownerPropertyEnumerator.Property.InPlaceCtrlInAction != null && this.inPlaceControl.Contains(control))
					{
						this.isDragging = true;
					}
				}
				return false;
			}
			// This branch handles a click outside the editor. The window must be neither a child
			// of the editor nor one whose index -8 value is the editor's handle. The editor must
			// have focus or an active in-place control, and the control's ProductName must not
			// match string-table entry 2087.
			if (this.inPlaceControl != null && !Win32Calls.IsChild(this.inPlaceControl.Handle, hWnd) && Win32Calls.GetWindowLongPtr(hWnd, -8) != this.inPlaceControl.Handle && (this.inPlaceControl.ContainsFocus || ((RenbeTra.SmartPropertyGrid.IInPlaceControl)this.inPlaceControl).OwnerPropertyEnumerator.Property.InPlaceCtrlInAction != null) && (control == null || !(control.ProductName == StringTable.GetString(2087))))
			{
				IntPtr ownerHandle = hWnd;
				Control ownerControl = null;
				// Follows index -8 handles upward from the clicked window until it reaches the
				// editor's drop-down container or a zero handle. On exit ownerControl is either
				// that container or whatever Control.FromHandle returns for the zero handle.
				do
				{
					ownerHandle = Win32Calls.GetWindowLongPtr(ownerHandle, -8);
					ownerControl = Control.FromHandle(ownerHandle);
					if (ownerControl != null)
					{
						Control dropDownContainer = (this.inPlaceControl as RenbeTra.SmartPropertyGrid.IInPlaceControl).GetDropDownContainer();
						if (dropDownContainer == ownerControl)
						{
							break;
						}
					}
				}
				while (ownerHandle != IntPtr.Zero);
				// The click is also exempt when the class name of the window's index -8 handle, or
				// of the window itself when that handle is zero, matches string-table entry 2126.
				// The 25-character buffer caps how much of the name is read.
				bool isSpecialWindowClass = false;
				if (hWnd != IntPtr.Zero)
				{
					IntPtr classWindow = Win32Calls.GetWindowLongPtr(hWnd, -8);
					if (classWindow == IntPtr.Zero)
					{
						classWindow = hWnd;
					}
					StringBuilder stringBuilder = new StringBuilder(25);
					if (Win32Calls.GetClassName(classWindow, stringBuilder, stringBuilder.Capacity) > 0 && stringBuilder.ToString() == StringTable.GetString(2126))
					{
						isSpecialWindowClass = true;
					}
				}
				RenbeTra.SmartPropertyGrid.PropertyEnumerator ownerPropertyEnumerator = (this.inPlaceControl as RenbeTra.SmartPropertyGrid.IInPlaceControl).OwnerPropertyEnumerator;
				// Only a click outside the drop-down container chain and that window class commits
				// the edit. With errors in KeepFocus mode the text is reselected and the click is
				// reported as handled.
				if (ownerControl == null && !isSpecialWindowClass)
				{
					RenbeTra.SmartPropertyGrid.PropertyValue.ValueValidationResult commitResult = (this.inPlaceControl as RenbeTra.SmartPropertyGrid.IInPlaceControl).CommitChanges(true);
					if ((commitResult & RenbeTra.SmartPropertyGrid.PropertyValue.ValueValidationResult.ErrorCode) != RenbeTra.SmartPropertyGrid.PropertyValue.ValueValidationResult.None && this.propertyGrid.ValueNotValidBehaviorMode == RenbeTra.SmartPropertyGrid.PropertyGrid.ValueNotValidBehaviorModes.KeepFocus)
					{
						this.SelectAllInPlaceText();
						return true;
					}
				}
				// A press on this grid or inside the editor while a control is in action also sets
				// isDragging.
				if (ownerPropertyEnumerator.Property.InPlaceCtrlInAction != null && (control == this || this.inPlaceControl.Contains(control)))
				{
					this.isDragging = true;
				}
			}
		}
		return false;
		}
		/// <summary>
		/// Each hooked message is first forwarded to the control given to SetHookedControl when it
		/// is a listener, otherwise to the in-place editor when that is one; the method always
		/// returns false.
		/// </summary>
		public bool OnMessageHooked(Control control, uint message, IntPtr wParam, IntPtr lParam)
		{
		// Computed before any forwarding; message 8 uses it to treat focus leaving the hooked
		// control for no known control as leaving the editor.
		bool isInFocusedControl = false;
		if (this.focusedControl != null && this.focusedControl.Contains(control))
		{
			isInFocusedControl = true;
		}
		if (this.focusedControl != null && this.focusedControl is RenbeTra.SmartPropertyGrid.IMessageHookListener)
		{
			(this.focusedControl as RenbeTra.SmartPropertyGrid.IMessageHookListener).OnListenMessageHook(control, message, wParam, lParam);
		}
		else if (this.inPlaceControl != null && this.inPlaceControl is RenbeTra.SmartPropertyGrid.IMessageHookListener)
		{
			(this.inPlaceControl as RenbeTra.SmartPropertyGrid.IMessageHookListener).OnListenMessageHook(control, message, wParam, lParam);
		}
		// Message 6 completes a deferred commit like OnMouseHooked does, but without moving focus
		// or toggling the hook.
		if (message == 6U)
		{
			if (this.commitPending)
			{
				this.commitPending = false;
				RenbeTra.SmartPropertyGrid.PropertyValue.ValueValidationResult valueValidationResult = (this.inPlaceControl as RenbeTra.SmartPropertyGrid.IInPlaceControl).CommitChanges(true);
				if ((valueValidationResult & RenbeTra.SmartPropertyGrid.PropertyValue.ValueValidationResult.ErrorCode) != RenbeTra.SmartPropertyGrid.PropertyValue.ValueValidationResult.None && this.propertyGrid.ValueNotValidBehaviorMode == RenbeTra.SmartPropertyGrid.PropertyGrid.ValueNotValidBehaviorModes.KeepFocus)
				{
					this.SelectAllInPlaceText();
				}
			}
		}
		else if (message == 8U)
		{
			// wParam is read as a window handle; newFocusControl is null when that handle maps to
			// no Control.
			this.newFocusControl = Control.FromHandle(wParam);
			// The editor is repainted when focus leaves it, one of its children, or the hooked
			// control toward no known control. OnFocusChanged runs only when the new focus lies
			// outside the editor.
			if (this.inPlaceControl == control || (this.inPlaceControl != null && (this.inPlaceControl.Contains(control) || (isInFocusedControl && this.newFocusControl == null))))
			{
				if (this.inPlaceControl != null)
				{
					this.inPlaceControl.Invalidate();
					if (this.inPlaceControl != this.newFocusControl && !this.inPlaceControl.Contains(this.newFocusControl))
					{
						this.OnFocusChanged();
					}
				}
			}
		}
		return false;
		}
		/// <summary>
		/// If no drag was recorded since the last call, tab-key navigation mode without the
		/// stay-selected flag moves to the next property. isDragging is cleared afterwards in every
		/// case, so one drag suppresses one navigation only.
		/// </summary>
		public void HandleTabNavigation()
		{
		if (!this.isDragging)
		{
			if (this.propertyGrid.NavigationKeyMode == RenbeTra.SmartPropertyGrid.PropertyGrid.NavigationKeyModes.TabKey && (this.propertyGrid.TabKeyNavigationMode & RenbeTra.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes.TabKeyStaySelectedOnChange) == RenbeTra.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes.None)
			{
				this.propertyGrid.SelectNextProperty();
			}
		}
		this.isDragging = false;
		}
		/// <summary>
		/// The control stored here is the first choice for OnMessageHooked's forwarding and its
		/// containment check.
		/// </summary>
		public void SetHookedControl(Control control)
		{
		this.focusedControl = control;
		}
		/// <summary>
		/// On key message 256 while the editor holds focus, Enter or Escape is stored in pendingKey
		/// and any other key resets it to None. Other messages leave it unchanged, and the result
		/// is always false.
		/// </summary>
		public bool OnKeyboardHooked(int message, KeyEventArgs args)
		{
		if (message == 256 && this.inPlaceControl != null && this.inPlaceControl.ContainsFocus)
		{
			if (args.KeyCode == Keys.Return || args.KeyCode == Keys.Escape)
			{
				this.pendingKey = args.KeyCode;
			}
			else
			{
				this.pendingKey = Keys.None;
			}
		}
		return false;
		}
		/// <summary>
		/// Nothing changes while AllowSelectWhenDisabled is set. Full and NoPropertySelection both move
		/// the selection to the end enumerator, and the latter also removes the grid from tab
		/// order.
		/// </summary>
		private void ApplyDisableMode()
		{
		if (!this.allowSelectWhenDisabled)
		{
			// TabStop is set back first, so only NoPropertySelection leaves the grid out of tab
			// order.
			base.TabStop = true;
			if (this.disableMode == RenbeTra.SmartPropertyGrid.PropertyGrid.DisableModes.Full)
			{
				this.SelectPropertyCore(this.EndEnumerator);
			}
			else if (this.disableMode == RenbeTra.SmartPropertyGrid.PropertyGrid.DisableModes.NoPropertySelection)
			{
				this.SelectPropertyCore(this.EndEnumerator);
				base.TabStop = false;
			}
			else if (this.disableMode == RenbeTra.SmartPropertyGrid.PropertyGrid.DisableModes.NoValueSelection)
			{
				// NoValueSelection keeps the selection but hides the editor; Simple does the same
				// only when read-only rows are drawn as disabled.
				this.HideInPlaceControl();
			}
			else if (this.disableMode == RenbeTra.SmartPropertyGrid.PropertyGrid.DisableModes.Simple && this.ReadOnlyVisual == RenbeTra.SmartPropertyGrid.PropertyGrid.ReadOnlyVisuals.Disabled)
			{
				this.HideInPlaceControl();
			}
		}
		}
		/// <summary>
		/// Returns the distance in row units from the top of the view to the property, or -1 when
		/// its top edge is outside the client area. It sums HeightMultiplier over the properties
		/// from the first visible one up to the target, and returns 0 for the first visible one.
		/// </summary>
		public int GetPropertyOffset(RenbeTra.SmartPropertyGrid.PropertyEnumerator enumerator)
		{
		int offset = -1;
		Rectangle rectangle = this.GetItemRect(enumerator);
		Rectangle clientRectangle = base.ClientRectangle;
		if (rectangle.Top >= clientRectangle.Top && rectangle.Top < clientRectangle.Bottom)
		{
			RenbeTra.SmartPropertyGrid.PropertyEnumerator propertyEnumerator = this.VisibleDeepEnumerator;
			offset = 0;
			// Example: first visible multiplier 2 at stage 2 adds 1, a next property of multiplier
			// 3 adds 3, so a target third in line gets offset 4.
			while (propertyEnumerator != enumerator)
			{
				if (offset == 0)
				{
					// The first visible property may be partly scrolled off. Only its rows from
					// firstVisibleStage onward are counted. For example, HeightMultiplier 3 at
					// stage 1 adds 3.
					offset += propertyEnumerator.Property.HeightMultiplier - this.firstVisibleStage + 1;
				}
				else
				{
					offset += propertyEnumerator.Property.HeightMultiplier;
				}
				propertyEnumerator.MoveNext();
			}
		}
		return offset;
		}
		/// <summary>
		/// Advances a clone of the passed enumerator up to its RightBound and records a
		/// PropertyStyle per property, keyed by GetPropertyHashCode. The first visible row's hash
		/// and stage are stored on the states object itself. The selected row's offset, in-action
		/// control and editor focus are stored there too.
		/// </summary>
		public object CaptureState(RenbeTra.SmartPropertyGrid.PropertyEnumerator enumerator, RenbeTra.SmartPropertyGrid.PropertyGrid.PropertyStateFlags flags)
		{
		RenbeTra.SmartPropertyGrid.PropertiesStates propertiesStates = new RenbeTra.SmartPropertyGrid.PropertiesStates(flags);
		enumerator = (RenbeTra.SmartPropertyGrid.PropertyEnumerator)enumerator.Clone();
		while (enumerator != enumerator.RightBound)
		{
			int hashCode = this.propertyGrid.GetPropertyHashCode(enumerator);
			if (enumerator == this.VisibleDeepEnumerator)
			{
				propertiesStates.FirstVisibleHashCode = hashCode;
				propertiesStates.FirstVisibleStage = this.firstVisibleStage;
			}
			RenbeTra.SmartPropertyGrid.Property property = enumerator.Property;
			RenbeTra.SmartPropertyGrid.PropertyValue value = enumerator.Property.Value;
			if (property.Selected)
			{
				propertiesStates.SelectedOffset = this.GetPropertyOffset(enumerator);
				propertiesStates.InPlaceCtrlInAction = property.InPlaceCtrlInAction;
				if (this.EditorControl != null)
				{
					propertiesStates.EditorFocused = this.EditorControl.ContainsFocus;
				}
			}
			RenbeTra.SmartPropertyGrid.PropertiesStates.PropertyStyle style = new RenbeTra.SmartPropertyGrid.PropertiesStates.PropertyStyle(property.Selected, property.Visible, property.Expanded, property.HeightMultiplier, property.Tag, (value == null) ? null : value.Tag);
			// Equal hash codes are made distinct by XOR with 1, 2, 3 and so on until the key is
			// free; a second row hashing to 40 tries 41, then 41^2=43. RestoreState probes the
			// same sequence, so duplicates are matched in capture order.
			int step = 1;
			while (propertiesStates.RowStates.Contains(hashCode))
			{
				hashCode ^= step++;
			}
			// Colors, fonts and icons are recorded only under their flags, and colors and fonts
			// only when explicitly set on the property or value; otherwise those style members are
			// left unassigned.
			if ((flags & RenbeTra.SmartPropertyGrid.PropertyGrid.PropertyStateFlags.Colors) != RenbeTra.SmartPropertyGrid.PropertyGrid.PropertyStateFlags.None)
			{
				if (property.IsSetBackColor)
				{
					style.BackColor = property.BackColor;
				}
				if (property.IsSetForeColor)
				{
					style.ForeColor = property.ForeColor;
				}
				if (property.IsSetDisabledForeColor)
				{
					style.DisabledForeColor = property.DisabledForeColor;
				}
				if (property.IsSetReadOnlyForeColor)
				{
					style.ReadOnlyForeColor = property.ReadOnlyForeColor;
				}
				if (value != null)
				{
					if (value.IsSetBackColor)
					{
						style.ValueBackColor = value.BackColor;
					}
					if (value.IsSetForeColor)
					{
						style.ValueForeColor = value.ForeColor;
					}
					if (value.IsSetDisabledForeColor)
					{
						style.ValueDisabledForeColor = value.DisabledForeColor;
					}
					if (value.IsSetReadOnlyForeColor)
					{
						style.ValueReadOnlyForeColor = value.ReadOnlyForeColor;
					}
				}
			}
			if ((flags & RenbeTra.SmartPropertyGrid.PropertyGrid.PropertyStateFlags.Fonts) != RenbeTra.SmartPropertyGrid.PropertyGrid.PropertyStateFlags.None)
			{
				if (property.IsSetFont)
				{
					style.Font = property.Font;
				}
				if (value != null && value.IsSetFont)
				{
					style.ValueFont = value.Font;
				}
			}
			if ((flags & RenbeTra.SmartPropertyGrid.PropertyGrid.PropertyStateFlags.Icons) != RenbeTra.SmartPropertyGrid.PropertyGrid.PropertyStateFlags.None)
			{
				if (value != null)
				{
					style.ImageSource = value.ImageSource;
					style.Images = value.ImageList;
					style.ImageSize = value.ImageSize;
					style.ImageIndex = value.ImageIndex;
				}
				style.PropertyImageIndex = property.ImageIndex;
			}
			// The manual-disable state is kept regardless of flags, and an existing disabled
			// binding is stored as its target and member name.
			style.CanBeDisabledManually = property.CanBeDisabledManually;
			if (property.CanBeDisabledManually)
			{
				style.ManuallyEnabled = property.GetManuallyDisabledVariable();
				if (property.HasDisabledBinding)
				{
					string memberName;
					object target;
					property.GetDisabledBinding(out target, out memberName);
					style.BindingTarget = target;
					style.BindingMember = memberName;
				}
			}
			// The indexer adds the style under the key made unique above.
			propertiesStates.RowStates[hashCode] = style;
			enumerator.MoveNext();
		}
		return propertiesStates;
		}
		/// <summary>
		/// Applies and consumes the entry captured for this property. isFirstVisible compares the
		/// property's own hash, before any collision probing, with the stored first-visible hash.
		/// PropertyRestored is raised even when no entry is found.
		/// </summary>
		public virtual void RestoreState(RenbeTra.SmartPropertyGrid.PropertyEnumerator enumerator, RenbeTra.SmartPropertyGrid.PropertiesStates states, out bool isFirstVisible)
		{
		int hashCode = this.propertyGrid.GetPropertyHashCode(enumerator);
		isFirstVisible = (hashCode == states.FirstVisibleHashCode);
		// The lookup yields null for a missing key or a consumed entry. In that case the XOR
		// sequence from CaptureState is followed while keys exist, stopping at the first
		// unconsumed entry.
		object cached = states.RowStates[hashCode];
		if (cached == null)
		{
			int step = 1;
			while (states.RowStates.Contains(hashCode) && (cached = states.RowStates[hashCode]) == null)
			{
				hashCode ^= step++;
			}
		}
		if (cached != null)
		{
			// The entry is set to null rather than removed, so the key stays and a later duplicate
			// can still probe past it.
			states.RowStates[hashCode] = null;
			RenbeTra.SmartPropertyGrid.PropertiesStates.PropertyStyle style = (RenbeTra.SmartPropertyGrid.PropertiesStates.PropertyStyle)cached;
			RenbeTra.SmartPropertyGrid.Property property = enumerator.Property;
			RenbeTra.SmartPropertyGrid.PropertyValue value = property.Value;
			// HeightMultiplier and tags are restored only under their flags, though CaptureState
			// records them for every row.
			if ((states.StateFlags & RenbeTra.SmartPropertyGrid.PropertyGrid.PropertyStateFlags.HeightMultiplier) != RenbeTra.SmartPropertyGrid.PropertyGrid.PropertyStateFlags.None)
			{
				property.HeightMultiplier = style.HeightMultiplier;
			}
			if ((states.StateFlags & RenbeTra.SmartPropertyGrid.PropertyGrid.PropertyStateFlags.Tags) != RenbeTra.SmartPropertyGrid.PropertyGrid.PropertyStateFlags.None)
			{
				property.Tag = style.PropertyTag;
				if (value != null)
				{
					value.Tag = style.ValueTag;
				}
			}
			if ((states.StateFlags & RenbeTra.SmartPropertyGrid.PropertyGrid.PropertyStateFlags.Colors) != RenbeTra.SmartPropertyGrid.PropertyGrid.PropertyStateFlags.None)
			{
				property.BackColor = style.BackColor;
				property.ForeColor = style.ForeColor;
				property.DisabledForeColor = style.DisabledForeColor;
				property.ReadOnlyForeColor = style.ReadOnlyForeColor;
				if (value != null)
				{
					value.BackColor = style.ValueBackColor;
					value.ForeColor = style.ValueForeColor;
					value.DisabledForeColor = style.ValueDisabledForeColor;
					value.ReadOnlyForeColor = style.ValueReadOnlyForeColor;
				}
			}
			if ((states.StateFlags & RenbeTra.SmartPropertyGrid.PropertyGrid.PropertyStateFlags.Fonts) != RenbeTra.SmartPropertyGrid.PropertyGrid.PropertyStateFlags.None)
			{
				property.Font = style.Font;
				// The value font is left as is while ShowDefaultValues is on.
				if (value != null && !this.propertyGrid.ShowDefaultValues)
				{
					value.Font = style.ValueFont;
				}
			}
			if ((states.StateFlags & RenbeTra.SmartPropertyGrid.PropertyGrid.PropertyStateFlags.Icons) != RenbeTra.SmartPropertyGrid.PropertyGrid.PropertyStateFlags.None)
			{
				if (value != null)
				{
					value.ImageSource = style.ImageSource;
					value.ImageIndex = style.ImageIndex;
					value.ImageList = style.Images;
					value.ImageSize = style.ImageSize;
				}
				property.ImageIndex = style.PropertyImageIndex;
			}
			// A stored binding is set up again. Otherwise the saved manual state is applied and
			// SetDisabledBinding is called with true.
			if (style.CanBeDisabledManually)
			{
				if (style.BindingTarget != null)
				{
					enumerator.Property.SetDisabledBinding(enumerator, style.BindingTarget, style.BindingMember);
				}
				else
				{
					this.SetManuallyDisabled(enumerator, style.ManuallyEnabled);
					enumerator.Property.SetDisabledBinding(enumerator, true);
				}
			}
			// A hidden property is only hidden; expansion and selection are restored for visible
			// properties only.
			if (!style.Visible)
			{
				this.ShowProperty(enumerator, false);
			}
			else
			{
				this.ExpandProperty(enumerator, style.Expanded);
				if (style.Selected)
				{
					this.SelectPropertyCore(enumerator);
					// If the editor is still tied to another enumerator after selection, it is
					// repointed here and the saved in-action control is put back on the property.
					// The editor regains focus when it had focus at capture.
					if (this.EditorControl != null && (this.EditorControl as RenbeTra.SmartPropertyGrid.IInPlaceControl).OwnerPropertyEnumerator != enumerator)
					{
						(this.EditorControl as RenbeTra.SmartPropertyGrid.IInPlaceControl).OwnerPropertyEnumerator = enumerator;
						enumerator.Property.InPlaceCtrlInAction = states.InPlaceCtrlInAction;
					}
					if (this.EditorControl != null && states.EditorFocused)
					{
						this.propertyGrid.ActiveControl = this.EditorControl;
						this.propertyGrid.ActiveControl.Focus();
					}
				}
			}
		}
		this.propertyGrid.OnPropertyRestored(new PropertyRestoredEventArgs(enumerator));
		}
	}
}
