/*
 * Inserts new rows into the grid's property tree: managed-value properties, hyperlinks and
 * subcategories. Each kind has two variants, one placing the row through AddChildProperty and the
 * other through AddPropertyUnder. Every add method runs the same steps. It refuses to run unless
 * DisplayMode is at its default value, builds the property with ParentGrid set, inserts it and
 * disables it when HasDisabledAncestor returns true. Only then does it update the layout and raise
 * OnPropertyCreated with the new enumerator. The remaining helpers walk ancestors or children
 * through PropertyEnumerator, or draw an image list entry for the grid.
 */
namespace App {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Drawing.Design;
    using System.ComponentModel;
    using RenbeTra.SmartPropertyGrid;
    using PropertyGrid = RenbeTra.SmartPropertyGrid.PropertyGrid;

    partial class PropertyGridControl : Control, IKeyboardHookHandler, IMouseHookHandler, IMessageHookHandler {
        /// <summary>
        /// Only a value of type PropertyValueIndirect can take more target instances. Any other
        /// value kind throws ArgumentException before anything is changed.
        /// </summary>
        public void AddTargetInstance2(PropertyEnumerator propEnum, object targetInstance, string memberName) {
            if (!(propEnum.Property.Value is PropertyValueIndirect))
                throw new ArgumentException(StringTable.GetString(1930), StringTable.GetString(2029));
            ((PropertyValueIndirect)propEnum.Property.Value).AddTargetInstance(targetInstance, memberName);
        }

        public PropertyEnumerator AddManagedProperty2(PropertyEnumerator parentEnum, int id, string displayName, Type valueType, object value, string comment, params Attribute[] attributes) {
            // Properties can be added only while DisplayMode equals its default value. In any
            // other mode this throws before a Property is created, so the tree is left untouched.
            if (DisplayMode != default(PropertyGrid.DisplayModes))
                throw new Exception(StringTable.GetString(1726));
            Property property = new Property(id, displayName);
            property.Comment = comment;
            property.ParentGrid = propertyGrid;
            // The managed value holder gets the grid, id, type, initial value and attributes.
            // Because attributes is a params array, callers may pass none, which gives an empty
            // array.
            property.InternalValue = new PropertyValueManaged(propertyGrid, id, valueType, value, attributes);
            PropertyEnumerator propEnum = AddChildProperty(parentEnum, property);
            // The new property starts disabled when HasDisabledAncestor returns true. This step
            // needs propEnum, so it must come after the property is inserted into the tree.
            if (HasDisabledAncestor(propEnum)) {
                property.SetEnabledState(propEnum, false, true, true);
            }
            // The layout update and the creation event come last. Handlers of OnPropertyCreated
            // therefore receive an enumerator for a row that is already in the tree and already
            // disabled if an ancestor requires it.
            UpdateGridLayout();
            propertyGrid.OnPropertyCreated(new PropertyCreatedEventArgs(propEnum));
            return propEnum;
        }

        /// <summary>
        /// Follows the same steps as AddManagedProperty2 with two differences: attributes is a
        /// plain array rather than params, and placement goes through AddPropertyUnder with
        /// targetEnum.
        /// </summary>
        public PropertyEnumerator AddManagedProperty(PropertyEnumerator targetEnum, int id, string displayName, Type valueType, object value, string comment, Attribute[] attributes) {
            if (DisplayMode != default(PropertyGrid.DisplayModes))
                throw new Exception(StringTable.GetString(1726));
            Property property = new Property(id, displayName);
            property.Comment = comment;
            property.ParentGrid = propertyGrid;
            property.InternalValue = new PropertyValueManaged(propertyGrid, id, valueType, value, attributes);
            PropertyEnumerator propEnum = AddPropertyUnder(targetEnum, property);
            if (HasDisabledAncestor(propEnum)) {
                property.SetEnabledState(propEnum, false, true, true);
            }
            UpdateGridLayout();
            propertyGrid.OnPropertyCreated(new PropertyCreatedEventArgs(propEnum));
            return propEnum;
        }

        public PropertyEnumerator AddHyperLink(PropertyEnumerator parentEnum, int id, string displayName, string comment) {
            if (DisplayMode != default(PropertyGrid.DisplayModes))
                throw new Exception(StringTable.GetString(1726));
            // PropertyHyperLink is built from the id alone, so the display name is set afterwards.
            // No value holder is assigned to this kind of property.
            Property property = new PropertyHyperLink(id);
            property.DisplayName = displayName;
            property.Comment = comment;
            property.ParentGrid = propertyGrid;
            PropertyEnumerator propEnum = AddChildProperty(parentEnum, property);
            if (HasDisabledAncestor(propEnum)) {
                property.SetEnabledState(propEnum, false, true, true);
            }
            UpdateGridLayout();
            propertyGrid.OnPropertyCreated(new PropertyCreatedEventArgs(propEnum));
            return propEnum;
        }

