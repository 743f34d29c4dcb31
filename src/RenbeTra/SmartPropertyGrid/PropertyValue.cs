using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;

namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// The value shown in a property row: read from and written to one or several target
	/// instances (PropertyValueIndirect) or held by the grid (PropertyValueManaged), converted to
	/// and from text with the value's TypeConverter.
	/// </summary>
	public abstract class PropertyValue
	{
		#region Enums
		[Flags]
		public enum ValueValidationResult
		{
			None = 0,
			Validated = 1,
			PreviousValueRestored = 2,
			ErrorCode = 0x100,
			ValidatorFailed = 0x100 | 4,
			ExceptionByClient = 0x100 | 8,
			TypeConverterFailed = 0x100 | 16
		}

		public enum DrawValueIn
		{
			None,
			Grid,
			InPlaceCtrl
		}
		#endregion

		#region Fields
		private readonly Attribute[] mAttributes;
		private PropertyEnumerator mOwnerEnumerator;
		private PropertyLook mLook;
		private Color mBackColor = Color.Empty, mForeColor = Color.Empty, mDisabledForeColor = Color.Empty, mReadOnlyForeColor = Color.Empty;
		private Font mFont;
		#endregion

		protected PropertyValue(PropertyGrid grid, Attribute[] attributes)
		{
			Grid = grid;
			mAttributes = attributes ?? new Attribute[0];
			ImageIndex = -1;
			EditboxLeftMargin = -1;
		}

		#region Targets (implemented by the value kinds)
		internal abstract int TargetCount { get; }
		internal abstract object GetValueAt(int index);
		internal abstract void SetValueAt(int index, object value);
		public abstract object[] TargetInstances { get; }
		public abstract Type UnderlyingType { get; }
		public abstract TypeConverter TypeConverter { get; }
		public abstract string DisplayName { get; }

		public virtual PropertyDescriptor PropertyDescriptor
		{
			get { return null; }
		}

		internal virtual IEnumerable DescriptorAttributes
		{
			get { return new Attribute[0]; }
		}

		internal virtual bool DescriptorReadOnly
		{
			get { return false; }
		}

		public object TargetInstance
		{
			get { return TargetInstances[0]; }
		}

		public object InnerValue
		{
			get { return GetValue(); }
		}

		public object GetValue()
		{
			return GetValueAt(0);
		}
		#endregion

		#region Identity and links
		public int Id { get; internal set; }

		public PropertyGrid Grid { get; set; }

		/// <summary>
		/// The property holding this value (set when the value is given to the property).
		/// </summary>
		internal Property Owner { get; set; }

		/// <summary>
		/// The position of the owning property; a copy of the given enumerator is kept.
		/// </summary>
		public PropertyEnumerator OwnerEnumerator
		{
			get { return mOwnerEnumerator; }
			set { mOwnerEnumerator = value == null ? null : (PropertyEnumerator)value.Clone(); }
		}

		public PropertyLook Look
		{
			get { return mLook; }
			set
			{
				mLook = value;
				if (value != null)
				{
					value.Value = this;
					if (mOwnerEnumerator != null)
						value.AttachProperty(mOwnerEnumerator);
				}
			}
		}

		public PropertyFeel Feel
		{
			get { return mFeel; }
			set
			{
				mFeel = value;
				if (value != null && mOwnerEnumerator != null)
					value.AttachProperty(mOwnerEnumerator);
			}
		}
		private PropertyFeel mFeel;

		public PropertyValidatorBase Validator { get; set; }

		private bool mNoLinkWithChildren = true;
		public bool NoLinkWithChildren
		{
			get { return mNoLinkWithChildren; }
			set { mNoLinkWithChildren = value; }
		}

		public bool ScrollValueOnTextboxDoubleClick { get; set; }

		public object Tag { get; set; }

		public object PreviousValue { get; set; }

		public Exception LastExceptionByClient { get; private set; }

		/// <summary>
		/// Left margin of the in-place edit box; -1 keeps the grid's global text margin.
		/// </summary>
		public int EditboxLeftMargin { get; set; }
		#endregion

		#region Attributes
		/// <summary>
		/// Attributes asked for at run time through the grid's PropertyValueAttributesNeeded event.
		/// </summary>
		public Attribute[] DynamicAttributes { get; set; }

		/// <summary>
		/// True when the grid has a PropertyValueAttributesNeeded handler to ask.
		/// </summary>
		public bool NeedsDynamicAttributes
		{
			get { return Grid != null && Grid.HasPropertyValueAttributesNeededHandlers; }
		}

		private IEnumerable[] AttributeSources
		{
			get { return new IEnumerable[] { DescriptorAttributes, mAttributes, DynamicAttributes ?? new Attribute[0] }; }
		}

		/// <summary>
		/// The first attribute of the type (or derived from it): descriptor's, then the ones given
		/// at construction, then the dynamic ones.
		/// </summary>
		public Attribute GetAttribute(Type type)
		{
			foreach (IEnumerable source in AttributeSources)
				foreach (Attribute a in source)
					if (type.IsInstanceOfType(a))
						return a;
			return null;
		}

		public ArrayList GetAttributes(Type type)
		{
			ArrayList list = new ArrayList();
			foreach (IEnumerable source in AttributeSources)
				foreach (Attribute a in source)
					if (type.IsInstanceOfType(a))
						list.Add(a);
			return list;
		}

		public bool ReadOnly
		{
			get
			{
				if (DescriptorReadOnly)
					return true;
				foreach (ReadOnlyAttribute a in GetAttributes(typeof(ReadOnlyAttribute)))
					if (a.IsReadOnly)
						return true;
				return false;
			}
		}

		/// <summary>
		/// Read-only itself, or under an ancestor whose value has ReadOnlyChildPropertiesAttribute.
		/// </summary>
		public bool IsReadOnly(PropertyEnumerator propEnum)
		{
			if (ReadOnly)
				return true;
			for (PropertyEnumerator p = propEnum.Parent; p != p.RightBound; p = p.Parent)
				if (p.Property.Value != null && p.Property.Value.GetAttribute(typeof(ReadOnlyChildPropertiesAttribute)) != null)
					return true;
			return false;
		}
		#endregion

		#region Conversion
		public CultureInfo CultureInfo
		{
			get { return CultureInfo.CurrentCulture; }
		}

		public ITypeDescriptorContext GetTypeDescriptorContext(PropertyEnumerator propEnum)
		{
			return new Context(this);
		}

		public string ConvertValueToDisplayedString(object value)
		{
			return TypeConverter.ConvertToString(new Context(this), CultureInfo, value);
		}

		public object ConvertDisplayedStringToValue(string text)
		{
			return TypeConverter.ConvertFromString(new Context(this), CultureInfo, text);
		}

		public object[] GetStandardValues()
		{
			Context context = new Context(this);
			if (!TypeConverter.GetStandardValuesSupported(context))
				return new object[0];
			ICollection values = TypeConverter.GetStandardValues(context);
			object[] result = new object[values == null ? 0 : values.Count];
			if (values != null)
				values.CopyTo(result, 0);
			return result;
		}

		public string[] GetDisplayedValues()
		{
			object[] values = GetStandardValues();
			string[] result = new string[values.Length];
			for (int i = 0; i < values.Length; i++)
				result[i] = ConvertValueToDisplayedString(values[i]);
			return result;
		}

		/// <summary>
		/// The value with its text. When the targets hold different values the value is a
		/// MultipleValuesException and the text is empty; a failure to read gives the exception.
		/// </summary>
		public MetaValue MetaValue
		{
			get
			{
				try
				{
					object first = GetValueAt(0);
					string text = ConvertValueToDisplayedString(first);
					bool multipleValues = false, multipleTexts = false;
					for (int i = 1; i < TargetCount; i++)
					{
						object other = GetValueAt(i);
						if (!Equals(first, other))
						{
							multipleValues = true;
							multipleTexts |= ConvertValueToDisplayedString(other) != text;
						}
					}
					if (multipleValues)
						return new MetaValue(new MultipleValuesException(), "", multipleTexts, false);
					return new MetaValue(first, text, false, false);
				}
				catch (Exception e)
				{
					Exception shown = (e is TargetInvocationException && e.InnerException != null) ? e.InnerException : e;
					return new MetaValue(shown, shown.Message, false, true);
				}
			}
		}

		public string DisplayString
		{
			get { return MetaValue.Text; }
		}

		public bool HasMultipleValues
		{
			get { return MetaValue.HasMultipleValues; }
		}
		#endregion

		#region Setting the value
		public static bool IsErrorCode(ValueValidationResult result)
		{
			return (result & ValueValidationResult.ErrorCode) != 0;
		}

		public ValueValidationResult SetValue(object value)
		{
			return SetValueFromInPlaceCtrl(ref value, null);
		}

		/// <summary>
		/// Sets the value on every target. PropertyChanging is raised first (a handler may cancel
		/// or replace the value), then the validator is checked. With an additional value key the
		/// value added to the owning property under that key is set instead.
		/// </summary>
		public ValueValidationResult SetValueFromInPlaceCtrl(ref object value, object additionalValueKey)
		{
			LastExceptionByClient = null;
			PropertyValue target = this;
			if (additionalValueKey != null && Owner != null && Owner.AddedValues[additionalValueKey] is PropertyValue)
				target = (PropertyValue)Owner.AddedValues[additionalValueKey];

			PropertyChangingEventArgs args = additionalValueKey == null ? new PropertyChangingEventArgs(OwnerEnumerator, value)
				: new PropertyChangingEventArgs(OwnerEnumerator, value, additionalValueKey);
			Grid.OnPropertyChanging(args);
			if (args.Cancel)
				return ValueValidationResult.PreviousValueRestored;
			value = args.NewValue;

			if (Validator != null && !Validator.Check(OwnerEnumerator, value, false))
				return ValueValidationResult.ValidatorFailed;

			try
			{
				for (int i = 0; i < target.TargetCount; i++)
					target.SetValueAt(i, value);
			}
			catch (Exception e)
			{
				LastExceptionByClient = (e is TargetInvocationException && e.InnerException != null) ? e.InnerException : e;
				return ValueValidationResult.ExceptionByClient;
			}
			return ValueValidationResult.Validated;
		}
		#endregion

		#region Children
		private PropertyDescriptorCollection GetChildDescriptors(object target)
		{
			Context context = new Context(this);
			Attribute[] filter = { BrowsableAttribute.Yes };
			if (TypeConverter.GetPropertiesSupported(context))
				return TypeConverter.GetProperties(context, target, filter);
			return TypeDescriptor.GetProperties(target, filter);
		}

		public bool HasChildValues(PropertyEnumerator propEnum, object[] targets, PropertyDescriptor descriptor)
		{
			return GetChildValues(propEnum, targets, descriptor).Length > 0;
		}

		/// <summary>
		/// One value per child property of the targets (the nested objects read from this value's
		/// targets); with several targets only the children they all have, by name and type.
		/// </summary>
		public PropertyValue[] GetChildValues(PropertyEnumerator propEnum, object[] targets, PropertyDescriptor descriptor)
		{
			PropertyDescriptorCollection[] all = new PropertyDescriptorCollection[targets.Length];
			for (int i = 0; i < targets.Length; i++)
				all[i] = GetChildDescriptors(targets[i]) ?? PropertyDescriptorCollection.Empty;
			ArrayList values = new ArrayList();
			foreach (PropertyDescriptor child in all[0])
			{
				PropertyDescriptor[] descriptors = App.DescriptorCollection.FindShared(child, all);
				if (descriptors != null)
					values.Add(new PropertyValueIndirect(Grid, this, targets, descriptors));
			}
			return (PropertyValue[])values.ToArray(typeof(PropertyValue));
		}
		#endregion

		#region Appearance
		public Color BackColor
		{
			get
			{
				if (IsSetBackColor)
					return mBackColor;
				return Grid.InternalGrid.HasEditorBackColor ? Grid.InternalGrid.EditorBackColor : Grid.InternalGrid.BackColor;
			}
			set { mBackColor = value; }
		}

		public Color ForeColor
		{
			get { return IsSetForeColor ? mForeColor : Grid.InternalGrid.ForeColor; }
			set { mForeColor = value; }
		}

		public Color DisabledForeColor
		{
			get { return IsSetDisabledForeColor ? mDisabledForeColor : SystemColors.GrayText; }
			set { mDisabledForeColor = value; }
		}

		public Color ReadOnlyForeColor
		{
			get { return IsSetReadOnlyForeColor ? mReadOnlyForeColor : SystemColors.GrayText; }
			set { mReadOnlyForeColor = value; }
		}

		public bool IsSetBackColor { get { return mBackColor != Color.Empty; } }
		public bool IsSetForeColor { get { return mForeColor != Color.Empty; } }
		public bool IsSetDisabledForeColor { get { return mDisabledForeColor != Color.Empty; } }
		public bool IsSetReadOnlyForeColor { get { return mReadOnlyForeColor != Color.Empty; } }

		public Font Font
		{
			get { return mFont ?? Grid.InternalGrid.Font; }
			set { mFont = value; }
		}

		public bool IsSetFont
		{
			get { return mFont != null; }
		}

		public PropertyGrid.ImageSources ImageSource { get; set; }
		public ImageList ImageList { get; set; }
		/// <summary>
		/// Size the icon is drawn at; empty means the image list's size.
		/// </summary>
		public Size ImageSize { get; set; }
		public int ImageIndex { get; set; }
		#endregion

		#region Drawing
		/// <summary>
		/// The rectangle mirrored for right-to-left, in the coordinates of where it is drawn.
		/// </summary>
		private Rectangle Mirror(Rectangle r, DrawValueIn where)
		{
			if (where == DrawValueIn.Grid)
				return Grid.TransformRectIfRTL(r);
			if (where == DrawValueIn.InPlaceCtrl)
				return Grid.TransformRectIfRTL(r, Grid.InPlaceControl.ClientSize.Width);
			return r;
		}

		internal static int TextFlags(PropertyGrid grid, bool ellipsis)
		{
			Win32Calls.DT flags = Win32Calls.DT.DT_VCENTER | Win32Calls.DT.DT_SINGLELINE | Win32Calls.DT.DT_NOPREFIX;
			if (ellipsis)
				flags |= Win32Calls.DT.DT_WORD_ELLIPSIS;
			if (grid.RightToLeft == RightToLeft.Yes)
				flags |= Win32Calls.DT.DT_RTLREADING | Win32Calls.DT.DT_RIGHT;
			return (int)flags;
		}

		/// <summary>
		/// Draws the icon (ImageList image ImageIndex) one text margin from the left of the rect,
		/// centred vertically, and returns its rectangle; Rectangle.Empty when there is no icon.
		/// With a null Graphics only the rectangle is computed.
		/// </summary>
		public Rectangle DrawIcon(Graphics graphics, Rectangle rect, DrawValueIn drawValueIn)
		{
			if (ImageList == null || ImageIndex < 0 || ImageIndex >= ImageList.Images.Count)
				return Rectangle.Empty;
			Size size = ImageSize.IsEmpty ? ImageList.ImageSize : ImageSize;
			Rectangle iconRect = new Rectangle(rect.X + Grid.GlobalTextMargin, rect.Y + (rect.Height - size.Height) / 2, size.Width, size.Height);
			if (graphics != null)
			{
				Rectangle r = Mirror(iconRect, drawValueIn);
				ImageList.Draw(graphics, r.X, r.Y, r.Width, r.Height, ImageIndex);
			}
			return iconRect;
		}

		/// <summary>
		/// Where the value text starts: after the text margin and the icon, as wide as the text.
		/// </summary>
		public Rectangle GetStringValueRect(Graphics graphics, Rectangle valueRect, Point point)
		{
			Rectangle iconRect = DrawIcon(null, valueRect, DrawValueIn.None);
			int margin = Grid.GlobalTextMargin;
			Rectangle r = valueRect;
			r.X += margin + (iconRect.Width > 0 ? iconRect.Width + margin : 0);
			r.Width = Win32Calls.GetTextExtent(graphics, DisplayString, Font).Width;
			return r;
		}

		/// <summary>
		/// Draws the icon and the text (drawAnotherString, or the value's text when null) in the
		/// value rectangle; nothing more when the targets have different texts.
		/// </summary>
		public virtual void OnDraw(Graphics graphics, Rectangle valueRect, Color textColor, Font font, PropertyEnumerator propEnum,
			string drawAnotherString, bool multipleTexts, DrawValueIn drawValueIn)
		{
			Rectangle iconRect = DrawIcon(graphics, valueRect, drawValueIn);
			if (multipleTexts)
				return;
			int margin = Grid.GlobalTextMargin;
			Rectangle r = valueRect;
			int shift = margin + (iconRect.Width > 0 ? iconRect.Width + margin : 0);
			r.X += shift;
			r.Width -= shift;
			r.Height++;
			r = Mirror(r, drawValueIn);
			Win32Calls.DrawText(graphics, drawAnotherString ?? DisplayString, ref r, font, textColor,
				TextFlags(Grid, (Grid.EllipsisMode & PropertyGrid.EllipsisModes.EllipsisOnValues) != 0));
		}
		#endregion

		#region Context
		/// <summary>
		/// Context handed to the TypeConverter: the target instance(s) and the descriptor.
		/// </summary>
		private class Context : ITypeDescriptorContext
		{
			private readonly PropertyValue mValue;

			internal Context(PropertyValue value)
			{
				mValue = value;
			}

			public IContainer Container
			{
				get { return null; }
			}

			public object Instance
			{
				get
				{
					object[] targets = mValue.TargetInstances;
					return targets.Length == 1 ? targets[0] : targets;
				}
			}

			public PropertyDescriptor PropertyDescriptor
			{
				get { return mValue.PropertyDescriptor; }
			}

			public bool OnComponentChanging()
			{
				return !mValue.ReadOnly;
			}

			public void OnComponentChanged()
			{
				mValue.Grid.InternalGrid.Invalidate();
			}

			public object GetService(Type serviceType)
			{
				return serviceType.IsInstanceOfType(mValue.Grid) ? mValue.Grid : null;
			}
		}
		#endregion
	}
}
