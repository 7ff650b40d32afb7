using System.Windows.Forms;

namespace MIPSDisassembler
{
    /// <summary>
    /// The listing's text box. It holds one page of rows at a time; the form draws and edits them.
    /// The form counts one character for each line break, as Windows' rich edit control keeps
    /// them, so CRLF goes in as LF. Mono's text box draws a coloured run after a tab at the wrong
    /// place, so each tab is held as an em space, one character for one, and read back as a tab.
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

        private static string ToControl(string text)
        {
            return text.Replace("\r\n", "\n").Replace('\t', TabStandIn);
        }
    }
}
