/*
 * Inserts rows into the grid's property tree: root categories, indirect properties added under a
 * parent or before a sibling, and the child rows of expandable values. The public adders build a
 * Property with a PropertyValueIndirect and hand it to AddChildProperty or AddPropertyUnder, then
 * settle the enabled state, refresh the layout and raise OnPropertyCreated. Both helpers first
 * place the node in propertyTree and set the value's OwnerEnumerator. Unless isRebuilding is set,
 * they then call ShouldLoadChildren, which can add child rows through AddChildProperty again, so
 * loading recurses down the value graph. Last, they inherit look and feel, disable read-only rows
 * if ReadOnlyVisual is Disabled, assign a validator and apply attribute-driven settings.
 */
namespace App
{

	internal partial class PropertyGridControl : System.Windows.Forms.Control, IKeyboardHookHandler, IMouseHookHandler, IMessageHookHandler
	{
		/// <summary>
		/// Inserts a root category before beforeEnumerator and returns its enumerator. Passing the
		/// root's RightBound means append at the end, and that case goes to AppendRootCategory
		/// before any check here, so the DisplayMode and parent tests below do not apply to it.
		/// </summary>
		public RenbeTra.SmartPropertyGrid.PropertyEnumerator CreateRootCategory(RenbeTra.SmartPropertyGrid.PropertyEnumerator beforeEnumerator, int id, string label)
		{
			if(beforeEnumerator == propertyTree.GetRootEnumerator().RightBound)
			{
				return AppendRootCategory(id, label);
			}
			// Insertion at any other position is allowed only when DisplayMode is 0; otherwise an
			// exception with a string-table message is thrown.
			if(DisplayMode != 0)
			{
				throw new System.Exception(StringTable.GetString(1726));
			}
			// A root category must go before a top-level node; a position that has a parent
			// throws.
			if(beforeEnumerator.HasParent)
			{
				throw new System.Exception(StringTable.GetString(1831));
			}
			// A null label is stored as an empty string.
			if(label == null)
			{
				label = string.Empty;
			}
			RenbeTra.SmartPropertyGrid.RootCategory category = new RenbeTra.SmartPropertyGrid.RootCategory(id, label);
			category.ParentGrid = propertyGrid;
			RenbeTra.SmartPropertyGrid.PropertyEnumerator enumerator = propertyTree.InsertBefore(beforeEnumerator, category);
			UpdateVisibleItems();
			UpdateCategoryLayout();
			// Without a window handle the scroll bars and repaint are skipped, but the tree and
			// the layout above are still updated.
			if(IsHandleCreated)
			{
				System.Drawing.Rectangle clientRectangle = ClientRectangle;
				UpdateScrollBars(clientRectangle.Width, clientRectangle.Height);
				Invalidate();
			}
			propertyGrid.OnPropertyCreated(new RenbeTra.SmartPropertyGrid.PropertyCreatedEventArgs(enumerator));
			return enumerator;
		}

