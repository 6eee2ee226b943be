/*
 * Lays out a caption TextBlock followed by the editors a subclass adds, all in one horizontal
 * WrapPanel that is the control's content, so the line wraps when it is too narrow. The caption
 * text follows Caption and IsNegate, taking the negated caption only when one was given, and the
 * block is collapsed whenever that text is empty. Subclasses add their editors and labels in their
 * constructors and supply the reading and writing of the two values.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace PSClient2
{
    /// <summary>
    /// Common part of the filter controls: the caption (the negated one while IsNegate is set)
    /// followed by the editors in one wrapping line.
    /// </summary>
    public abstract class FilterControlBase : UserControl, IFilterControl
    {
        readonly TextBlock f_caption_block;
        readonly WrapPanel f_panel;
        string f_caption;
        string f_negate_caption;
        bool f_is_negate;

        protected FilterControlBase()
        {
            f_panel = new WrapPanel { Orientation = Orientation.Horizontal };
            // Starts collapsed, so a control that never gets a caption leaves no room for one.
            f_caption_block = new TextBlock { Margin = new Thickness(2), VerticalAlignment = VerticalAlignment.Center, Visibility = Visibility.Collapsed };
            // Added first, so the caption always comes before the editors that subclass
            // constructors add after this one runs.
            f_panel.Children.Add(f_caption_block);
            Content = f_panel;
        }

        protected void AddEditor(UIElement element)
        {
            f_panel.Children.Add(element);
        }

        protected void AddLabel(string text)
        {
            AddEditor(new TextBlock { Text = text, Margin = new Thickness(2), VerticalAlignment = VerticalAlignment.Center });
        }

        public string Caption
        {
            get { return f_caption; }
            set
            {
                f_caption = value;
                UpdateCaption();
            }
        }

        public virtual void Init(string caption, string negate_caption, IEnumerable items_source)
        {
            // The negated caption is stored before Caption is set, because the Caption setter
            // already redraws with it. items_source is ignored here; subclasses that use it
            // override Init.
            f_negate_caption = negate_caption;
            Caption = caption;
        }

        public bool IsNegate
        {
            get { return f_is_negate; }
            set
            {
                f_is_negate = value;
                UpdateCaption();
            }
        }

        void UpdateCaption()
        {
            // Example: IsNegate set and no negated caption shows the normal caption; null or empty
            // text collapses the block.
            f_caption_block.Text = f_is_negate && f_negate_caption != null ? f_negate_caption : f_caption;
            f_caption_block.Visibility = string.IsNullOrEmpty(f_caption_block.Text) ? Visibility.Collapsed : Visibility.Visible;
        }

        public abstract void ValuesFromControl(out object v1, out object v2);

        public abstract void ValuesToControl(object v1, object v2);
    }
}
