/*
 * Writes nested, timed trace lines to the journal. Building an entry with a non-empty name writes
 * an opening line and raises a shared indent level. Disposing the entry lowers the level and
 * writes a closing line with the time elapsed since construction. The static writeText indents
 * free text to the current level and sends it through the shared default instance. All output goes
 * through the virtual writeLine, which the ListBox subclass overrides, and the static switch plus
 * each instance's enabled flag gate the writes.
 */
using Jalranix.RrxUi;
using System;
using System.Linq;
using System.Runtime.InteropServices;
namespace Jalranix.RrxUtils
{
    // this is part of an ugly way of instantiating the jalranix common lib from both AutoCAD and MC.  AutoCAD is ok
    // and this journal will be referenced and instantiated if you do a journal, but MC fails - a static for this
    // journal is referenced anyway and causes the common lib to fail to initialize. Once it fails to initialize, it
    // never gets any better.  So this hack.  By creating an instance, we are instantiating the dll - at least once -
    // so that everything works ok. 
    public class RrxJournal : IDisposable
    {
        //
        // typedefs, defines, etc
        //
        public enum EFormat
        {
            /// <summary>
            /// The opening line is "&lt; name" and the closing line is "  name, time elapsed:
            /// hh:mm:ss.fff &gt;".
            /// </summary>
            kNormal,
            /// <summary>
            /// The opening line is "Start -&gt; name - clock time" and the closing line is "End
            /// -&gt; name, time elapsed ... - clock time".
            /// </summary>
            kStartEnd
        }

        //
        // statics
        //
        private static bool mOn = true;
        /// <summary>
        /// Nesting depth shared by every instance. set raises it after writing the opening line and
        /// closeEntry lowers it before the closing line, so both lines of one entry get the same
        /// indent.
        /// </summary>
        private static int mnLevel = 0;
        /// <summary>
        /// Built with the parameterless constructor, so it writes no opening line and leaves the
        /// level unchanged. writeText writes through this instance's writeLine.
        /// </summary>
        public static RrxJournal mActiveJournal = new RrxJournal();
        //end hack

        private string msText;
        /// <summary>
        /// Clock value taken in set; closeEntry subtracts it to get the elapsed time.
        /// </summary>
        private int mClock;
        private double mdProgressTime;
        /// <summary>
        /// Clock value from the last time checkProgressTime returned true, starting at
        /// construction.
        /// </summary>
        private double mdLastProgressTime;
        private bool mbEnabled;
        private EFormat mFormat;

        //
        // constructors/destructors
        //
        public RrxJournal(string pFunction, double progressTime, [MarshalAs(UnmanagedType.U1)] bool bEnabled)
        {
            set(pFunction, progressTime, bEnabled, EFormat.kNormal);

        }
        /// <summary>
        /// Uses a fixed progress interval of 1.0 second and is always enabled.
        /// </summary>
        public RrxJournal(string pFunction, EFormat format)
        {
            set(pFunction, 1.0, true, format);
        }
        public RrxJournal(string pFunction, double progressTime)
        {
            set(pFunction, progressTime, true, EFormat.kNormal);
        }
        /// <summary>
        /// Runs no set, so it stores no name or clock and opens no entry.
        /// </summary>
        public RrxJournal()
        {
            mbEnabled = true;
            mFormat = EFormat.kNormal;
        }

        //
        // static member functions
        //
        public static void setOn(bool b)
        {
            // Turning this off stops writeText, set, closeEntry, checkProgressTime and the base
            // writeLine.
            mOn = b;
        }
        public static void writeText(string txt)
        {
            if (mOn)
            {
                if (txt != null)
                {
                    {
                        if (mActiveJournal != null)
                        {
                            string str = "JALRANIX ";
                            // Two spaces per open entry, so at level 3 the text starts after
                            // "JALRANIX " plus six spaces and the two below.
                            str += new string(' ', mnLevel * 2);

                            str += ("  ");
                            str += (txt);
                            mActiveJournal.writeLine(str);
                          
                        }
                    }
                }
            }
        }

