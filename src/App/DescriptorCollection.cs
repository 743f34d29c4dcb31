using System;
using System.ComponentModel;

namespace App
{
	/// <summary>
	/// One property of several selected objects: holds one descriptor per target object. Given
	/// the array of targets, a value is read from the first and written to each; given a single
	/// object, the first descriptor is used.
	/// </summary>
	internal class DescriptorCollection : PropertyDescriptor
	{
		private readonly PropertyDescriptor[] descriptors;

		public DescriptorCollection(PropertyDescriptor[] descriptors) : base(descriptors[0])
		{
			this.descriptors = descriptors;
		}

		/// <summary>
		/// The descriptors of one property in each object's collection: the given one, then the one
		/// of the same name and type in each other collection; null when one of them lacks it.
		/// </summary>
		internal static PropertyDescriptor[] FindShared(PropertyDescriptor first, PropertyDescriptorCollection[] all)
		{
			PropertyDescriptor[] descriptors = new PropertyDescriptor[all.Length];
			descriptors[0] = first;
			for (int i = 1; i < all.Length; i++)
			{
				descriptors[i] = all[i].Find(first.Name, false);
				if (descriptors[i] == null || descriptors[i].PropertyType != first.PropertyType)
					return null;
			}
			return descriptors;
		}

		public PropertyDescriptor this[int i]
		{
			get { return descriptors[i]; }
		}

		public override Type ComponentType
		{
			get { return descriptors[0].ComponentType; }
		}

		public override bool IsReadOnly
		{
			get
			{
				foreach (PropertyDescriptor d in descriptors)
					if (d.IsReadOnly)
						return true;
				return false;
			}
		}

		public override Type PropertyType
		{
			get { return descriptors[0].PropertyType; }
		}

		private static object First(object component)
		{
			object[] targets = component as object[];
			return targets == null ? component : targets[0];
		}

		public override bool CanResetValue(object component)
		{
			return descriptors[0].CanResetValue(First(component));
		}

		public override object GetValue(object component)
		{
			return descriptors[0].GetValue(First(component));
		}

		public override bool ShouldSerializeValue(object component)
		{
			return descriptors[0].ShouldSerializeValue(First(component));
		}

		public override void ResetValue(object component)
		{
			object[] targets = component as object[];
			if (targets == null)
				descriptors[0].ResetValue(component);
			else
				for (int i = 0; i < targets.Length; i++)
					descriptors[i].ResetValue(targets[i]);
		}

		public override void SetValue(object component, object value)
		{
			object[] targets = component as object[];
			if (targets == null)
				descriptors[0].SetValue(component, value);
			else
				for (int i = 0; i < targets.Length; i++)
					descriptors[i].SetValue(targets[i], value);
		}
	}
}
