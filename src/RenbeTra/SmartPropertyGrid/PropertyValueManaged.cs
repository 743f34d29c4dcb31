using System;
using System.ComponentModel;

namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// A value held by the grid itself rather than by a target object.
	/// </summary>
	public class PropertyValueManaged : PropertyValue
	{
		private readonly Type mType;
		private readonly TypeConverter mConverter;
		private object mValue;

		public PropertyValueManaged(PropertyGrid grid, int id, Type valueType, object value, Attribute[] attributes)
			: base(grid, attributes)
		{
			Id = id;
			mType = valueType;
			mValue = value;
			// A TypeConverterAttribute given with the value wins over the type's converter.
			TypeConverterAttribute converterAttribute = (TypeConverterAttribute)GetAttribute(typeof(TypeConverterAttribute));
			Type converterType = converterAttribute == null ? null : Type.GetType(converterAttribute.ConverterTypeName);
			mConverter = converterType != null ? (TypeConverter)Activator.CreateInstance(converterType) : TypeDescriptor.GetConverter(valueType);
		}

		internal override int TargetCount
		{
			get { return 1; }
		}

		internal override object GetValueAt(int index)
		{
			return mValue;
		}

		internal override void SetValueAt(int index, object value)
		{
			mValue = value;
		}

		/// <summary>
		/// The grid holds the value, so this value object is its own target.
		/// </summary>
		public override object[] TargetInstances
		{
			get { return new object[] { this }; }
		}

		public override Type UnderlyingType
		{
			get { return mType; }
		}

		public override TypeConverter TypeConverter
		{
			get { return mConverter; }
		}

		public override string DisplayName
		{
			get { return Owner == null ? "" : Owner.DisplayName; }
		}
	}
}
