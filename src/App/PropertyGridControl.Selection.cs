/*
 * Handles row selection and the in-place value editor for the inner grid control.
 * SelectPropertyCore is the central path: it drops the marks left in changedItems, raises
 * PropertySelecting on the owning grid, moves currentEnumerator, shows or hides the editor,
 * repaints and raises PropertySelected. ShowInPlaceControl asks the row's feel to build an editor
 * over the value column and turns on the keyboard, mouse and message hooks while it is shown.
 * HideInPlaceControl undoes that, and the hideInProgress flag makes a nested call return at once.
 * The focus and select-all helpers reach the text either through the editor's TextBox or by
 * treating the editor itself as a TextBoxBase.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel.Design;
using Microsoft.Win32;
using RenbeTra.SmartPropertyGrid;
using PropertyGrid = RenbeTra.SmartPropertyGrid.PropertyGrid;

namespace App {
  #region class PropertyGridControl

  internal partial class PropertyGridControl : Control, IKeyboardHookHandler, IMouseHookHandler, IMessageHookHandler {

    private void SelectPropertyCore(PropertyEnumerator propEnumerator, Point mouseDownPoint = default(Point)) {

      // A target with no property, such as the end position, skips this check; a real row that
      // cannot be selected leaves everything unchanged.
      if ((propEnumerator.Property != null) && !IsSelectable(propEnumerator)) {
        return;
      }

      bool selectionCleared = false;
      // While a value is being updated the marks are kept. Otherwise every marked row except the
      // current one is deselected, and clearing the list counts as a change even when the same row
      // is picked again.
      if (!isUpdatingValue && (changedItems.Count > 0)) {
        foreach (PropertyVisibleDeepEnumerator item in changedItems) {
          if (item != currentEnumerator) {
            item.Property.Selected = false;
          }
        }
        changedItems.Clear();
        selectionCleared = true;
      }

      // For example, picking the current row again after two rows were marked still raises both
      // events.
      bool selectionChanged = (currentEnumerator != propEnumerator) || selectionCleared;
      PropertyEnumerator previousEnumerator = currentEnumerator;
      PropertySelectingEventArgs selectingArgs = new PropertySelectingEventArgs(propEnumerator, previousEnumerator);
      if (selectionChanged) {
        // A handler can set Handled to veto the move; the code below then leaves currentEnumerator
        // and the editor as they were.
        this.propertyGrid.OnPropertySelecting(selectingArgs);
      }

      // This branch is for a real row. If the row is already selected in tab mode with auto focus,
      // the editor is refocused and its text is selected.
      if ((propEnumerator != propEnumerator.RightBound) && (propEnumerator.RightBound != null)) {
        if (selectionChanged) {
          if (!selectingArgs.Handled) {
            if (currentEnumerator != currentEnumerator.RightBound) {
              currentEnumerator.Property.Selected = false;
            }
            // The stored enumerator is a visible deep one with both restrictions lifted, so later
            // navigation walks the whole grid and not only this row's subtree.
            currentEnumerator = propEnumerator.GetVisibleDeepEnumerator();
            currentEnumerator.RestrictedToThisLevelAndUnder = false;
            currentEnumerator.RestrictedToThisPropertyAndUnder = false;
            if (this.IsHandleCreated) {
              EnsureVisible(propEnumerator);
              if (this.ContainsFocus) {
                Rectangle currentClientRect = this.ClientRectangle;
                Rectangle propertyRectValue = GetItemRect(propEnumerator);
                // After EnsureVisible, the editor is shown only if the row overlaps the client
                // area vertically; otherwise it is hidden and the grid keeps the focus.
                if ((propertyRectValue.Top < currentClientRect.Bottom) &&
                    (propertyRectValue.Bottom > currentClientRect.Top)) {
                  ShowInPlaceControl(propEnumerator, mouseDownPoint);
                }
                else {
                  HideInPlaceControl();
                  this.Focus();
                }
              }
            }
            currentEnumerator.Property.Selected = true;
          }
        }
        else if ((this.propertyGrid.NavigationKeyMode == PropertyGrid.NavigationKeyModes.TabKey) &&
                 ((this.propertyGrid.TabKeyNavigationMode & PropertyGrid.TabKeyNavigationModes.TabKeyWithAutoFocus) != 0) &&
                 this.ContainsFocus && (inPlaceControl != null)) {
          if (!inPlaceControl.ContainsFocus) {
            FocusInPlaceEditor();
          }
          SelectAllInPlaceText();
        }
      }
      else if (selectionChanged && !selectingArgs.Handled) {
        // The target is the end position, so the editor is hidden and no row stays selected.
        if (this.IsHandleCreated) {
          HideInPlaceControl();
        }
        if (currentEnumerator.Property != null) {
          currentEnumerator.Property.Selected = false;
        }
        currentEnumerator = propEnumerator.GetVisibleDeepEnumerator();
        currentEnumerator.RestrictedToThisLevelAndUnder = false;
        currentEnumerator.RestrictedToThisPropertyAndUnder = false;
      }

      if (selectionChanged && !selectingArgs.Handled) {
        if (this.IsHandleCreated) {
          // With comments shown, the outer grid is refreshed so its comments area also repaints
          // for the new row.
          if (this.propertyGrid.CommentsVisibility) {
            this.propertyGrid.Refresh();
          }
          else {
            this.Refresh();
          }
        }
        this.propertyGrid.OnPropertySelected(new PropertySelectedEventArgs(currentEnumerator, previousEnumerator));
      }
    }

    public void SelectProperty(PropertyEnumerator propEnumerator, bool selectAll) {
      
      SelectPropertyCore(propEnumerator, Point.Empty);
      
      // SelectPropertyCore may have been vetoed, so this works on whatever editor is shown now.
      if (propEnumerator.Property != null) {
        if (EditorControl != null) {
          TextBox textBox = (EditorControl as IInPlaceControl).TextBox;
          if (!EditorControl.ContainsFocus) {
            propertyGrid.ActiveControl = EditorControl;
          }
          else if (textBox != null && !textBox.Focused) {
            textBox.Focus();
          }
          if (selectAll) {
            SelectAllInPlaceText();
          }
          else {
            if (textBox != null) {
              // Without selectAll, the caret goes to the end of the text and nothing is selected.
              textBox.Select(textBox.Text.Length,0);
            }
          }
        }
      }
    }

    public void HideInPlaceControl() {
      if (hideInProgress) {
        return;
      }

      hideInProgress = true;
      if ((inPlaceControl != null) && inPlaceControl.IsHandleCreated) {
        if (inPlaceControl.ContainsFocus) {
          // Focus goes back to the grid before the editor is hidden, so a hidden control does not
          // keep it.
          this.propertyGrid.ActiveControl = this;
        }
        inPlaceControl.Hide();
        inPlaceControl.GotFocus -= new EventHandler(OnEditorGotFocus);
        this.propertyGrid.OnInPlaceCtrlHidden(new InPlaceCtrlVisibleEventArgs((inPlaceControl as IInPlaceControl).OwnerPropertyEnumerator, inPlaceControl));
        inPlaceControl = null;
        // The hooks are turned off only when an editor was actually hidden.
        this.keyboardHook.IsHooked = false;
        this.mouseHook.IsHooked = false;
        this.messageHook.IsHooked = false;
      }
      hideInProgress = false;
    }

    public void ShowInPlaceControl(PropertyEnumerator propEnumerator) {
      ShowInPlaceControl(propEnumerator, Point.Empty);
    }

    public void ShowInPlaceControl(PropertyEnumerator propEnumerator, Point mouseDownPoint) {

      if (propEnumerator.Property == null) {
        return;
      }
      if (!this.ContainsFocus) {
        return;
      }

      // In NoValueSelection mode no editor appears unless AllowSelectWhenDisabled is set.
      if (!AllowSelectWhenDisabled && (DisableMode == PropertyGrid.DisableModes.NoValueSelection)) {
        return;
      }

      if (propEnumerator.Property.Enabled) {
        if (this.Parent.ContainsFocus || this.Parent.Focused) {
				  // Any previous editor is removed first, so at most one is shown.
				  HideInPlaceControl();
				  Rectangle propertyRectValue = GetItemRect(propEnumerator); 
          Rectangle currentClientRect = this.ClientRectangle;

          if ((propertyRectValue.Top < currentClientRect.Bottom) && 
              (propertyRectValue.Bottom > currentClientRect.Top)) {
            // The value column starts past the label, a one-pixel line, ExtraWidth and another
            // pixel. For example, LabelWidth 100 with ExtraWidth 16 moves X right by 118 and
            // shrinks Width by 118.
            propertyRectValue.X     += LabelWidth + 1 + this.ExtraWidth + 1;
            propertyRectValue.Width -= LabelWidth + 1 + this.ExtraWidth + 1;

            if ((propEnumerator.Property.Feel != null) && (propEnumerator.Property.Feel != PropertyFeel.Empty)) {
              // The hooks are on before ShowControl runs and are turned back off if the feel
              // returns no control.
              this.mouseHook.IsHooked  = true;
              this.keyboardHook.IsHooked  = true;
              this.messageHook.IsHooked   = true;
              inPlaceControl = propEnumerator.Property.Feel.ShowControl(propertyRectValue, propEnumerator);
              if (inPlaceControl != null) {
                this.propertyGrid.OnInPlaceCtrlVisible(new InPlaceCtrlVisibleEventArgs(propEnumerator, inPlaceControl));
                inPlaceControl.GotFocus += new EventHandler(OnEditorGotFocus);
              }
              else {
                this.mouseHook.IsHooked  = false;
                this.keyboardHook.IsHooked  = false;
                this.messageHook.IsHooked   = false;
              }
              if (!this.keepsSelection) {
                if ((this.propertyGrid.NavigationKeyMode == PropertyGrid.NavigationKeyModes.TabKey) &&
                    ((this.propertyGrid.TabKeyNavigationMode & PropertyGrid.TabKeyNavigationModes.TabKeyWithAutoFocus) != 0)) {
                  if (this.EditorControl != null) {
                    // The code checks whether the click that led here fell on the editor. If it
                    // did and ShouldFocusEditor rejects the editor-relative point, the click
                    // passes through instead of focusing the editor.
                    propertyRectValue = this.inPlaceControl.Bounds;
                    Point mousePoint = this.PointToScreen(mouseDownPoint);
                    mousePoint = this.inPlaceControl.PointToClient(mousePoint);

                    if (propertyRectValue.Contains(mouseDownPoint) && !ShouldFocusEditor(mousePoint)) {
                      this.propertyGrid.ClickThroughInProgress = true;
                    }
                    else {
                      this.propertyGrid.ActiveControl = EditorControl;
                    }

                    // The flag is reset at once, and the text is selected only when the editor was
                    // given the focus.
                    if (this.propertyGrid.ClickThroughInProgress) {
                      this.propertyGrid.ClickThroughInProgress = false;
                    }
                    else {
                      SelectAllInPlaceText();
                    }
                  }
                }
              }
            }
          }
          return;
        }
      }

      // Reached when the property is disabled or the parent lacks focus; any shown editor is
      // hidden.
      HideInPlaceControl();
    }

    public void FocusInPlaceEditor() {
      if (inPlaceControl != null) {
        // An editor with an inner text box focuses that box, a bare TextBoxBase is focused itself,
        // and any other editor is left alone.
        if ((inPlaceControl as IInPlaceControl).TextBox != null) {
          (inPlaceControl as IInPlaceControl).TextBox.Focus();
          return;
        }

        if (inPlaceControl is TextBoxBase) {
          inPlaceControl.Focus();
        }
      }
    }

    public void SelectAllInPlaceText() {
      if (inPlaceControl != null) {
        TextBoxBase tb = (inPlaceControl as IInPlaceControl).TextBox;
        if (tb == null) {
          tb = inPlaceControl as TextBoxBase;
        }
        bool handled = false;
        if (tb != null) {
          // The outer grid gets the first chance; SelectAll runs here only when
          // OnHandlesSelectAllText returns false.
          handled = propertyGrid.OnHandlesSelectAllText(tb, (inPlaceControl as IInPlaceControl).OwnerPropertyEnumerator);
        }
        if (!handled) {
          if ((inPlaceControl as IInPlaceControl).TextBox != null) {
            (inPlaceControl as IInPlaceControl).TextBox.SelectAll();
            return;
          }

          if (inPlaceControl is TextBoxBase) {
            (inPlaceControl as TextBoxBase).SelectAll();
          }
        }
      }
    }

    protected override bool IsInputChar(char charCode) {
      // Every character is passed to the control's key events instead of dialog processing.
      return true;
    }

    protected override bool IsInputKey(Keys keyData) {
      // Only unmodified arrows match, since keyData carries modifier bits; Shift+Down, for
      // example, falls through to the base class.
      if (keyData == Keys.Down) {
        return true;
      }

      if (keyData == Keys.Up) {
        return true;
      }

      if (keyData == Keys.Right) {
        return true;
      }

      if (keyData == Keys.Left) {
        return true;
      }

      return base.IsInputKey(keyData);
    }
  }

  #endregion
}
