using System;
using System.Collections;
using System.ComponentModel;
using App;

namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// A value held by a member of one or several target instances, read and written through a
	/// PropertyDescriptor per target. A child value reads its targets from its parent value each
	/// time, and writes a changed struct back to the parent.
	/// </summary>
	public class PropertyValueIndirect : PropertyValue
	{
		private readonly PropertyValue mParent;
		private readonly ArrayList mTargets = new ArrayList();
		private readonly ArrayList mDescriptors = new ArrayList();
		private PropertyDescriptor mCollection;

		public PropertyValueIndirect(PropertyGrid grid, PropertyValue parent, object target, PropertyDescriptor descriptor, Attribute[] attributes)
			: base(grid, attributes)
		{
			mParent = parent;
			mTargets.Add(target);
			mDescriptors.Add(descriptor);
		}

		internal PropertyValueIndirect(PropertyGrid grid, PropertyValue parent, object[] targets, PropertyDescriptor[] descriptors)
			: base(grid, null)
		{
			mParent = parent;
			Id = parent.Id;
			mTargets.AddRange(targets);
			mDescriptors.AddRange(descriptors);
		}

		/// <summary>
		/// Adds a target; a null descriptor means the member of the same name on that target.
		/// </summary>
		public void AddTargetInstance(object target, PropertyDescriptor descriptor)
		{
			mTargets.Add(target);
			mDescriptors.Add(descriptor ?? TypeDescriptor.GetProperties(target)[Descriptor(0).Name]);
			mCollection = null;
		}

		public void AddTargetInstance(object target, string memberName)
		{
			AddTargetInstance(target, TypeDescriptor.GetProperties(target)[memberName]);
		}

		private PropertyDescriptor Descriptor(int index)
		{
			return (PropertyDescriptor)mDescriptors[index];
		}

		private object Target(int index)
		{
			return mParent != null ? mParent.GetValueAt(index) : mTargets[index];
		}

		internal override int TargetCount
		{
			get { return mDescriptors.Count; }
		}

		internal override object GetValueAt(int index)
		{
			return Descriptor(index).GetValue(Target(index));
		}

		internal override void SetValueAt(int index, object value)
		{
			object target = Target(index);
			Descriptor(index).SetValue(target, value);
			// A struct read from the parent is a copy: the changed copy goes back to the parent.
			if (mParent != null && target != null && target.GetType().IsValueType)
				mParent.SetValueAt(index, target);
		}

		public override object[] TargetInstances
		{
			get
			{
				object[] targets = new object[TargetCount];
				for (int i = 0; i < targets.Length; i++)
					targets[i] = Target(i);
				return targets;
			}
		}

		/// <summary>
		/// The descriptor; with several targets a DescriptorCollection (one descriptor per target).
		/// </summary>
		public override PropertyDescriptor PropertyDescriptor
		{
			get
			{
				if (TargetCount == 1)
					return Descriptor(0);
				if (mCollection == null)
					mCollection = new DescriptorCollection((PropertyDescriptor[])mDescriptors.ToArray(typeof(PropertyDescriptor)));
				return mCollection;
			}
		}

		public override Type UnderlyingType
		{
			get { return Descriptor(0).PropertyType; }
		}

		public override TypeConverter TypeConverter
		{
			get { return Descriptor(0).Converter; }
		}

		public override string DisplayName
		{
			get { return Descriptor(0).DisplayName; }
		}

		internal override IEnumerable DescriptorAttributes
		{
			get { return Descriptor(0).Attributes; }
		}

		internal override bool DescriptorReadOnly
		{
			get
			{
				foreach (PropertyDescriptor d in mDescriptors)
					if (d.IsReadOnly)
						return true;
				return false;
			}
		}
	}
}