		/// <summary>
		/// Decides whether the property's value has children, creates their rows when loading is
		/// allowed, and returns HasVisibleChildren. As a side effect it always sets
		/// Property.ChildrenState, unless it returns early because children are not shown at all.
		/// </summary>
		internal bool ShouldLoadChildren(RenbeTra.SmartPropertyGrid.PropertyEnumerator propertyEnumerator)
		{
			RenbeTra.SmartPropertyGrid.PropertyValue propertyValue = propertyEnumerator.Property.Value;
			if(propertyValue == null)
			{
				return false;
			}
			RenbeTra.SmartPropertyGrid.ShowChildPropertiesAttribute showChildAttribute;
			// If the TypeConverter does not support GetProperties, children are shown only when a
			// ShowChildPropertiesAttribute is present and true. If it does support them, children
			// are shown unless such an attribute is present and false. A missing attribute
			// therefore means no for the first case and yes for the second.
			if(!propertyValue.TypeConverter.GetPropertiesSupported(propertyValue.GetTypeDescriptorContext(propertyEnumerator)))
			{
				showChildAttribute = (RenbeTra.SmartPropertyGrid.ShowChildPropertiesAttribute)propertyEnumerator.Property.Value.GetAttribute(typeof(RenbeTra.SmartPropertyGrid.ShowChildPropertiesAttribute));
				if(showChildAttribute == null || !showChildAttribute.ShowChildProperties)
				{
					return false;
				}
			}
			else
			{
				RenbeTra.SmartPropertyGrid.ShowChildPropertiesAttribute showChildrenAttribute = (RenbeTra.SmartPropertyGrid.ShowChildPropertiesAttribute)propertyEnumerator.Property.Value.GetAttribute(typeof(RenbeTra.SmartPropertyGrid.ShowChildPropertiesAttribute));
				if(showChildrenAttribute != null)
				{
					if(!showChildrenAttribute.ShowChildProperties)
					{
						return false;
					}
				}
			}
			// One child target per target instance; these objects are what the child values will
			// be read from.
			object[] targetInstances = propertyEnumerator.Property.Value.TargetInstances;
			object[] childTargets = new object[targetInstances.Length];
			System.ComponentModel.PropertyDescriptor descriptor = propertyEnumerator.Property.Value.PropertyDescriptor;
			bool hasNullValue = false;
			// A single target reads InnerValue. With several targets the descriptor is cast to
			// DescriptorCollection and entry i reads the value from target i; the loop stops at
			// the first null value found.
			if(targetInstances.Length == 1)
			{
				try
				{
					childTargets[0] = propertyEnumerator.Property.Value.InnerValue;
					if(childTargets[0] == null)
					{
						hasNullValue = true;
					}
				}
				catch(System.Exception)
				{
				}
			}
			else
			{
				for(int i = 0; i < targetInstances.Length; i++)
				{
					object target = targetInstances[i];
					// A getter that throws leaves its slot null but does not set hasNullValue, so
					// loading goes on with that null target.
					try
					{
						DescriptorCollection descriptors = (DescriptorCollection)descriptor;
						childTargets[i] = descriptors[i].GetValue(target);
						if(childTargets[i] == null)
						{
							hasNullValue = true;
							break;
						}
					}
					catch(System.Exception)
					{
					}
				}
			}
			RenbeTra.SmartPropertyGrid.PropertyValue[] childValues = null;
			// If any target's value is null, no child values are fetched and the state is set to
			// Loaded with no rows.
			if(!hasNullValue)
			{
				// With lazy loading, a NotLoaded property only probes HasChildValues and becomes
				// Deferred or None without creating rows; a call in any other state fetches the
				// values and marks them Loaded. Example: first call on NotLoaded gives Deferred, a
				// later call on Deferred loads the rows and gives Loaded.
				if(propertyGrid.LazyLoading)
				{
					if(propertyEnumerator.Property.ChildrenState == RenbeTra.SmartPropertyGrid.Property.ChildrenStates.NotLoaded)
					{
						if(propertyValue.HasChildValues(propertyEnumerator, childTargets, descriptor))
						{
							propertyEnumerator.Property.ChildrenState = RenbeTra.SmartPropertyGrid.Property.ChildrenStates.Deferred;
						}
						else
						{
							propertyEnumerator.Property.ChildrenState = RenbeTra.SmartPropertyGrid.Property.ChildrenStates.None;
						}
					}
					else
					{
						childValues = propertyValue.GetChildValues(propertyEnumerator, childTargets, descriptor);
						propertyEnumerator.Property.ChildrenState = RenbeTra.SmartPropertyGrid.Property.ChildrenStates.Loaded;
					}
				}
				else
				{
					childValues = propertyValue.GetChildValues(propertyEnumerator, childTargets, descriptor);
					propertyEnumerator.Property.ChildrenState = RenbeTra.SmartPropertyGrid.Property.ChildrenStates.Loaded;
				}
			}
			else
			{
				propertyEnumerator.Property.ChildrenState = RenbeTra.SmartPropertyGrid.Property.ChildrenStates.Loaded;
			}
			if(childValues != null && childValues.Length > 0)
			{
				propertyEnumerator.Property.Value.NoLinkWithChildren = false;
				System.Collections.Hashtable addedValues = new System.Collections.Hashtable();
				// Hide and disable attributes on the parent name their child by DisplayName;
				// string.CompareTo is a culture-sensitive comparison.
				System.Collections.ArrayList hideAttributes = propertyEnumerator.Property.Value.GetAttributes(typeof(RenbeTra.SmartPropertyGrid.PropertyHideAttribute));
				System.Collections.ArrayList disableAttributes = propertyEnumerator.Property.Value.GetAttributes(typeof(RenbeTra.SmartPropertyGrid.PropertyDisableAttribute));
				foreach(RenbeTra.SmartPropertyGrid.PropertyValue childValue in childValues)
				{
					bool hidden = false;
					// A hidden child gets no row and is also not collected as an added value for a
					// sibling.
					foreach(RenbeTra.SmartPropertyGrid.PropertyHideAttribute hideAttribute in hideAttributes)
					{
						if(hideAttribute.ChildPropertyName.CompareTo(childValue.DisplayName) == 0)
						{
							hidden = true;
							break;
						}
					}
					if(!hidden)
					{
						RenbeTra.SmartPropertyGrid.ValueAddedToPropertyAttribute addedToPropertyAttribute = (RenbeTra.SmartPropertyGrid.ValueAddedToPropertyAttribute)childValue.GetAttribute(typeof(RenbeTra.SmartPropertyGrid.ValueAddedToPropertyAttribute));
						if(addedToPropertyAttribute != null)
						{
							// Values tagged with ValueAddedToPropertyAttribute get no row of their
							// own; they are attached to the sibling with that name after all rows
							// exist. Several values may name the same sibling, each with its key.
							System.Collections.ArrayList pairs = (System.Collections.ArrayList)addedValues[addedToPropertyAttribute.PropertyName];
							if(pairs == null)
							{
								addedValues[addedToPropertyAttribute.PropertyName] = pairs = new System.Collections.ArrayList();
							}
							pairs.Add(new RenbeTra.SmartPropertyGrid.KeyValuePair(addedToPropertyAttribute.ValueKey, childValue));
						}
						else
						{
							RenbeTra.SmartPropertyGrid.Property childProperty = new RenbeTra.SmartPropertyGrid.Property(childValue.Id, childValue.DisplayName);
							childProperty.ParentGrid = propertyGrid;
							childProperty.InternalValue = childValue;
							childProperty.Value.Grid = propertyGrid;
							// When DescriptionCacheField is available it is set to null on the
							// descriptor just before Description is copied into the row's Comment.
							if(childProperty.Value.PropertyDescriptor != null)
							{
								if(RenbeTra.SmartPropertyGrid.PropertyGrid.DescriptionCacheField != null)
								{
									RenbeTra.SmartPropertyGrid.PropertyGrid.DescriptionCacheField.SetValue(childProperty.Value.PropertyDescriptor, null);
								}
								childProperty.Comment = childProperty.Value.PropertyDescriptor.Description;
							}
							// AddChildProperty may load this row's own children first, so nested
							// rows exist before the disable checks and the created event below.
							RenbeTra.SmartPropertyGrid.PropertyEnumerator childEnumerator = AddChildProperty(propertyEnumerator, childProperty);
							// A child under an ancestor matched by HasManuallyDisabledAncestor is
							// disabled at once, and the parent's per-child disable attributes are
							// not checked.
							if(HasManuallyDisabledAncestor(childEnumerator))
							{
								EnableProperty(childEnumerator, false);
							}
							else
							{
								foreach(RenbeTra.SmartPropertyGrid.PropertyDisableAttribute disableAttribute in disableAttributes)
								{
									if(disableAttribute.ChildPropertyName.CompareTo(childValue.DisplayName) == 0)
									{
										EnableProperty(childEnumerator, false);
										break;
									}
								}
							}
							// The created event fires for each child row only after its enabled
							// state has been settled.
							propertyGrid.OnPropertyCreated(new RenbeTra.SmartPropertyGrid.PropertyCreatedEventArgs(childEnumerator));
						}
					}
				}
				// Second pass over all rows under the parent: values collected by
				// ValueAddedToPropertyAttribute.PropertyName are looked up by each row's
				// Property.Name. A row with no entry gets an empty list and nothing is added.
				if(addedValues.Count > 0)
				{
					RenbeTra.SmartPropertyGrid.PropertyEnumerator siblingEnumerator = propertyEnumerator.Children.GetSiblingEnumerator();
					while(siblingEnumerator != siblingEnumerator.RightBound)
					{
						System.Collections.ArrayList pairs = (System.Collections.ArrayList)addedValues[siblingEnumerator.Property.Name];
						foreach(RenbeTra.SmartPropertyGrid.KeyValuePair pair in pairs ?? new System.Collections.ArrayList())
						{
							RenbeTra.SmartPropertyGrid.PropertyValue addedValue = (RenbeTra.SmartPropertyGrid.PropertyValue)pair.Value;
							// A multi-target added value yields one AddValue call per instance,
							// each with the matching DescriptorCollection entry and the same key.
							// Example: three targets give three AddValue calls under one key.
							if(addedValue.TargetInstances.Length == 1)
							{
								siblingEnumerator.Property.AddValue(pair.Key, addedValue.TargetInstance, addedValue.PropertyDescriptor);
							}
							else
							{
								object[] instances = addedValue.TargetInstances;
								for(int i = 0; i < instances.Length; i++)
								{
									siblingEnumerator.Property.AddValue(pair.Key, instances[i], ((DescriptorCollection) addedValue.PropertyDescriptor)[i]);
								}
							}
						}
						siblingEnumerator.MoveNext();
					}
				}
			}
			// The result counts only visible children, so a property whose rows are all hidden, or
			// whose loading was deferred, can return false here.
			return HasVisibleChildren(propertyEnumerator);
		}