        //
        // member functions
        //
        public bool checkProgressTime()
        {
            // The clock difference is divided by 1000, so it is read as milliseconds against a
            // progress time in seconds. With progress time 1.0, last 5000 and now 6200, 1.2 > 1.0
            // gives true and last becomes 6200. A second call at 6500 then gives false.
            if (mOn && mbEnabled)
            {
                bool b;
                double dt = Module1.clock();
                b = (((dt - mdLastProgressTime) / 1000.0) > mdProgressTime);
                if (b)
                    mdLastProgressTime = dt;
                return b;
            }

            else
                return false;


        }
        private void closeEntry()
        {
            if (mOn && mbEnabled)
            {
                double dt;
                TimeSpan ts;
                // Lowered even when the name is empty, matching set, which raises the level for
                // every enabled entry.
                mnLevel--;
                if (!string.IsNullOrEmpty(msText))
                {
                    string str = "JALRANIX ";
                    str += new string(' ', mnLevel * 2);
                    dt = (Module1.clock() - mClock);
                    // For example, a difference of 3723045 gives 01:02:03.045. Whole days are not
                    // printed, because only the Hours part, up to 23, is shown.
                    ts = TimeSpan.FromSeconds(dt / 1000.0);
                    switch (mFormat)
                    {
                        case EFormat.kNormal:
                            str += ("  ");
                            str += (msText);
                            str += string.Format(", time elapsed: {0:00}:{1:00}:{2:00}.{3:000} >", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);
                            break;

                        case EFormat.kStartEnd:
                            str += ("End -> ");
                            str += (msText);
                            str += string.Format(", time elapsed: {0:00}:{1:00}:{2:00}.{3:000}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);
                            str += " - ";
                            DateTime dt1 = DateTime.Now;
                            str += dt1.ToLongTimeString();
                            break;

                    }
                    writeLine(str);

                }

            }
        }
        /// <summary>
        /// Sends the line to the shared UI utility instance. Because set calls this from the
        /// constructor, a subclass override also receives the opening lines.
        /// </summary>
        public virtual void writeLine(string txt)
        {
            if (mOn && mbEnabled && txt != null)
            {
                Jalranix.RrxUi.RrxUiUtilBase.instance().writeJournalText(txt);
                GC.KeepAlive(this);
            }

        }
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Only an explicit Dispose closes the entry. The entry must be disposed, for example
            // by a using block, for its closing line to appear and the level to drop.
            if (disposing)
                closeEntry();
        }

        private void set(string pFunction, double progressTime, [MarshalAs(UnmanagedType.U1)] bool bEnabled, EFormat format)
        {
            if (mOn)
            {
                // When disabled, nothing else is recorded and the level is not raised, so
                // closeEntry later does nothing.
                mbEnabled = bEnabled;
                if (bEnabled)
                {
                    mFormat = format;
                    // The elapsed-time start and the progress baseline both begin here.
                    mdLastProgressTime = mClock = Module1.clock();
                    mdProgressTime = progressTime;
                    msText = pFunction;
                    if (!string.IsNullOrEmpty(pFunction))
                    {
                        string str = "JALRANIX ";
                        str += new string(' ', mnLevel * 2);
                        switch (mFormat)
                        {
                            case EFormat.kNormal:
                                str += ("< ");
                                str += (msText);

                                break;

                            case EFormat.kStartEnd:
                                str += ("Start -> ");
                                str += (msText);
                                str += (" - ");
                                DateTime dt = DateTime.Now;
                                str += dt.ToLongTimeString();
                                break;

                        }
                        writeLine(str);

                    }

                    mnLevel++;
                }
            }

        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// Sends journal lines to a static ListBox instead of the UI journal. Its entries still share
    /// the nesting level with every other journal.
    /// </summary>
    public class RrxDebugList :RrxJournal
    {
        public RrxDebugList()
        {
        }
        public RrxDebugList(string pFunction, double progressTime)
            : base(pFunction, progressTime)
    { }
        
        private void releaseList()
        {
        }


        public static System.Windows.Forms.ListBox mListBox = null;

        //
        // virtual functions
        //

        public override void writeLine(string txt)
        {
            // With no ListBox set, lines are dropped. This override does not check mOn or the
            // enabled flag itself; set and closeEntry check them before calling it.
            if (mListBox != null)//check for NULL mean no debugging session is starting..
            {
                if (txt != null)
                {
                    mListBox.Items.Add(txt);

                    GC.KeepAlive(this);
                }
            }
        }
        /// <summary>
        /// Both branches pass on to the base, which closes the entry only when disposing is true.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                releaseList();
                base.Dispose(true);
            }
            else
                 base.Dispose(false);
        }
    }


    
}
