using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace MIPSDisassembler
{
    /// <summary>
    /// The listing's text box. It holds one page of rows at a time; the form draws and edits them.
    /// The form counts one character for each line break, as Windows' rich edit control keeps
    /// them, so CRLF goes in as LF. Mono's text box draws a coloured run after a tab at the wrong
    /// place, so each tab is held as an em space, one character for one, and read back as a tab;
    /// copies put the tabs on the clipboard, which keeps no em space. Mono's text box keeps a
    /// selection's back colour without drawing it, so its document is given the colour the way
    /// SelectionColor gives it the text colour. A point past the end of a coloured row is answered
    /// by Mono with the next row's first character, and a click there puts the caret on it; both
    /// belong to the row's end.
    /// </summary>
    public class MIPSDisassemblerControlsControl : RichTextBox
    {
        private const char TabStandIn = '\u2003';

        public new string Text
        {
            get
            {
                return base.Text.Replace(TabStandIn, '\t');
            }
            set
            {
                base.Text = ToControl(value);
            }
        }

        public new string SelectedText
        {
            get
            {
                return base.SelectedText.Replace(TabStandIn, '\t');
            }
            set
            {
                base.SelectedText = ToControl(value);
            }
        }

        public new string[] Lines
        {
            get
            {
                string[] lines = base.Lines;
                for (int i = 0; i < lines.Length; i++)
                {
                    lines[i] = lines[i].Replace(TabStandIn, '\t');
                }
                return lines;
            }
        }

        public new void AppendText(string text)
        {
            base.AppendText(ToControl(text));
        }

        public new Color SelectionBackColor
        {
            get
            {
                return base.SelectionBackColor;
            }
            set
            {
                base.SelectionBackColor = value;
                FieldInfo documentField = typeof(TextBoxBase).GetField("document", BindingFlags.NonPublic | BindingFlags.Instance);
                if (documentField == null)
                {
                    return;
                }
                object document = documentField.GetValue(this);
                object start = GetField(document, "selection_start");
                object end = GetField(document, "selection_end");
                foreach (MethodInfo formatText in document.GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance))
                {
                    ParameterInfo[] parameters = formatText.GetParameters();
                    if (formatText.Name == "FormatText" && parameters.Length == 8)
                    {
                        formatText.Invoke(document, new object[] {
                            GetField(start, "line"), (int)GetField(start, "pos") + 1,
                            GetField(end, "line"), (int)GetField(end, "pos") + 1,
                            null, Color.Empty, value, Enum.ToObject(parameters[7].ParameterType, 2) });
                    }
                }
                this.Select(this.SelectionStart, this.SelectionLength);
                this.Invalidate();
            }
        }

        public override int GetCharIndexFromPosition(Point pt)
        {
            int index = base.GetCharIndexFromPosition(pt);
            if (index > 0 && this.GetPositionFromCharIndex(index).Y > pt.Y)
            {
                return index - 1;
            }
            return index;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (this.SelectionLength == 0 && this.SelectionStart > 0 && this.GetPositionFromCharIndex(this.SelectionStart).Y > e.Y)
            {
                this.Select(this.SelectionStart - 1, 0);
            }
        }

        public new void Copy()
        {
            if (this.SelectionLength > 0)
            {
                Clipboard.SetText(this.SelectedText);
            }
        }

        public new void Cut()
        {
            this.Copy();
            this.SelectedText = "";
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == (Keys.Control | Keys.C))
            {
                this.Copy();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private static object GetField(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(owner);
        }

        private static string ToControl(string text)
        {
            return text.Replace("\r\n", "\n").Replace('\t', TabStandIn);
        }
    }
}
