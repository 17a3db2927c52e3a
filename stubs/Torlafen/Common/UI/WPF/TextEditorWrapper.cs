// Stands in for the maker's WPF helper (Torlafen.Common.UI.WPF.TextEditorWrapper): attaches WPF's
// internal text editor to a TextBlock through reflection, so its text can be selected and copied.
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Torlafen.Common.UI.WPF
{
    public class TextEditorWrapper
    {
        private const BindingFlags Internal = BindingFlags.Instance | BindingFlags.NonPublic;

        private static readonly Assembly Framework = typeof(FrameworkElement).Assembly;
        private static readonly Type TextEditorType = Framework.GetType("System.Windows.Documents.TextEditor", true);
        private static readonly Type TextContainerType = Framework.GetType("System.Windows.Documents.ITextContainer", true);

        private static readonly PropertyInfo EditorIsReadOnly = TextEditorType.GetProperty("IsReadOnly", Internal);
        private static readonly PropertyInfo EditorTextView = TextEditorType.GetProperty("TextView", Internal);
        private static readonly PropertyInfo ContainerTextView = TextContainerType.GetProperty("TextView");
        private static readonly PropertyInfo TextBlockTextContainer = typeof(TextBlock).GetProperty("TextContainer", Internal);

        private static readonly MethodInfo RegisterHandlers = TextEditorType.GetMethod("RegisterCommandHandlers",
            BindingFlags.Static | BindingFlags.NonPublic, null,
            new[] { typeof(Type), typeof(bool), typeof(bool), typeof(bool) }, null);

        /// <summary>
        /// The internal editor; kept so it lives as long as this wrapper.
        /// </summary>
        private readonly object _editor;

        private TextEditorWrapper(object textContainer, FrameworkElement uiScope, bool isUndoEnabled)
        {
            _editor = Activator.CreateInstance(TextEditorType, Internal, null,
                new[] { textContainer, uiScope, isUndoEnabled }, null);
        }

        /// <summary>
        /// Registers the editor's commands (select, copy, ...) for every instance of the control type.
        /// </summary>
        public static void RegisterCommandHandlers(Type controlType, bool acceptsRichContent, bool readOnly, bool registerEventListeners)
        {
            RegisterHandlers.Invoke(null, new object[] { controlType, acceptsRichContent, readOnly, registerEventListeners });
        }

        /// <summary>
        /// Creates a read-only editor over the text block's own text container.
        /// </summary>
        public static TextEditorWrapper CreateFor(TextBlock textBlock)
        {
            var textContainer = TextBlockTextContainer.GetValue(textBlock, null);
            var wrapper = new TextEditorWrapper(textContainer, textBlock, false);
            EditorIsReadOnly.SetValue(wrapper._editor, true, null);
            EditorTextView.SetValue(wrapper._editor, ContainerTextView.GetValue(textContainer, null), null);
            return wrapper;
        }
    }
}
