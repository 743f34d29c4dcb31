using System.Drawing;
using System.Windows.Forms;


namespace RenbeTra.SmartPropertyGrid
{
    /// <summary>
    /// mouse event arguments used to indicated where the mouse pressed occured
    /// </summary>
    public class SPGMouseEventArgs : MouseEventArgs
    {
        /// <summary>
        /// May be null when the click landed outside any property.
        /// </summary>
        private PropertyEnumerator _propertyEnumerator;
        /// <summary>
        /// Tells handlers which part of the grid was hit, since the coordinates alone do not say.
        /// </summary>
        private PropertyGrid.HitTests _hitTest;
        /// <summary>
        /// Bounds of the item that was hit, so handlers can place popups or redraw without
        /// recomputing layout.
        /// </summary>
        private Rectangle _propertyRect;


        /// <summary>
        /// Creates a new event arguments object.
        /// </summary>
        /// <param name="propertyEnumerator">Enumerator of property where mouse down occured, can be null.</param>
        /// <param name="hitTest">Area that received mouse down.</param>
        /// <param name="itemRect">Bounding rectangle of item that received mouse down.</param>
        /// <param name="e">Source mouse events.</param>
        public SPGMouseEventArgs(PropertyEnumerator propertyEnumerator, PropertyGrid.HitTests hitTest, Rectangle itemRect, MouseEventArgs e)
            : base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
        {
            _propertyEnumerator = propertyEnumerator;
            _hitTest = hitTest;
            _propertyRect = itemRect;
        }


        /// <summary>
        /// enumerator of the property where mouse down occured
        /// </summary>
        public PropertyEnumerator PropertyEnumerator { get { return _propertyEnumerator; } }


        /// <summary>
        /// area that received mouse down
        /// </summary>
        public PropertyGrid.HitTests HitTest { get { return _hitTest; } }


        /// <summary>
        /// bounding rectangle of item that received mouse down
        /// </summary>
        public Rectangle PropertyRect { get { return _propertyRect; } }
    }
}