		/// <summary>
		/// Inserts the property as a sibling just before beforeEnumerator and returns the new
		/// enumerator.
		/// </summary>
		private RenbeTra.SmartPropertyGrid.PropertyEnumerator AddPropertyUnder(RenbeTra.SmartPropertyGrid.PropertyEnumerator beforeEnumerator, RenbeTra.SmartPropertyGrid.Property property)
		{
			Invalidate();
			RenbeTra.SmartPropertyGrid.PropertyEnumerator enumerator = propertyTree.InsertBefore(beforeEnumerator, property);
			// When the visible enumerator is already at its end, nothing was visible yet, so the
			// new row becomes the first visible one and firstVisibleStage is set to 1.
			if(VisibleDeepEnumerator == propertyTree.GetVisibleEnumerator().RightBound)
			{
				firstVisibleStage = 1;
				VisibleDeepEnumerator = enumerator.GetVisibleDeepEnumerator();
			}
			// No targets are passed, so AddExtraTargetInstances uses defaultTargetInstances if
			// there are any, with a null descriptor.
			AddExtraTargetInstances(enumerator, null, null);
			if(property.Value != null)
			{
				property.Value.OwnerEnumerator = enumerator;
				// During a rebuild children are not loaded here.
				if(!isRebuilding)
				{
					if(ShouldLoadChildren(enumerator))
					{
						ExpandProperty(enumerator, false);
					}
				}
			}
			UpdateVisibleItems();
			if(property.Value != null)
			{
				if(property.Look == null)
				{
					// The look comes from beforeEnumerator.Parent, which is the parent the new
					// sibling shares with the node it was inserted before.
					property.Value.Look = GetInheritedLook(beforeEnumerator.Parent, enumerator);
					if(enumerator.Property.Look != null)
					{
						enumerator.Property.Look.ControlHeightMultiplier();
					}
				}
				if(property.Feel == null)
				{
					// The feel is inherited only when DisplayMode is 0; in other modes it stays
					// null.
					if(DisplayMode == 0)
					{
						property.Value.Feel = GetInheritedFeel(beforeEnumerator.Parent, enumerator);
					}
				}
				bool readOnly = property.Value.IsReadOnly(enumerator);
				// A read-only row is disabled only when ReadOnlyVisual is Disabled; with other
				// settings it stays enabled.
				if(readOnly && ReadOnlyVisual == RenbeTra.SmartPropertyGrid.PropertyGrid.ReadOnlyVisuals.Disabled)
				{
					EnableProperty(enumerator, false);
				}
				AssignValidator(enumerator);
				// Attributes are applied after the read-only step, so their disable and hide
				// settings act on top of it.
				ApplyPropertyAttributes(enumerator);
			}
			UpdateVisibleItems();
			return enumerator;
		}

