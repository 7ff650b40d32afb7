using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MIPSDisassembler;
using MIPSDisassemblerShared;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the main window as the program joins it: its own handlers and private methods, with
/// each modal dialog it opens answered in turn. Windows Forms needs an STA thread, so every
/// test body runs on one.
/// </summary>
public class FormDriver
{
    public const BindingFlags Members = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

    public MIPSMainForm Form;
    public List<string> Messages = new List<string>();
    private Queue<Action<Form>> answers = new Queue<Action<Form>>();
    private List<Form> answered = new List<Form>();

    public static void Run(Action<FormDriver> test)
    {
        Exception failure = null;
        Thread thread = new Thread(() =>
        {
            FormDriver driver = new FormDriver();
            try
            {
                driver.Open();
                test(driver);
            }
            catch (Exception e)
            {
                failure = e;
            }
            finally
            {
                driver.Form.Dispose();
            }
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.IsBackground = true;
        thread.Start();
        if (!thread.Join(TimeSpan.FromSeconds(60)))
        {
            throw new TimeoutException("A dialog was left open");
        }
        if (failure != null)
        {
            throw new Exception(failure.Message, failure);
        }
    }

    /// <summary>
    /// Shows the window. Its Load sets up the per-tab lists, then asks for the entry assembly's
    /// folder, which a test host does not have: the configuration beside the tests is read here
    /// instead, as Load reads the one beside the program.
    /// </summary>
    private void Open()
    {
        Application.ThreadException += (sender, e) => Messages.Add("exception " + e.Exception.Message);
        Form = new MIPSMainForm();
        Form.Show();
        Messages.Clear();
        Set("configFile", ReadXMLConfiguration.ReadDisassembler(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DisassemblerConfiguration.xml")));
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        timer.Interval = 50;
        timer.Tick += delegate { AnswerDialog(); };
        timer.Start();
    }

    /// <summary>
    /// The next modal dialog is given to answer, which fills it in and closes it.
    /// </summary>
    public void Answer(Action<Form> answer)
    {
        answers.Enqueue(answer);
    }

    /// <summary>
    /// Answers a message box with OK and keeps its text in Messages.
    /// </summary>
    public void AnswerMessage()
    {
        Answer(dialog =>
        {
            FieldInfo text = dialog.GetType().GetField("msgbox_text", Members);
            Messages.Add(text != null ? (string)text.GetValue(dialog) : dialog.Text);
            dialog.DialogResult = DialogResult.OK;
        });
    }

    /// <summary>
    /// Answers an open or save file dialog with the given file.
    /// </summary>
    public void AnswerFile(string path)
    {
        Answer(dialog =>
        {
            foreach (Control control in dialog.Controls)
            {
                ComboBox comboBox = control as ComboBox;
                if (comboBox != null && comboBox.DropDownStyle == ComboBoxStyle.DropDown)
                {
                    comboBox.Text = path;
                }
            }
            foreach (Control control in dialog.Controls)
            {
                if (control is Button && (control.Text == "Open" || control.Text == "Save"))
                {
                    ((Button)control).PerformClick();
                }
            }
        });
    }

    /// <summary>
    /// Answers a dialog of type T: fill sets its public fields, then it closes with OK.
    /// </summary>
    public void Answer<T>(Action<T> fill) where T : Form
    {
        Answer(dialog =>
        {
            fill((T)dialog);
            dialog.DialogResult = DialogResult.OK;
        });
    }

    private void AnswerDialog()
    {
        if (answers.Count == 0)
        {
            return;
        }
        foreach (Form dialog in Application.OpenForms)
        {
            if (dialog != Form && dialog.Visible && !(dialog is ProgressBarDlg) && !answered.Contains(dialog))
            {
                // Answered after this tick returns, so that a dialog the answer opens in turn is
                // answered by a later tick.
                Action<Form> answer = answers.Dequeue();
                answered.Add(dialog);
                Form.BeginInvoke((MethodInvoker)delegate { answer(dialog); });
                return;
            }
        }
    }

    public object Call(string method, params object[] arguments)
    {
        foreach (MethodInfo info in typeof(MIPSMainForm).GetMethods(Members))
        {
            if (info.Name == method && info.GetParameters().Length == arguments.Length)
            {
                try
                {
                    return info.Invoke(Form, arguments);
                }
                catch (TargetInvocationException e)
                {
                    throw e.InnerException;
                }
            }
        }
        throw new MissingMethodException(method);
    }

    public T Get<T>(string field)
    {
        return (T)typeof(MIPSMainForm).GetField(field, Members).GetValue(Form);
    }

    public void Set(string field, object value)
    {
        typeof(MIPSMainForm).GetField(field, Members).SetValue(Form, value);
    }

    public void Click(string menuItem)
    {
        Get<ToolStripMenuItem>(menuItem).PerformClick();
    }

    public DisassemblyContents Contents
    {
        get
        {
            return Get<List<DisassemblyContents>>("disassemblyContentsArray")[Tabs.SelectedIndex];
        }
    }

    public TabControl Tabs
    {
        get
        {
            return Get<TabControl>("tabControlDisassembles");
        }
    }

    public MIPSDisassemblerControlsControl Listing
    {
        get
        {
            return Get<List<MIPSDisassemblerJoinedControl>>("mipsDisassemblerJoinedControlsList")[Tabs.SelectedIndex].mipsDisassemblerControls;
        }
    }

    /// <summary>
    /// A key as the listing takes it: its KeyDown handler, then, where that lets the key through,
    /// what the text box itself does with it, then its KeyUp handler. Returns whether the key went
    /// through.
    /// </summary>
    public bool Press(Keys keyData, Action textBox = null)
    {
        KeyEventArgs down = new KeyEventArgs(keyData);
        Call("KeyDown", Listing, down);
        if (!down.SuppressKeyPress && textBox != null)
        {
            textBox();
        }
        Call("KeyUp", Listing, new KeyEventArgs(keyData));
        return !down.SuppressKeyPress;
    }

    /// <summary>
    /// Types letters, digits and spaces; the text box inserts each one the listing lets through.
    /// </summary>
    public void Type(string text)
    {
        foreach (char c in text)
        {
            Press((Keys)char.ToUpperInvariant(c), () => Listing.SelectedText = c.ToString());
        }
    }

    /// <summary>
    /// The first row on the page that starts with prefix.
    /// </summary>
    public int Row(string prefix)
    {
        string[] lines = Listing.Lines;
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i].StartsWith(prefix))
            {
                return i;
            }
        }
        throw new Exception("No row " + prefix + " on the page: " + string.Join("|", lines));
    }

    public void CaretAtEnd(string prefix)
    {
        int row = Row(prefix);
        Listing.Select(Listing.GetFirstCharIndexFromLine(row) + Listing.Lines[row].Length, 0);
    }

    /// <summary>
    /// A click on the listing at the given column of the row: the text box puts the caret there,
    /// then the form's mouse handler runs, which opens the context menu for a right click.
    /// </summary>
    public void ClickRow(string prefix, int column, MouseButtons button)
    {
        int index = Listing.GetFirstCharIndexFromLine(Row(prefix)) + column;
        System.Drawing.Point point = Listing.GetPositionFromCharIndex(index);
        if (button == MouseButtons.Left || index < Listing.SelectionStart || index >= Listing.SelectionStart + Listing.SelectionLength)
        {
            Listing.Select(index, 0);
        }
        Call("MouseClickDisassemblerEvent", Listing, new MouseEventArgs(button, 1, point.X + 1, point.Y + 3, 0));
    }

    /// <summary>
    /// Clicks an item of the listing's context menu, as a click on the menu would.
    /// </summary>
    public void Menu(string menuItem)
    {
        ToolStripMenuItem item = Get<ToolStripMenuItem>(menuItem);
        Assert.True(item.Available, menuItem + " is not offered");
        item.PerformClick();
        Get<ContextMenuStrip>("contextMenuStripRichTextBox").Close();
    }

    public string TopRow
    {
        get
        {
            return Listing.Lines[0];
        }
    }

    public VScrollBar ScrollBar
    {
        get
        {
            return Get<List<MIPSDisassemblerJoinedControl>>("mipsDisassemblerJoinedControlsList")[Tabs.SelectedIndex].vScrollBar;
        }
    }

    /// <summary>
    /// File > New Disassembly with the MIPS32 processor, the start address and the image; then
    /// the given number of message boxes is answered.
    /// </summary>
    public void NewDisassembly(string image, string startAddress, int messages = 0)
    {
        Answer<ProcessorChoiceDlg>(dialog => { SetText(dialog, "textBoxStartAddress", startAddress); Press(dialog, "buttonOK"); });
        AnswerFile(image);
        for (int i = 0; i < messages; i++)
        {
            AnswerMessage();
        }
        Click("newDisassemblyToolStripMenuItem");
    }

    public static void SetText(Form dialog, string field, string text)
    {
        ((Control)dialog.GetType().GetField(field, Members).GetValue(dialog)).Text = text;
    }

    public static void Press(Form dialog, string field)
    {
        ((Button)dialog.GetType().GetField(field, Members).GetValue(dialog)).PerformClick();
    }

    /// <summary>
    /// How many pixels of the colour the listing shows on screen now.
    /// </summary>
    public int PixelsOnScreen(System.Drawing.Color color)
    {
        Listing.FindForm().Refresh();
        Application.DoEvents();
        System.Drawing.Rectangle area = Listing.FindForm().Bounds;
        using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(area.Width, area.Height))
        {
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
            {
                graphics.CopyFromScreen(area.Location, System.Drawing.Point.Empty, area.Size);
            }
            int count = 0;
            for (int x = 0; x < bitmap.Width; x++)
            {
                for (int y = 0; y < bitmap.Height; y++)
                {
                    if (bitmap.GetPixel(x, y).ToArgb() == color.ToArgb())
                    {
                        count++;
                    }
                }
            }
            return count;
        }
    }

