// Stand-in for AvalonEdit's TextEditor and SearchPanel (ICSharpCode.AvalonEdit), which NuGet does
// not serve here: a plain WPF TextBox with only the members SAPro's XML test window uses. It has
// no syntax highlighting, line numbers or search panel of its own.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : TextBox
    {
        public TextEditor()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            Document = new TextDocument(this);
        }

        public TextDocument Document { get; }

        /// <summary>The name of the highlighting, such as "XML"; the stand-in does not highlight.</summary>
        public string SyntaxHighlighting { get; set; }

        public bool ShowLineNumbers { get; set; }
    }

    public class TextDocument
    {
        readonly TextBox _owner;

        internal TextDocument(TextBox owner)
        {
            _owner = owner;
        }

        public string Text
        {
            get => _owner.Text;
            set => _owner.Text = value;
        }
    }
}

namespace ICSharpCode.AvalonEdit.Search
{
    public class SearchPanel
    {
        SearchPanel(TextEditor textArea)
        {
            TextArea = textArea;
        }

        public TextEditor TextArea { get; }

        public static SearchPanel Install(TextEditor editor) => new SearchPanel(editor);
    }
}