		/// <summary>
		/// Appends the property as the last child of parentEnumerator and returns the new
		/// enumerator. Unlike AddPropertyUnder, it adds no extra target instances and inherits the
		/// feel in every DisplayMode.
		/// </summary>
		private RenbeTra.SmartPropertyGrid.PropertyEnumerator AddChildProperty(RenbeTra.SmartPropertyGrid.PropertyEnumerator parentEnumerator, RenbeTra.SmartPropertyGrid.Property property)
		{
			Invalidate();
			RenbeTra.SmartPropertyGrid.PropertyEnumerator enumerator = propertyTree.AppendChild(parentEnumerator.Children, property);
			if(property.Value != null)
			{
				// Dynamic attributes are requested from the grid's handlers and stored before
				// child loading and before ApplyPropertyAttributes runs.
				if(property.Value.NeedsDynamicAttributes)
				{
					RenbeTra.SmartPropertyGrid.PropertyValueAttributesNeededEventArgs attributesArgs = new RenbeTra.SmartPropertyGrid.PropertyValueAttributesNeededEventArgs(enumerator);
					propertyGrid.OnPropertyValueAttributesNeeded(attributesArgs);
					property.Value.DynamicAttributes = attributesArgs.Attributes;
				}
			}
			if(property.Value != null)
			{
				property.Value.OwnerEnumerator = enumerator;
				if(!isRebuilding)
				{
					if(ShouldLoadChildren(enumerator))
					{
						ExpandProperty(enumerator, false);
					}
				}
			}
			UpdateVisibleItems();
			if(property.Value != null)
			{
				if(enumerator.Property.Value.Look == null)
				{
					enumerator.Property.Value.Look = GetInheritedLook(parentEnumerator, enumerator);
					if(enumerator.Property.Value.Look != null)
					{
						enumerator.Property.Value.Look.ControlHeightMultiplier();
					}
				}
				if(enumerator.Property.Feel == null)
				{
					property.Value.Feel = GetInheritedFeel(parentEnumerator, enumerator);
				}
				bool readOnly = property.Value.IsReadOnly(enumerator);
				if(readOnly)
				{
					if(ReadOnlyVisual == RenbeTra.SmartPropertyGrid.PropertyGrid.ReadOnlyVisuals.Disabled)
					{
						EnableProperty(enumerator, false);
					}
				}
				AssignValidator(enumerator);
				ApplyPropertyAttributes(enumerator);
			}
			return enumerator;
		}

