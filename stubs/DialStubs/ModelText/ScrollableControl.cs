// Stand-in for the commercial HTML editor control ModelText.ModelEditControl.ScrollableControl: a
// read-only text box that shows the text of the opened HTML document, its links in blue. The
// document's elements are kept as a tree; a click on a link's text raises the "click" listeners of
// that element and of its parents.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ModelText.ModelEditControl
{
    /// <summary>
    /// ModelEdit turns the HTML into plain text with a regex tokenizer and builds a DomElement tree
    /// as it goes, giving each element Start and End offsets into that text. It then writes the
    /// text as RTF, wrapping the span of each link that has an href and covers at least one
    /// character in a blue colour group. On a mouse-up, the character index under the pointer is
    /// mapped to the deepest element whose range contains it, and its click listeners fire,
    /// followed by those of each ancestor.
    /// </summary>
    public class ScrollableControl : UserControl
    {
        public readonly Panel control = new Panel { Dock = DockStyle.Fill };

        public readonly RichTextBox editControl = new RichTextBox { Dock = DockStyle.Fill, ReadOnly = true, BorderStyle = BorderStyle.None, BackColor = Color.White, DetectUrls = false };

        public readonly ModelEdit modelEdit;

        public ScrollableControl()
        {
            modelEdit = new ModelEdit(editControl);
            control.Controls.Add(editControl);
            Controls.Add(control);
        }
    }

    public class ModelEdit
    {
        private static readonly Regex Token = new Regex(@"<!--.*?-->|<!.*?>|<(/?)([a-zA-Z][a-zA-Z0-9]*)([^>]*)>|[^<]+|<", RegexOptions.Singleline);
        private static readonly HashSet<string> EmptyTags = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "br", "img", "hr", "meta", "link", "input", "col", "base" };
        private static readonly HashSet<string> BlockTags = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "p", "div", "br", "h1", "h2", "h3", "h4", "h5", "h6", "li", "tr", "table", "ul", "ol", "hr" };
        private static readonly HashSet<string> HiddenTags = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "head", "script", "style", "title" };

        private readonly RichTextBox _view;

        private string _rtf;

        public DomDocument domDocument { get; private set; }

        public ModelEdit(RichTextBox view)
        {
            _view = view;
            domDocument = new DomDocument();
            _view.MouseUp += OnViewMouseUp;
            // Mono drops the colours of text set while the box is hidden.
            _view.VisibleChanged += delegate
            {
                if (_view.Visible && _rtf != null)
                    _view.Rtf = _rtf;
            };
        }

        public void openDocument(TextReader reader)
        {
            domDocument = new DomDocument();
            var open = new Stack<DomElement>();
            var text = new StringBuilder();
            foreach (Match token in Token.Matches(reader.ReadToEnd()))
            {
                if (token.Value.StartsWith("<!"))
                    continue;
                DomNodeList children = open.Count > 0 ? open.Peek().childNodes : domDocument.childNodes;
                if (!token.Groups[2].Success)
                {
                    string words = Regex.Replace(WebUtility.HtmlDecode(token.Value), @"\s+", " ");
                    if (!IsHidden(open) && !(words == " " && (text.Length == 0 || text[text.Length - 1] == '\n')))
                        text.Append(words);
                    continue;
                }
                string tag = token.Groups[2].Value.ToLowerInvariant();
                if (BlockTags.Contains(tag) && text.Length > 0 && text[text.Length - 1] != '\n')
                    text.Append('\n');
                if (token.Groups[1].Value == "/")
                {
                    if (FindOpen(open, tag) == null)
                        continue;
                    DomElement closed;
                    do
                    {
                        closed = open.Pop();
                        closed.End = text.Length;
                    }
                    while (closed.tagName != tag);
                    continue;
                }
                var element = new DomElement(tag, open.Count > 0 ? open.Peek() : null) { Start = text.Length, End = text.Length };
                foreach (Match attribute in Regex.Matches(token.Groups[3].Value, @"([^\s=/]+)\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))"))
                    element.Attributes[attribute.Groups[1].Value.ToLowerInvariant()] = WebUtility.HtmlDecode(attribute.Groups[2].Value + attribute.Groups[3].Value + attribute.Groups[4].Value);
                children.elements.Add(element);
                if (!EmptyTags.Contains(tag) && !token.Groups[3].Value.EndsWith("/"))
                    open.Push(element);
            }
            while (open.Count > 0)
                open.Pop().End = text.Length;

                        var links = new List<DomElement>();
            FindLinks(domDocument.childNodes, links);
            var rtf = new StringBuilder(@"{\rtf1\ansi{\colortbl ;\red0\green0\blue255;}");
            for (int i = 0; i <= text.Length; i++)
            {
                foreach (DomElement link in links)
                    rtf.Append(link.End == i ? "}" : string.Empty).Append(link.Start == i ? @"{\cf1 " : string.Empty);
                if (i < text.Length)
                    rtf.Append(text[i] == '\n' ? @"\par " : text[i] == '\\' || text[i] == '{' || text[i] == '}' ? "\\" + text[i] : text[i] > 127 ? @"\u" + (int)text[i] + "?" : text[i].ToString());
            }
            _rtf = rtf.Append('}').ToString();
            _view.Rtf = _rtf;
        }

        private static DomElement FindOpen(Stack<DomElement> open, string tag)
        {
            foreach (DomElement element in open)
                if (element.tagName == tag)
                    return element;
            return null;
        }

        private static bool IsHidden(Stack<DomElement> open)
        {
            foreach (DomElement element in open)
                if (HiddenTags.Contains(element.tagName))
                    return true;
            return false;
        }

        private static void FindLinks(DomNodeList nodes, List<DomElement> links)
        {
            foreach (DomElement element in nodes.elements)
            {
                if (element.tagName == "a" && element.getAttribute("href") != null && element.End > element.Start)
                    links.Add(element);
                else
                    FindLinks(element.childNodes, links);
            }
        }

        private void OnViewMouseUp(object sender, MouseEventArgs e)
        {
            int index = _view.GetCharIndexFromPosition(e.Location);
            for (DomElement element = FindAt(domDocument.childNodes, index); element != null; element = element.parentNode)
                element.RaiseEvent("click");
        }

        private static DomElement FindAt(DomNodeList nodes, int index)
        {
            foreach (DomElement element in nodes.elements)
            {
                if (index >= element.Start && index < element.End)
                    return FindAt(element.childNodes, index) ?? element;
            }
            return null;
        }
    }

    public class DomDocument
    {
        public DomNodeList childNodes { get; } = new DomNodeList();
    }

    public class DomNodeList
    {
        public List<DomElement> elements { get; } = new List<DomElement>();
    }

    public class DomElement
    {
        private readonly Dictionary<string, List<EventHandler>> _listeners = new Dictionary<string, List<EventHandler>>();

        internal readonly Dictionary<string, string> Attributes = new Dictionary<string, string>();
        internal int Start;
        internal int End;

        public DomElement(string tagName, DomElement parentNode)
        {
            this.tagName = tagName;
            this.parentNode = parentNode;
        }

        public string tagName { get; }

        public DomElement parentNode { get; }

        public DomNodeList childNodes { get; } = new DomNodeList();

        public string getAttribute(string name)
        {
            string value;
            return Attributes.TryGetValue(name.ToLowerInvariant(), out value) ? value : null;
        }

        public void addEventListener(string type, EventHandler listener)
        {
            if (!_listeners.ContainsKey(type))
                _listeners[type] = new List<EventHandler>();
            _listeners[type].Add(listener);
        }

        internal void RaiseEvent(string type)
        {
            List<EventHandler> listeners;
            if (_listeners.TryGetValue(type, out listeners))
                foreach (EventHandler listener in listeners)
                    listener(this, EventArgs.Empty);
        }
    }
}
