// Stand-in for the CPF UI framework (no registry serves it): drawing an element into a bitmap. The stand-in
// draws nothing, so the bitmap keeps its pixels.
using CPF.Drawing;

namespace CPF
{
    public partial class UIElement
    {
        public void Render(RenderTargetBitmap bitmap, Rect source, Rect target) { }
    }
}
