using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Selvinex.GUI;
using Selvinex.IO;
using Xunit;

namespace Selvinex.Tests
{
    /// <summary>
    /// The dialogs run modally under Xvfb; the clicks come from a timer inside their own message loop.
    /// </summary>
    [CollectionDefinition("GUI", DisableParallelization = true)]
    public class GuiCollection { }

    [Collection("GUI")]
    public class GuiTests
    {
        /// <summary>
        /// Every window lives on one UI thread, as in an application; the test waits for its body.
        /// </summary>
        private static readonly System.Collections.Concurrent.BlockingCollection<Action> queue = StartUiThread();

        private static System.Collections.Concurrent.BlockingCollection<Action> StartUiThread()
        {
            var actions = new System.Collections.Concurrent.BlockingCollection<Action>();
            var thread = new Thread(() => { foreach (var action in actions.GetConsumingEnumerable()) action(); }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return actions;
        }

        private static void OnUiThread(Action body)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                queue.Add(() =>
                {
                    try { body(); }
                    catch (Exception e) { error = e; }
                    done.Set();
                });
                Assert.True(done.Wait(TimeSpan.FromMinutes(1)), "the dialog did not close");
            }
            if (error != null) throw new Exception(error.Message, error);
        }

        /// <summary>
        /// Calls act on the next form of type T once it is shown (also for dialogs that the library
        /// opens itself); act returns false to be asked again on the next tick.
        /// </summary>
        private static System.Windows.Forms.Timer When<T>(Func<T, bool> act) where T : Form
        {
            var earlier = Application.OpenForms.OfType<T>().ToList();
            var timer = new System.Windows.Forms.Timer { Interval = 20 };
            timer.Tick += (sender, e) =>
            {
                // A tick already queued when the timer stops still comes: it finds the timer
                // stopped.
                var form = Application.OpenForms.OfType<T>().FirstOrDefault(i => i.Visible && !earlier.Contains(i));
                if (timer.Enabled && form != null && act(form)) timer.Dispose();
            };
            timer.Start();
            return timer;
        }

        /// <summary>
        /// Shows a message dialog once and clicks its button with the given result; the dialog must
        /// lie whole on its screen.
        /// </summary>
        private static DialogResult Answer(DialogResult click, Func<DialogResult> show)
        {
            var fits = false;
            var timer = When<SelvinexDialog>(d => { fits = Screen.FromControl(d).Bounds.Contains(d.Bounds); Find(d, click).PerformClick(); return true; });
            var result = show();
            timer.Dispose();
            Assert.True(fits, "the dialog was not shown whole on the screen");
            return result;
        }

        private static Button Find(Form form, DialogResult result) => form.Controls.OfType<SelvinexButton>().Single(i => i.DialogResult == result);

        [Fact]
        public void MessageDialogsAnswerWithTheClickedButton()
        {
            OnUiThread(() =>
            {
                Assert.Equal(DialogResult.No, Answer(DialogResult.No, () => SelvinexDialog.ShowYesNoQuestion("Delete the module's files?", "Question", null, 0)));
                Assert.Equal(DialogResult.OK, Answer(DialogResult.OK, () => SelvinexDialog.ShowOkCancelWarning("Overwrite?", "Warning", null, 1)));
                Assert.Equal(DialogResult.OK, Answer(DialogResult.OK, () => { SelvinexDialog.ShowOkError("The gripper did not answer.", "Error"); return DialogResult.OK; }));
                Assert.Equal("DejaVu Sans", SelvinexGraphics.FONT_FAMILY.Name);
            });
        }

        [Fact]
        public void MessageDialogsPutTheChosenButtonFirstAndEscapeOnNoOrCancel()
        {
            OnUiThread(() =>
            {
                using (var dialog = SelvinexDialog.CreateYesNoWarning("Stop the motion?", "Warning", null, 1))
                {
                    Assert.Equal(0, Find(dialog, DialogResult.No).TabIndex);
                    Assert.Equal(1, Find(dialog, DialogResult.Yes).TabIndex);
                    Assert.Equal(DialogResult.No, ((Button)dialog.CancelButton).DialogResult);
                }
                using (var dialog = SelvinexDialog.CreateOkCancelWarning("Overwrite?", "Warning", null, 0))
                {
                    Assert.Equal(0, Find(dialog, DialogResult.OK).TabIndex);
                    Assert.Equal(DialogResult.Cancel, ((Button)dialog.CancelButton).DialogResult);
                    Assert.True(dialog.ClientSize.Width >= 3 * Find(dialog, DialogResult.OK).Width);
                }
            });
        }

        [Fact]
        public void TextDialogReturnsTheTypedTextAndBlocksAnEmptyMandatoryField()
        {
            OnUiThread(() =>
            {
                using (var dialog = new InputTextDialog("Module", "Name", true, false))
                {
                    bool? enabledWhenEmpty = null, clickedWhenEmpty = null;
                    dialog.Shown += (sender, e) =>
                    {
                        var ok = (Button)dialog.AcceptButton;
                        enabledWhenEmpty = ok.Enabled;
                        ok.PerformClick();
                        clickedWhenEmpty = dialog.DialogResult == DialogResult.OK;
                        dialog.Input = "Gripper 1";
                        ok.PerformClick();
                    };
                    Assert.Equal(DialogResult.OK, dialog.ShowDialog());
                    Assert.False(enabledWhenEmpty);
                    Assert.False(clickedWhenEmpty);
                    Assert.Equal("Gripper 1", dialog.Input);
                }

                using (var dialog = new InputTextDialog("Login", "Password", false, true))
                {
                    dialog.Shown += (sender, e) => ((Button)dialog.CancelButton).PerformClick();
                    Assert.Equal(DialogResult.Cancel, dialog.ShowDialog());
                }
            });
        }

