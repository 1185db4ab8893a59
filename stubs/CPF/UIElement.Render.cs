// Stand-in for the CPF UI framework (no registry serves it): drawing an element into a bitmap.
using CPF.Drawing;

namespace CPF
{
    public partial class UIElement
    {
        /// <summary>Draws the element into the bitmap: the stand-in draws nothing (the bitmap stays blank).</summary>
        public void Render(RenderTargetBitmap bitmap, Rect source, Rect target) { }
    }
}
