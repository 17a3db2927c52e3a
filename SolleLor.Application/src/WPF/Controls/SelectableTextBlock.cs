using Torlafen.Common.UI.WPF;
using System.Windows;
using System.Windows.Controls;

namespace SolleLor.Application.WPF.Controls
{
    public class SelectableTextBlock : TextBlock
    {
        /// <summary>
        /// Keeps the editor wrapper created for this block alive for as long as the block exists.
        /// </summary>
        private readonly TextEditorWrapper _editor;

        static SelectableTextBlock()
        {
            // SelectableTextBlock needs Focusable set to true since selecting 
            // text modifies the selection property.
            FocusableProperty.OverrideMetadata(typeof(SelectableTextBlock),
                new FrameworkPropertyMetadata(true));
            // Command handlers are registered per type, so this runs once here rather than per
            // instance.
            TextEditorWrapper.RegisterCommandHandlers(typeof(SelectableTextBlock), true, true, true);

            // disable the visual indication of focus
            FocusVisualStyleProperty.OverrideMetadata(typeof(SelectableTextBlock),
                new FrameworkPropertyMetadata((object)null));
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SelectableTextBlock()
        {
            // Each instance gets its own wrapper bound to itself.
            _editor = TextEditorWrapper.CreateFor(this);
        }
    }
}
