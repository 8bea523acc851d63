using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WiseDetector.Tests
{
    /// <summary>
    /// Starts the program as Program.Main does, on its own UI thread, with the camera list beside
    /// the tests (DeviceInfo.txt, the camera stand-in that .ci/run starts). Tests reach the
    /// screen's members on the UI thread through Call, Get and Set.
    /// </summary>
    public sealed class ProgramFixture : IDisposable
    {
        public WiseDetectorForm Form;
        public LearnAndSetupControl Control => LearnAndSetupControl.Instance;

        public ProgramFixture()
        {
            Thread ui = new Thread(() => typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null)) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            WaitFor(() => (Form = Application.OpenForms.OfType<WiseDetectorForm>().FirstOrDefault()) != null && Form.IsHandleCreated, 30000);
        }

        public static void WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    throw new TimeoutException("Condition not met in " + milliseconds + " ms");
                }
                Thread.Sleep(50);
            }
        }

        public void Run(Action action) => Form.Invoke(action);

        public T Run<T>(Func<T> function) => (T)Form.Invoke(function);

        /// <summary>
        /// Calls a member of the screen on the UI thread; an exception comes out unwrapped.
        /// </summary>
        public object Call(string method, params object[] args)
        {
            MethodInfo info = typeof(LearnAndSetupControl).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .First(m => m.Name == method && m.GetParameters().Length == args.Length);
            try
            {
                return Run(() => info.Invoke(Control, args));
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        public T Get<T>(string field) => Run(() => (T)typeof(LearnAndSetupControl).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Control));

        public void Set(string field, object value) => Run(() => typeof(LearnAndSetupControl).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(Control, value));

        /// <summary>
        /// Answers the next message box or dialog that opens with the given button and hands on
        /// its text. Start it before the action that shows the box.
        /// </summary>
        public Task<string> AnswerNextDialog(DialogResult answer)
        {
            Form[] before = Run(() => Application.OpenForms.Cast<Form>().ToArray());
            return Task.Run(() =>
            {
                Form box = null;
                WaitFor(() => (box = Run(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => !before.Contains(f) && f.Visible))) != null);
                return Run(() =>
                {
                    string text = string.Join("\n", new[] { box.Text, box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(box) as string }.Concat(box.Controls.Cast<System.Windows.Forms.Control>().Select(c => c.Text)));
                    box.DialogResult = answer;
                    box.Close();
                    return text;
                });
            });
        }

        public void Dispose()
        {
            if (Form != null && Form.IsHandleCreated)
            {
                Run(() => Form.Close());
            }
        }
    }

    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }
}
