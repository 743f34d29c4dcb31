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
		/// Current property
		/// </summary>
		internal int CurrentIndex;
		/// <summary>
		/// Previous Selected property
		/// </summary>
		internal int PreviousIndex;
		/// <summary>
		/// Level
		/// </summary>
		internal int Level;
		/// <summary>
		/// Owner control
		/// </summary>
		internal Control OwnerControl;
		/// <summary>
		/// Dirty flag
		/// </summary>
		internal bool IsDirty;
		/// <summary>
		/// Value cache
		/// </summary>
		internal Hashtable ValueCache = new Hashtable();

		/// <summary>
		/// Constructor of the PropertiesStates class
		/// </summary>
		/// <param name="flags">Property state for all properties</param>
		public PropertiesStates(PropertyGrid.PropertyStateFlags flags)
		{
			this.StateFlags = flags;
			// -1 means no property is current yet.
			CurrentIndex = -1;
		}

		/// <summary>
		/// A class for storing the display states of a property
		/// </summary>
		internal class PropertyStyle
		{
			public bool IsEnabled;
			public bool IsExpandable;
			public bool IsReadOnly;
			public int Indent;
			public object Value;
			public object DefaultValue;
			public Color BackColor;
			public Color ForeColor;
			public Color SelectionBackColor;
			public Color SelectionForeColor;
			public Font Font;
			public Color CategoryBackColor;
			public Color CategoryForeColor;
			public Color BorderColor;
			public Color LineColor;
			public Font BoldFont;
			public PropertyGrid.ImageSources ImageSource;
			public ImageList Images;
			public int ImageIndex;
			public Size ImageSize;
			public int RowHeight;
			public bool IsCollapsed;
			public bool IsModified;
			public object Tag;
			public string Label;
			
			/// <summary>
			/// Only these six fields are set here; colors, fonts, images, sizes and the label keep
			/// their defaults (Color.Empty, null or 0) until assigned.
			/// </summary>
			public PropertyStyle(bool isEnabled, bool isExpandable, bool isReadOnly, int indent, object value, object defaultValue)
			{
				this.IsEnabled = isEnabled;
				this.IsExpandable = isExpandable;
				this.IsReadOnly = isReadOnly;
				this.Indent = indent;
				this.Value = value;
				this.DefaultValue = defaultValue;
			}
		}
	}
}