    /// <summary>
    /// Writes the words big-endian to a new file and returns its path.
    /// </summary>
    public static string Image(params uint[] words)
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".bin");
        byte[] bytes = new byte[words.Length * 4];
        for (int i = 0; i < words.Length; i++)
        {
            bytes[i * 4] = (byte)(words[i] >> 24);
            bytes[i * 4 + 1] = (byte)(words[i] >> 16);
            bytes[i * 4 + 2] = (byte)(words[i] >> 8);
            bytes[i * 4 + 3] = (byte)words[i];
        }
        File.WriteAllBytes(path, bytes);
        return path;
    }

    /// <summary>
    /// A caller at 0x80000000 that calls the subroutine at 0x80000020 with $a0 and $a1 set and
    /// branches over a word; the subroutine reads both, writes $v0 and returns with JR $ra.
    /// </summary>
    public static readonly uint[] Program = new uint[] {
        0x27BDFFE0, // 80000000 ADDIU $sp, $sp, -0x20
        0xAFBF001C, // 80000004 SW $ra, 0x1C($sp)
        0x24040001, // 80000008 ADDIU $a0, $zero, 0x1
        0x0C000008, // 8000000C JAL 0x80000020
        0x24050002, // 80000010 ADDIU $a1, $zero, 0x2
        0x10400001, // 80000014 BEQ $v0, $zero, 0x8000001C
        0x00000000, // 80000018 NOP
        0x08000000, // 8000001C J 0x80000000
        0x00851021, // 80000020 ADDU $v0, $a0, $a1
        0x80880000, // 80000024 LB $t0, 0x0($a0)
        0x03E00008, // 80000028 JR $ra
        0x00000000, // 8000002C NOP
        0x00000000  // 80000030 NOP
    };

    /// <summary>
    /// Program followed by enough NOPs that its rows are not on the listing's last page.
    /// </summary>
    public static uint[] LongProgram
    {
        get
        {
            uint[] words = new uint[Program.Length + 40];
            Program.CopyTo(words, 0);
            return words;
        }
    }
}