        /// <summary>
        /// Identical to AddHyperLink except that the row is inserted through AddPropertyUnder.
        /// </summary>
        public PropertyEnumerator AddHyperLink2(PropertyEnumerator targetEnum, int id, string displayName, string comment) {
            if (DisplayMode != default(PropertyGrid.DisplayModes))
                throw new Exception(StringTable.GetString(1726));
            Property property = new PropertyHyperLink(id);
            property.DisplayName = displayName;
            property.Comment = comment;
            property.ParentGrid = propertyGrid;
            PropertyEnumerator propEnum = AddPropertyUnder(targetEnum, property);
            if (HasDisabledAncestor(propEnum)) {
                property.SetEnabledState(propEnum, false, true, true);
            }
            UpdateGridLayout();
            propertyGrid.OnPropertyCreated(new PropertyCreatedEventArgs(propEnum));
            return propEnum;
        }

        public PropertyEnumerator AddSubCategory2(PropertyEnumerator parentEnum, int id, string name) {
            if (DisplayMode != default(PropertyGrid.DisplayModes))
                throw new Exception(StringTable.GetString(1726));
            // A null name is replaced with an empty string, so SubCategory never receives null.
            if (name == null)
                name = string.Empty;
            SubCategory property = new SubCategory(id, name);
            property.ParentGrid = propertyGrid;
            PropertyEnumerator propEnum = AddChildProperty(parentEnum, property);
            if (HasDisabledAncestor(propEnum)) {
                property.SetEnabledState(propEnum, false, true, true);
            }
            UpdateGridLayout();
            propertyGrid.OnPropertyCreated(new PropertyCreatedEventArgs(propEnum));
            return propEnum;
        }

        /// <summary>
        /// Mirrors AddSubCategory2, but places the subcategory through AddPropertyUnder.
        /// </summary>
        public PropertyEnumerator AddSubCategory(PropertyEnumerator targetEnum, int id, string name) {
            if (DisplayMode != default(PropertyGrid.DisplayModes))
                throw new Exception(StringTable.GetString(1726));
            if (name == null)
                name = string.Empty;
            SubCategory property = new SubCategory(id, name);
            property.ParentGrid = propertyGrid;
            PropertyEnumerator propEnum = AddPropertyUnder(targetEnum, property);
            if (HasDisabledAncestor(propEnum)) {
                property.SetEnabledState(propEnum, false, true, true);
            }
            UpdateGridLayout();
            propertyGrid.OnPropertyCreated(new PropertyCreatedEventArgs(propEnum));
            return propEnum;
        }

        /// <summary>
        /// Walks up from the parent until the enumerator equals its own RightBound, which ends the
        /// chain. Returns true as soon as any ancestor is disabled (by hand, by an attribute or by
        /// its own ancestors), even if nearer ones are enabled; a top-level property with no real
        /// ancestor returns false.
        /// </summary>
        internal bool HasDisabledAncestor(PropertyEnumerator propEnum) {
            PropertyEnumerator ancestor = propEnum.Parent;
            // The nearest ancestor is checked first. For example, with C under B under A, where B
            // is enabled and A is disabled, the loop checks B, moves up to A and returns true.
            while (ancestor != ancestor.RightBound) {
                if (!ancestor.Property.Enabled) {
                    return true;
                }
                ancestor = ancestor.Parent;
            }
            return false;
        }

        /// <summary>
        /// Like HasDisabledAncestor, but only the manual switch of ancestors whose property can be
        /// disabled manually is considered; the others are skipped without ending the walk.
        /// </summary>
        internal bool HasManuallyDisabledAncestor(PropertyEnumerator propEnum) {
            PropertyEnumerator ancestor = propEnum.Parent;
            while (ancestor != ancestor.RightBound) {
                // An ancestor that cannot be disabled manually is skipped, and the walk continues
                // to its parent.
                if (ancestor.Property.CanBeDisabledManually) {
                    // The method reports a disabled ancestor when GetManuallyDisabledVariable
                    // returns false for an eligible ancestor.
                    if (!ancestor.Property.GetManuallyDisabledVariable()) {
                        return true;
                    }
                }
                ancestor = ancestor.Parent;
            }
            return false;
        }

        public bool HasVisibleChildren(PropertyEnumerator propEnum) {
            // With lazy loading on, a property whose children are still Deferred counts as having
            // visible children, and its child list is not examined at all.
            if (propertyGrid.LazyLoading)
                if (propEnum.Property.ChildrenState == RenbeTra.SmartPropertyGrid.Property.ChildrenStates.Deferred) {
                    return true;
                }
            PropertyEnumerator child = propEnum.Children;
            // Siblings are stepped through with MoveNext, starting from the first child, until the
            // enumerator reaches its RightBound. The first visible child returns true. A property
            // with no children, or with only hidden ones, returns false.
            while (child != child.RightBound) {
                if (child.Property.Visible) {
                    return true;
                }
                child.MoveNext();
            }
            return false;
        }

        public bool DrawImage(int imageIndex, Graphics graphics, int x, int y) {
            try {
                Image image = imageList.Images[imageIndex];
                // The destination is an image-sized rectangle at (x, y), passed through
                // TransformRectIfRTL so that right-to-left layouts are mirrored. Drawing uses the
                // transformed coordinates.
                Rectangle rect = propertyGrid.TransformRectIfRTL(new Rectangle(x, y, image.Width, image.Height));
                imageList.Draw(graphics, rect.Left, rect.Top, rect.Width, rect.Height, imageIndex);
            } catch (Exception ) {
                return false;
            }
            return true;
        }
    }
}
