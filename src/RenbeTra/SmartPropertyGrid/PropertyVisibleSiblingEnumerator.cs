namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// Enumerate Property on a collection of properties that have same parent and are Visible.<br></br>
	/// A property is showed in a grid (aka visible), if each of his parent is Expanded.<br />
	/// </summary>
	public class PropertyVisibleSiblingEnumerator:PropertySiblingEnumerator
	{
		#region "Constructor"
		/// <summary>
		/// Create an enumerator to enumerate the sibling (children of same parent) visible properties of the property held by the node.
		/// </summary>
		/// <param name="node">The node where the enumeration start.</param>
		internal PropertyVisibleSiblingEnumerator (App.TreeNode node):base(node)
		{
			PropertyEnumerator enumerator=new PropertyDeepEnumerator (Node);
			while(enumerator.HasParent)
			{
				enumerator.MoveParent ();
				if(enumerator.Property.Expanded)
				{
					if(enumerator.Property.Visible)
						continue;
				}
				// A collapsed or hidden ancestor means no sibling is on screen, so the enumerator
				// starts at RightBound, the end position.
				Node=RightBound.Node;
				break;
			}
			// Skips hidden siblings so the start rests on the first visible one, or on RightBound
			// if none is visible.
			if(this!=LeftBound )
			{
				while(this!=RightBound)
				{
					if (Property.Visible)
					{
						break;
					}
					MoveNext();
				}
			}
		}
		#endregion
		#region "Function"
        public override object Clone()
        {
            return this.GetVisibleSiblingEnumerator();
        }

        public override PropertyEnumerator MoveNext()
        {
            if (this == RightBound)
            {
                return this;
            }
            // Always steps at least once, then passes over hidden entries; reaching RightBound
            // ends the walk without testing its Property.
            do
            {
                this.Node = this.Node.Next;
                if (this == RightBound)
                {
                    break;
                }
            }
            while (!this.Property.Visible);
            return this;
        }

        public override PropertyEnumerator MovePrev()
        {
            if (this == LeftBound)
            {
                return this;
            }
            do
            {
                this.Node = this.Node.Previous;
                if (this == LeftBound)
                {
                    break;
                }
            }
            while (!this.Property.Visible);
            return this;
        }

        public override PropertyEnumerator MoveFirst()
        {
            // An empty sibling list leaves the enumerator on LeftBound.
            if (this.Node.List.Count == 0)
            {
                this.Node = LeftBound.Node;
            }
            else
            {
                this.Node = this.Node.List.First;
                while ((this != RightBound) && !this.Property.Visible)
                {
                    this.Node = this.Node.Next;
                }
                // When no sibling is visible, the result is LeftBound, as in the empty case.
                if (this == RightBound)
                {
                    this.Node = LeftBound.Node;
                }
            }
            return this;
        }

        public override PropertyEnumerator MoveLast()
        {
            if (this.Node.List.Count == 0)
            {
                this.Node = RightBound.Node;
            }
            else
            {
                this.Node = this.Node.List.Last;
                while ((this != LeftBound) && !this.Property.Visible)
                {
                    this.Node = this.Node.Previous;
                }
                // When no sibling is visible, the result is RightBound, as in the empty case.
                if (this == LeftBound)
                {
                    this.Node = RightBound.Node;
                }
            }
            return this;
        }
        #endregion
	}
}
