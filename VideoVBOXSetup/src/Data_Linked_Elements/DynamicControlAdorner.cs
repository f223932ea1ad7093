using System;
using System.Windows.Documents;
using System.Windows.Media;

namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// Draws a label's text on the adorner layer, above the label's background, by calling the
    /// render override the label has subscribed.
    /// </summary>
    public class DynamicControlAdorner : Adorner
    {
        /// <summary>
        /// Initializes a new adorner over a label. It takes no clicks.
        /// </summary>
        public DynamicControlAdorner(StaticLabel adornedElement)
            : base(adornedElement)
        {
            IsHitTestVisible = false;
        }

        /// <summary>
        /// Makes handler the one that draws the label; it replaces any handler subscribed before.
        /// </summary>
        public static void OnRenderOverrideSubscribe(StaticLabel element, EventHandler<RenderOverrideEventArgs> handler)
        {
            element.RenderOverride = handler;
        }

        /// <summary>
        /// Lets the label draw itself while it is visible.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            StaticLabel label = (StaticLabel)AdornedElement;
            if (label.IsVisible && label.RenderOverride != null)
            {
                label.RenderOverride(label, new RenderOverrideEventArgs(drawingContext));
            }
        }
    }

    /// <summary>
    /// Carries the drawing context an element draws into on the adorner layer.
    /// </summary>
    public class RenderOverrideEventArgs : EventArgs
    {
        /// <summary>
        /// The drawing context to draw into.
        /// </summary>
        public readonly DrawingContext dc;

        /// <summary>
        /// Initializes a new instance of the RenderOverrideEventArgs class.
        /// </summary>
        public RenderOverrideEventArgs(DrawingContext dc)
        {
            this.dc = dc;
        }
    }
}
