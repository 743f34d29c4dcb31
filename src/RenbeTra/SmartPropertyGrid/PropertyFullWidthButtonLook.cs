/*
 * Paints a property's value cell as a single button spanning the full width, with a centered
 * caption. AttachProperty takes the caption from a ButtonSettingsAttribute on the property's value
 * or, failing that, from one on the parent's value whose ChildPropertyName equals this property's
 * name. If neither is found, the current caption is kept. OnDraw draws the button through the
 * grid's DrawManager, then the caption, via Win32 or GDI+ depending on
 * SmartPropertyGrid.UseGDIPlus.
 */
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace RenbeTra.SmartPropertyGrid
{
    /// <summary>
    /// Property look type that draws a button over the full width of the value
    /// </summary>
    public class PropertyFullWidthButtonLook : PropertyLook
    {
        /// <summary>
        /// The only constructor overwrites this initializer, so the caption starts as the
        /// constructor argument, which may be null.
        /// </summary>
        private string _buttonText = "Click me!";

        /// <summary>
        /// Constructor
        /// </summary>
        public PropertyFullWidthButtonLook(string buttonText)
        {
            _buttonText = buttonText;
        }

        /// <summary>
        /// Text displayed in the button
        /// </summary>
        public string ButtonText
        {
            get
            {
                return _buttonText;
            }
            set
            {
                _buttonText = value;
            }
        }

        /// <summary>
        /// <see cref="PropertyLook.AttachProperty(PropertyEnumerator)"/>
        /// </summary>
        public override void AttachProperty(PropertyEnumerator propEnum)
        {
            // Sets a custom ButtonText if defined in the object via the ButtonSettings attribute
            ButtonSettingsAttribute buttonSettings = (ButtonSettingsAttribute)(propEnum.Property.Value.GetAttribute(typeof(ButtonSettingsAttribute)));
            // An attribute on the value itself takes precedence, so the parent is searched only
            // when none is found there.
            if (buttonSettings == null)
            {
                // Look for a ButtonSetttings on the parent object with the ChildPropertyName set to this property name
                if (propEnum.Parent.Property != null)
                {
                    if (propEnum.Parent.Property.Value != null)
                    {
                        System.Collections.ArrayList attrs = propEnum.Parent.Property.Value.GetAttributes(typeof(ButtonSettingsAttribute));
                        foreach (object at in attrs)
                        {
                            ButtonSettingsAttribute at2 = (ButtonSettingsAttribute)at;
                            // Matches by exact property name, and the first matching attribute
                            // wins.
                            if (at2.ChildPropertyName == propEnum.Property.Name)
                            {
                                buttonSettings = at2;
                                break;
                            }
                        }
                    }
                }
            }
            if (buttonSettings != null)
            {
                // A null ButtonText here makes OnDraw fall back to the value's DisplayString.
                _buttonText = buttonSettings.ButtonText;
            }
        }

        /// <summary>
        /// <see cref="PropertyLook.OnDraw" />
        /// </summary>
        public override void OnDraw(Graphics graphics, Rectangle valueRect, Color textColor, PropertyEnumerator propEnum, string drawAnotherString, bool multipleTexts, PropertyValue.DrawValueIn drawValueIn)
        {
            PropertyValue pValue = propEnum.Property.Value;

            // Draw button
            pValue.Grid.DrawManager.DrawButton(graphics, pValue.Grid, valueRect, false, false, drawValueIn);

            // Draw text
            if (SmartPropertyGrid.UseGDIPlus == false)
            {
                // valueRect is a by-value parameter, so passing it by ref does not affect the
                // caller's rectangle.
                Win32Calls.DrawText(graphics, _buttonText == null ? pValue.DisplayString : _buttonText, ref valueRect, pValue.Font, pValue.Grid.DrawManager.GetButtonTextColor(), TextFormatFlags.SingleLine | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
            else
            {
                // Cloned so that changing the alignment does not alter the shared GenericDefault
                // instance; the clone is disposed below.
                StringFormat sf = (StringFormat)StringFormat.GenericDefault.Clone();
                sf.Alignment = StringAlignment.Center;
                sf.LineAlignment = StringAlignment.Center;
                using (Brush brush = new System.Drawing.SolidBrush(pValue.Grid.DrawManager.GetButtonTextColor()))
                    graphics.DrawString(_buttonText == null ? pValue.DisplayString : _buttonText, pValue.Font, brush, valueRect, sf);
                sf.Dispose();
            }
        }
    }
}
