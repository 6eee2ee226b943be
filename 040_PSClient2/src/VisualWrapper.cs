using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PSClient2
{
    /// <summary>
    /// Element that shows one visual as its only child: VideoHost's renderer holds the HostVisual whose content
    /// RenderThread draws on its own thread.
    /// </summary>
    public class VisualWrapper : FrameworkElement
    {
        private Visual f_child;

        public Visual Child
        {
            get { return f_child; }
            set
            {
                if (f_child != null)
                    RemoveVisualChild(f_child);
                f_child = value;
                if (f_child != null)
                    AddVisualChild(f_child);
            }
        }

        protected override int VisualChildrenCount
        {
            get { return f_child != null ? 1 : 0; }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (f_child == null || index != 0)
                throw new ArgumentOutOfRangeException("index");
            return f_child;
        }
    }

    /// <summary>
    /// Presentation source of a visual tree living on another thread: its root is shown in the HostVisual the
    /// source was made for (through a VisualTarget).
    /// </summary>
    public class VisualTargetPresentationSource : PresentationSource
    {
        private readonly VisualTarget f_visual_target;

        public VisualTargetPresentationSource(HostVisual host_visual)
        {
            f_visual_target = new VisualTarget(host_visual);
        }

        public override Visual RootVisual
        {
            get { return f_visual_target.RootVisual; }
            set
            {
                Visual old_root = f_visual_target.RootVisual;
                f_visual_target.RootVisual = value;
                RootChanged(old_root, value);
            }
        }

        public override bool IsDisposed
        {
            get { return false; }
        }

        protected override CompositionTarget GetCompositionTargetCore()
        {
            return f_visual_target;
        }
    }

    /// <summary>
    /// Drawing surface of RenderThread: a 32-bit bitmap written through its back buffer and drawn stretched over
    /// Width x Height. Used on the render thread only.
    /// </summary>
    public class WBDraw : DrawingVisual
    {
        private WriteableBitmap f_bitmap;
        private double f_width;
        private double f_height;

        public double Width
        {
            get { return f_width; }
            set { f_width = value; Redraw(); }
        }

        public double Height
        {
            get { return f_height; }
            set { f_height = value; Redraw(); }
        }

        /// <summary>
        /// Locks a bitmap of the given size (a new one when the size changed) and returns its back buffer, width * 4
        /// bytes a row; EndUpdate shows what was written.
        /// </summary>
        public IntPtr BeginUpdate(int width, int height)
        {
            if (f_bitmap == null || f_bitmap.PixelWidth != width || f_bitmap.PixelHeight != height)
            {
                f_bitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgr32, null);
                Redraw();
            }
            f_bitmap.Lock();
            return f_bitmap.BackBuffer;
        }

        public void EndUpdate()
        {
            f_bitmap.AddDirtyRect(new Int32Rect(0, 0, f_bitmap.PixelWidth, f_bitmap.PixelHeight));
            f_bitmap.Unlock();
        }

        public void Clear()
        {
            f_bitmap = null;
            Redraw();
        }

        private void Redraw()
        {
            using (var dc = RenderOpen())
            {
                if (f_bitmap != null && f_width > 0 && f_height > 0)
                    dc.DrawImage(f_bitmap, new Rect(0, 0, f_width, f_height));
            }
        }
    }
}
