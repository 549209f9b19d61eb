/*
 * A TextBlock whose inline content can be bound as an array. Each new array value replaces the
 * block's Inlines with the array's items.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace CyraDor.Controls
{
    public class InlineTextBlock : TextBlock
    {
        public Inline[] InlineCollection
        {
            get { return (Inline[])GetValue(InlineCollectionProperty); }
            set { SetValue(InlineCollectionProperty, value); }
        }
        public static readonly DependencyProperty InlineCollectionProperty =
            DependencyProperty.Register("InlineCollection", typeof(Inline[]), typeof(InlineTextBlock), new UIPropertyMetadata(delegate(DependencyObject sender, DependencyPropertyChangedEventArgs args)
            {
                var textblock = sender as InlineTextBlock;
                if (textblock != null)
                {
                    // Clearing first means a null or non-array value leaves the block empty rather
                    // than keeping the old content.
                    textblock.Inlines.Clear();
                    var items = args.NewValue as Inline[];
                    if (items != null)
                        textblock.Inlines.AddRange(items);
                }
            }));
    }
}