        [Fact]
        public void ComboDialogReturnsThePickedIndex()
        {
            OnUiThread(() =>
            {
                using (var dialog = new InputComboDialog("Unit", "Position unit", true, "mm", "µm", "inch"))
                {
                    bool? enabledWhenUnselected = null;
                    dialog.Shown += (sender, e) =>
                    {
                        enabledWhenUnselected = ((Button)dialog.AcceptButton).Enabled;
                        dialog.Input = 2;
                        ((Button)dialog.AcceptButton).PerformClick();
                    };
                    Assert.Equal(DialogResult.OK, dialog.ShowDialog());
                    Assert.False(enabledWhenUnselected);
                    Assert.Equal(2, dialog.Input);
                }
            });
        }

        [Fact]
        public void PortPickerListsThePortsFoundOnThisMachine()
        {
            // USB is left out: its search asks Windows' setupapi, which Mono doesn't have.
            var types = new[] { CommunicationPortInterfaceType.Serial, CommunicationPortInterfaceType.CAN, CommunicationPortInterfaceType.Profibus };
            var found = SelectPortDialog.FindPorts(types).Select(i => i.Name).Distinct().ToArray();

            OnUiThread(() =>
            {
                using (var dialog = new SelectPortDialog("Port", types))
                {
                    string[] listed = null, captions = null;
                    When<SelectPortDialog>(d =>
                    {
                        var ok = (Button)d.AcceptButton;
                        if (ok.Text == "Searching...") return false;
                        listed = d.Controls.OfType<SelvinexGroupBox>().First().Controls.OfType<SelvinexDropDownList>().Single().Items.Cast<string>().ToArray();
                        captions = new[] { ok.Text, ((Button)d.CancelButton).Text }.Concat(d.Controls.OfType<SelvinexGroupBox>().Select(i => i.Text)).ToArray();
                        (ok.Enabled ? ok : (Button)d.CancelButton).PerformClick();
                        return true;
                    });
                    var result = dialog.ShowDialog();

                    Assert.Equal(found, listed);
                    Assert.Equal(new[] { listed.Length == 0 ? "None found" : "Ok", "Cancel", "Communication interface", "Baud rate" }, captions);
                    if (listed.Length == 0)
                    {
                        Assert.Equal(DialogResult.Cancel, result);
                        Assert.Null(dialog.Port);
                    }
                    else
                    {
                        Assert.Equal(DialogResult.OK, result);
                        Assert.Equal(listed[0], dialog.Port.Name);
                    }
                }
            });
        }

        /// <summary>
        /// A wizard page as a caller writes one: a text box and a Next button on the wizard base.
        /// </summary>
        private class NameWizard : WizardForm
        {
            public readonly SelvinexTextBox Line = new SelvinexTextBox { Location = new Point(12, 120), Width = 200 };
            public readonly SelvinexButton Next = new SelvinexButton("Next", DialogResult.OK, SelvinexButtonColorScheme.Blue);

            public NameWizard()
            {
                ClientSize = new Size(400, 300);
                Next.Location = new Point(292, 260);
                Controls.Add(Line);
                Controls.Add(Next);
                AcceptButton = Next;
            }

            public void PaintOn(Graphics graphics) => OnPaint(new PaintEventArgs(graphics, ClientRectangle));
        }

        [Fact]
        public void WizardSubclassPaintsItsBandsAndClosesWithItsButton()
        {
            OnUiThread(() =>
            {
                using (var wizard = new NameWizard())
                {
                    Color top = Color.Empty, line = Color.Empty, bottom = Color.Empty;
                    wizard.Shown += (sender, e) =>
                    {
                        using (var bitmap = new Bitmap(400, 300))
                        {
                            using (var graphics = Graphics.FromImage(bitmap))
                            {
                                wizard.PaintOn(graphics);
                            }
                            top = bitmap.GetPixel(300, 100);
                            line = bitmap.GetPixel(300, 156);
                            bottom = bitmap.GetPixel(300, 298);
                        }
                        wizard.Line.Text = "Line 3";
                        wizard.Next.PerformClick();
                    };
                    Assert.Equal(DialogResult.OK, wizard.ShowDialog());
                    Assert.Equal("Line 3", wizard.Line.Text);
                    Assert.Equal(new SelvinexColor(SelvinexColorBrandDye.LayoutLavender).Color.ToArgb(), top.ToArgb());
                    Assert.Equal(new SelvinexColor(SelvinexColorBrandDye.SecondaryDarkGray).Color.ToArgb(), line.ToArgb());
                    Assert.Equal(top.ToArgb(), bottom.ToArgb());
                }
            });
        }
    }
}
