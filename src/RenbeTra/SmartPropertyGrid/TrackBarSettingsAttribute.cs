/*
 * Declares two attributes that carry editor settings as read-only values and compare by value.
 * TrackBarSettingsAttribute stores a resolution, a small and a large step and an up/down key
 * reversal flag, optionally for a named child property. It overrides TypeId, GetHashCode and
 * Equals so that instances compare by those values. UITypeEditorTextBoxVisibilityAttribute holds a
 * single flag and compares by it.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.PropertyGridInternal;
using RenbeTra.SmartPropertyGrid;

namespace RenbeTra.SmartPropertyGrid
{
    // ===================================================
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class TrackBarSettingsAttribute : PropertyAndChildrenAttribute
    {
		private bool	_reverseUpDownKeys;
		private object	_resolution;
		private object	_smallChange;
		private object	_largeChange;

        /// <summary>
        /// Caches the GetHashCode result; 0 means it has not been computed yet.
        /// </summary>
        private int		_hashCode;

		// ---------------------------------------------------
        public TrackBarSettingsAttribute(Object resolution, Object smallChange, Object largeChange)
		{
			// The three step values are stored as given, with no type or null check. Their runtime
			// types matter later in Equals.
			_resolution = resolution;
			_smallChange = smallChange;
			_largeChange = largeChange;
        }
        public TrackBarSettingsAttribute(String childPropertyName, Object resolution, Object smallChange, Object largeChange)
        {
            // Only the overloads that take a child name reject null; an empty string is accepted.
            if (childPropertyName == null)
            {
                throw new ArgumentException("A child property name must be specified.");
            }

            mChildPropertyName = childPropertyName;
			_resolution = resolution;
			_smallChange = smallChange;
			_largeChange = largeChange;
        }
        /// <summary>
        /// The overloads without reverseUpDownKeys leave it false, the default for a bool field.
        /// </summary>
        public TrackBarSettingsAttribute(Object resolution, Object smallChange, Object largeChange, bool reverseUpDownKeys)
            : this(resolution, smallChange, largeChange)
		{
			_reverseUpDownKeys = reverseUpDownKeys;
		}
        public TrackBarSettingsAttribute(String childPropertyName, Object resolution, Object smallChange, Object largeChange, bool reverseUpDownKeys)
            : this(childPropertyName, resolution, smallChange, largeChange)
		{
			_reverseUpDownKeys = reverseUpDownKeys;
		}

		// ---------------------------------------------------
		public bool ReverseUpDownKeys
		{
			get
			{
				return _reverseUpDownKeys;
			}
		}

		// ---------------------------------------------------
		public object Resolution
		{
            get
			{
				return _resolution;
			}
		}

		// ---------------------------------------------------
		public object SmallChange
		{
            get
			{
				return _smallChange;
			}
		}

		// ---------------------------------------------------
		public object LargeChange
		{
            get
			{
				return _largeChange;
			}
		}

		// ---------------------------------------------------
		public override object TypeId 
		{
			get
			{
				// Appending ChildPropertyName to a fixed prefix gives each child name its own
				// TypeId. Attribute collections that key by TypeId therefore keep one instance per
				// child name instead of merging them. A null name concatenates as an empty string.
				return "4DDEB03A-D4CB-45a0-8076-C91912967831" + this.ChildPropertyName;
			}
		}

		// ---------------------------------------------------
		public override int GetHashCode()
		{
			// The five field hashes are XORed and the result is cached; a result of exactly 0 is
			// recomputed on every call. ChildPropertyName and the three step values must be
			// non-null, since GetHashCode is called on each. Equal int values cancel out: a
			// resolution of 5 and a small change of 5 contribute 5 ^ 5 = 0.
			if (_hashCode == 0)
			{
				_hashCode ^= ChildPropertyName.GetHashCode();
				_hashCode ^= _resolution.GetHashCode();
				_hashCode ^= _smallChange.GetHashCode();
				_hashCode ^= _largeChange.GetHashCode();
                // A bool hashes to 1 for true and 0 for false, so the flag changes only the lowest
                // bit.
                _hashCode ^= _reverseUpDownKeys.GetHashCode();
			}
			return _hashCode;
		}

		// ---------------------------------------------------
		public override bool Equals(object obj)
		{
			// Each field is compared with the left-hand value's Equals, so boxed values must have
			// the same type: a Resolution of 1 (int) does not equal 1L (long).
			TrackBarSettingsAttribute compObj = obj as TrackBarSettingsAttribute;
			if (compObj == null)
			{
				return false;
			}
			if (ChildPropertyName != compObj.ChildPropertyName)
			{
				return false;
			}
			if (_resolution.Equals(compObj._resolution) == false)
			{
				return false;
			}
			if (_smallChange.Equals(compObj._smallChange) == false)
			{
				return false;
			}
			if (_largeChange.Equals(compObj._largeChange) == false)
			{
				return false;
			}
			if (_reverseUpDownKeys.Equals(compObj._reverseUpDownKeys) == false)
			{
				return false;
			}
			return true;
		}
	}

	// ===================================================
	// When applied to a UITypeEditor, allow it to know if we shoud show its text box...
	public class UITypeEditorTextBoxVisibilityAttribute : Attribute
	{
		private bool _visibility;
		// ------------------------------------------------
		public UITypeEditorTextBoxVisibilityAttribute(bool visible)
		{
			_visibility = visible;
		}
		// ------------------------------------------------
		public bool TextBoxVisible
		{
			get
            {
                return _visibility;
            }
		}
		// ------------------------------------------------
		public override bool Equals(Object obj)
		{
			UITypeEditorTextBoxVisibilityAttribute attr = obj as UITypeEditorTextBoxVisibilityAttribute;
			if (attr == null)
			{
				return false;
			}
			// Equality and hash depend only on the flag, so any two instances built with the same
			// bool are equal and hash the same.
			return (_visibility == attr._visibility);
		}
		public override int GetHashCode()
		{
			return _visibility.GetHashCode();
		}
	}
}
