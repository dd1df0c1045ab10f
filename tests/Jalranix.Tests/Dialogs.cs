using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Jalranix.Tests
{
    // Answers the modal dialogs a command opens, as a user would: each answer, in order, gets the
    // next dialog once it shows (its controls filled), and may fill in values, press buttons
    // (PerformClick) and close it. A dialog that no answer is left for is closed (Cancel), so a
    // test never waits on a window.
    public static class Dialogs
    {
        static readonly Queue<Action<Form>> sAnswers = new Queue<Action<Form>>();
        static readonly HashSet<Form> sAnswered = new HashSet<Form>();
        static Timer sTimer;

        public static void Answer(params Action<Form>[] answers)
        {
            foreach (Action<Form> answer in answers)
                sAnswers.Enqueue(answer);
            // A fresh timer for each test: Mono's timer stays stopped after a tick that threw.
            if (sTimer != null)
                sTimer.Dispose();
            sTimer = new Timer { Interval = 100 };
            sTimer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal && !sAnswered.Contains(f));
                if (form == null)
                    return;
                sAnswered.Add(form);
                form.VisibleChanged += (o, a) => { if (!form.Visible) sAnswered.Remove(form); }; // shown again (after a pick): the next answer
                if (sAnswers.Count > 0)
                    sAnswers.Dequeue()(form);
                else
                    form.DialogResult = DialogResult.Cancel;
            };
            sTimer.Start();
        }

        // The first control of type T in the form whose Name is name (any, when name is null).
        public static T Find<T>(Control parent, string name = null) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T t && (name == null || c.Name == name))
                    return t;
                T inner = Find<T>(c, name);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        // Presses the button whose Name or Text is name.
        public static void Press(Form form, string name)
        {
            Button button = All<Button>(form).First(b => b.Name == name || b.Text.Replace("&", "") == name);
            button.PerformClick();
        }

        public static IEnumerable<T> All<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T t)
                    yield return t;
                foreach (T inner in All<T>(c))
                    yield return inner;
            }
        }
    }
}
