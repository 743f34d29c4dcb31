using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;
using System.Collections;

namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// Class describing a grid states for each property
	/// </summary>
	public class PropertiesStates
	{
		/// <summary>
		/// The flags.
		/// </summary>
		internal PropertyGrid.PropertyStateFlags StateFlags;
		/// <summary>
		/// Row offset of the selected property
		/// </summary>
		internal int SelectedOffset;
		/// <summary>
		/// Hash code of the first visible property
		/// </summary>
		internal int FirstVisibleHashCode;
		/// <summary>
		/// Row of the first visible property shown at the top
		/// </summary>
		internal int FirstVisibleStage;
		/// <summary>
		/// In-place control of the selected property
		/// </summary>
		internal Control InPlaceCtrlInAction;
		/// <summary>
		/// True when the in-place editor had the focus
		/// </summary>
		internal bool EditorFocused;
		/// <summary>
		/// State of each property by its hash code
		/// </summary>
		internal Hashtable RowStates = new Hashtable();

		/// <summary>
		/// Constructor of the PropertiesStates class
		/// </summary>
		/// <param name="flags">Property state for all properties</param>
		public PropertiesStates(PropertyGrid.PropertyStateFlags flags)
		{
			this.StateFlags = flags;
			// -1 means no property is selected yet.
			SelectedOffset = -1;
		}

		/// <summary>
		/// A class for storing the display states of a property
		/// </summary>
		internal class PropertyStyle
		{
			public bool Selected;
			public bool Visible;
			public bool Expanded;
			public int HeightMultiplier;
			public object PropertyTag;
			public object ValueTag;
			public Color BackColor;
			public Color ForeColor;
			public Color DisabledForeColor;
			public Color ReadOnlyForeColor;
			public Font Font;
			public Color ValueBackColor;
			public Color ValueForeColor;
			public Color ValueDisabledForeColor;
			public Color ValueReadOnlyForeColor;
			public Font ValueFont;
			public PropertyGrid.ImageSources ImageSource;
			public ImageList Images;
			public int ImageIndex;
			public Size ImageSize;
			public int PropertyImageIndex;
			public bool CanBeDisabledManually;
			public bool ManuallyEnabled;
			public object BindingTarget;
			public string BindingMember;
			
			/// <summary>
			/// Only these six fields are set here; colors, fonts, images, the manual switch and its
			/// binding keep their defaults (Color.Empty, null or 0) until assigned.
			/// </summary>
			public PropertyStyle(bool selected, bool visible, bool expanded, int heightMultiplier, object propertyTag, object valueTag)
			{
				this.Selected = selected;
				this.Visible = visible;
				this.Expanded = expanded;
				this.HeightMultiplier = heightMultiplier;
				this.PropertyTag = propertyTag;
				this.ValueTag = valueTag;
			}
		}
	}
}
