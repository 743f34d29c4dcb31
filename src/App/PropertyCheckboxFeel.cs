using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using RenbeTra.SmartPropertyGrid;

namespace App
{
  /// <summary>
  /// Feel that edits a value with check boxes (PropInPlaceCheckbox): a bool, a nullable bool,
  /// a flags enum, an ArrayList or a two-valued property.
  /// </summary>
  internal class PropertyCheckboxFeel : PropertyFeel
  {
    public PropertyCheckboxFeel(RenbeTra.SmartPropertyGrid.PropertyGrid ctrl)
      : base(ctrl)
    {
    }

    /// <summary>
    /// A flags enum or an ArrayList shows one box per displayed value, one row each, so the
    /// property gets as many rows as it has boxes.
    /// </summary>
    public override void AttachProperty(PropertyEnumerator propEnum)
    {
      PropertyValue value = propEnum.Property.Value;
      if (value.UnderlyingType.IsEnum || typeof(ArrayList).IsAssignableFrom(value.UnderlyingType))
        propEnum.Property.HeightMultiplier = Math.Max(1, value.GetDisplayedValues().Length);
    }

    public override Control ShowControl(Rectangle valueRect, PropertyEnumerator propEnum)
    {
      // The check box control is built once, hidden, and reused for later properties.
      if (mInPlaceCtrl == null)
      {
        PropInPlaceCheckbox checkbox = new PropInPlaceCheckbox();
        checkbox.Visible = false;
        checkbox.Parent = mParentWnd;
        mInPlaceCtrl = checkbox;
      }

      NotifyInPlaceControlCreated(propEnum);

      ((PropInPlaceCheckbox)mInPlaceCtrl).OwnerPropertyEnumerator = propEnum;
      mInPlaceCtrl.Font = propEnum.Property.Value.Font;
      MoveControl(valueRect, propEnum);

      return base.ShowControl(valueRect, propEnum);
    }
  }
}