		/// <summary>
		/// Applies the row's own attributes and those its parent names for it by DisplayName. The
		/// row's Value and its Parent enumerator are used without null checks, so callers call it
		/// only for rows that have a value. A disable or hide attribute with an empty
		/// ChildPropertyName acts on the row itself, and the parent's attributes with a matching
		/// ChildPropertyName act on it too.
		/// </summary>
		private void ApplyPropertyAttributes(RenbeTra.SmartPropertyGrid.PropertyEnumerator enumerator)
		{
			RenbeTra.SmartPropertyGrid.PropertyEnumerator parentEnumerator = enumerator.Parent;
			bool found = false;
			System.Collections.ArrayList disableAttributes = enumerator.Property.Value.GetAttributes(typeof(RenbeTra.SmartPropertyGrid.PropertyDisableAttribute));
			foreach(RenbeTra.SmartPropertyGrid.PropertyDisableAttribute disableAttribute in disableAttributes)
			{
				if(disableAttribute.ChildPropertyName.Length == 0)
				{
					EnableProperty(enumerator, false);
					break;
				}
			}
			if(!found)
			{
				if(parentEnumerator.Property != null)
				{
					if(parentEnumerator.Property.Value != null)
					{
						disableAttributes = parentEnumerator.Property.Value.GetAttributes(typeof(RenbeTra.SmartPropertyGrid.PropertyDisableAttribute));
						foreach(RenbeTra.SmartPropertyGrid.PropertyDisableAttribute parentDisableAttribute in disableAttributes)
						{
							if(parentDisableAttribute.ChildPropertyName.Length > 0)
							{
								if(parentDisableAttribute.ChildPropertyName.CompareTo(enumerator.Property.Value.DisplayName) == 0)
								{
									EnableProperty(enumerator, false);
									break;
								}
							}
						}
					}
				}
			}
			// A PropertyHeightMultiplierAttribute sets the row's HeightMultiplier directly.
			RenbeTra.SmartPropertyGrid.PropertyHeightMultiplierAttribute heightAttribute = enumerator.Property.Value.GetAttribute(typeof(RenbeTra.SmartPropertyGrid.PropertyHeightMultiplierAttribute)) as RenbeTra.SmartPropertyGrid.PropertyHeightMultiplierAttribute;
			if(heightAttribute != null)
			{
				enumerator.Property.HeightMultiplier = heightAttribute.HeightMultiplier;
			}
			RenbeTra.SmartPropertyGrid.PropertyManuallyDisabledAttribute manuallyDisabledAttribute = enumerator.Property.Value.GetAttribute(typeof(RenbeTra.SmartPropertyGrid.PropertyManuallyDisabledAttribute)) as RenbeTra.SmartPropertyGrid.PropertyManuallyDisabledAttribute;
			if(manuallyDisabledAttribute != null)
			{
				// A PropertyManuallyDisabledAttribute marks the row as manually disabled; this is
				// the state HasManuallyDisabledAncestor looks for in ancestors during child
				// loading.
				enumerator.Property.SetManuallyDisabled(enumerator, true);
			}
			System.Collections.ArrayList hideAttributes = enumerator.Property.Value.GetAttributes(typeof(RenbeTra.SmartPropertyGrid.PropertyHideAttribute));
			found = false;
			foreach(RenbeTra.SmartPropertyGrid.PropertyHideAttribute hideAttribute in hideAttributes)
			{
				if(hideAttribute.ChildPropertyName.Length == 0)
				{
					ShowProperty(enumerator, false);
					break;
				}
			}
			if(!found)
			{
				if(parentEnumerator.Property != null)
				{
					if(parentEnumerator.Property.Value != null)
					{
						hideAttributes = parentEnumerator.Property.Value.GetAttributes(typeof(RenbeTra.SmartPropertyGrid.PropertyHideAttribute));
						foreach(RenbeTra.SmartPropertyGrid.PropertyHideAttribute parentHideAttribute in hideAttributes)
						{
							if(parentHideAttribute.ChildPropertyName.Length > 0)
							{
								if(parentHideAttribute.ChildPropertyName.CompareTo(enumerator.Property.Value.DisplayName) == 0)
								{
									ShowProperty(enumerator, false);
									break;
								}
							}
						}
					}
				}
			}
			found = false;
			// For the scroll setting the row's own unnamed attribute wins; only when it is missing
			// does a parent attribute naming this row apply. Example: with both present, found
			// becomes true and the parent's value is not used.
			System.Collections.ArrayList scrollAttributes = enumerator.Property.Value.GetAttributes(typeof(RenbeTra.SmartPropertyGrid.ScrollValueOnTextboxDoubleClickAttribute));
			foreach(RenbeTra.SmartPropertyGrid.ScrollValueOnTextboxDoubleClickAttribute scrollAttribute in scrollAttributes)
			{
				if(scrollAttribute.ChildPropertyName.Length == 0)
				{
					found = true;
					enumerator.Property.Value.ScrollValueOnTextboxDoubleClick = scrollAttribute.ScrollValue;
					break;
				}
			}
			if(!found)
			{
				if(parentEnumerator.Property != null)
				{
					if(parentEnumerator.Property.Value != null)
					{
						scrollAttributes = parentEnumerator.Property.Value.GetAttributes(typeof(RenbeTra.SmartPropertyGrid.ScrollValueOnTextboxDoubleClickAttribute));
						foreach(RenbeTra.SmartPropertyGrid.ScrollValueOnTextboxDoubleClickAttribute parentScrollAttribute in scrollAttributes)
						{
							if(parentScrollAttribute.ChildPropertyName.Length > 0)
							{
								if(parentScrollAttribute.ChildPropertyName.CompareTo(enumerator.Property.Value.DisplayName) == 0)
								{
									enumerator.Property.Value.ScrollValueOnTextboxDoubleClick = parentScrollAttribute.ScrollValue;
									break;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds further target objects to an indirect value. Null targetInstances falls back to
		/// defaultTargetInstances, and nothing happens when there is no array or it has only one
		/// element.
		/// </summary>
		private void AddExtraTargetInstances(RenbeTra.SmartPropertyGrid.PropertyEnumerator enumerator, object[] targetInstances, System.ComponentModel.PropertyDescriptor descriptor)
		{
			if(targetInstances == null)
			{
				if(defaultTargetInstances != null)
				{
					targetInstances = defaultTargetInstances;
				}
			}
			if(targetInstances != null && targetInstances.Length > 1)
			{
				RenbeTra.SmartPropertyGrid.PropertyValueIndirect indirectValue = enumerator.Property.Value as RenbeTra.SmartPropertyGrid.PropertyValueIndirect;
				// Instances are added from index 1 on; element 0 is never passed to
				// AddTargetInstance. Example: three default instances give two calls.
				for(int i = 1; i < targetInstances.Length; i++)
				{
					indirectValue.AddTargetInstance(targetInstances[i], descriptor);
				}
			}
		}

		/// <summary>
		/// Builds an indirect property for target and descriptor, appends it as the last child of
		/// parentEnumerator, and returns its enumerator; throws unless DisplayMode is 0.
		/// </summary>
		public RenbeTra.SmartPropertyGrid.PropertyEnumerator AddIndirectProperty(RenbeTra.SmartPropertyGrid.PropertyEnumerator parentEnumerator, int id, string label, object target, System.ComponentModel.PropertyDescriptor descriptor, string comment, System.Attribute[] attributes)
		{
			if(DisplayMode != 0)
			{
				throw new System.Exception(StringTable.GetString(1726));
			}
			RenbeTra.SmartPropertyGrid.Property property = new RenbeTra.SmartPropertyGrid.Property(id, label);
			property.Comment = comment;
			property.ParentGrid = propertyGrid;
			property.InternalValue = new RenbeTra.SmartPropertyGrid.PropertyValueIndirect(propertyGrid, null, target, descriptor, attributes);
			RenbeTra.SmartPropertyGrid.PropertyEnumerator enumerator = AddChildProperty(parentEnumerator, property);
			// Under a disabled ancestor the new row starts disabled; this is done after insertion,
			// since it was built before its final place in the tree was known.
			if(HasDisabledAncestor(enumerator))
			{
				property.SetEnabledState(enumerator, false, true, true);
			}
			// Layout is refreshed before the created event, so handlers see the row already
			// placed.
			UpdateGridLayout();
			propertyGrid.OnPropertyCreated(new RenbeTra.SmartPropertyGrid.PropertyCreatedEventArgs(enumerator));
			return enumerator;
		}

		/// <summary>
		/// Like AddIndirectProperty, but the new row is inserted before beforeEnumerator as its
		/// sibling instead of being appended under a parent.
		/// </summary>
		public RenbeTra.SmartPropertyGrid.PropertyEnumerator AddIndirectPropertyUnder(RenbeTra.SmartPropertyGrid.PropertyEnumerator beforeEnumerator, int id, string label, object target, System.ComponentModel.PropertyDescriptor descriptor, string comment, System.Attribute[] attributes)
		{
			if(DisplayMode != 0)
			{
				throw new System.Exception(StringTable.GetString(1726));
			}
			RenbeTra.SmartPropertyGrid.Property property = new RenbeTra.SmartPropertyGrid.Property(id, label);
			property.Comment = comment;
			property.ParentGrid = propertyGrid;
			property.InternalValue = new RenbeTra.SmartPropertyGrid.PropertyValueIndirect(propertyGrid, null, target, descriptor, attributes);
			RenbeTra.SmartPropertyGrid.PropertyEnumerator enumerator = AddPropertyUnder(beforeEnumerator, property);
			// The same disabled-ancestor check as in AddIndirectProperty, run after the row has
			// its final place.
			if(HasDisabledAncestor(enumerator))
			{
				property.SetEnabledState(enumerator, false, true, true);
			}
			UpdateGridLayout();
			propertyGrid.OnPropertyCreated(new RenbeTra.SmartPropertyGrid.PropertyCreatedEventArgs(enumerator));
			return enumerator;
		}
	}

}
