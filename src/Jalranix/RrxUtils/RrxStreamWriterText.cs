/*
 * Writes indented plain-text lines to a file, nesting each block two spaces deeper than its
 * parent. createText must open the stream first; until then, and after a null file name, every
 * write is silently dropped. Each typed writeLine overload and the length and area writers append
 * a formatted value to a label and pass the result to the single-string writeLine, which alone
 * adds indentation. writeBlockStart and writeBlockEnd share the nesting level, so they must be
 * called in matching pairs.
 */
using System;
using System.IO;

namespace Jalranix.RrxUtils
{
    public partial class RrxStreamWriterText : IDisposable
    {
        private StreamWriter mStream;
        /// <summary>
        /// Current nesting depth; each level adds two leading spaces.
        /// </summary>
        private int mnLevel;
        #region Constructor. 
        public RrxStreamWriterText()
        {
            mnLevel = 0;
            mStream = null;
        }
        #endregion
        private void releaseResources()
        {
        }
        #region main functions
        public void createText(string fileName)
        {
            if (fileName != null)
            {
                // File.CreateText overwrites any existing file at this path.
                mStream = File.CreateText(fileName);
            }
        }
        public void close()
        {
            if (mStream != null)
            {
                mStream.Close();
            }
        }
        public void writeLine(string text, bool value)
        {
            string temp;
            if (text != null)
            {
                // The fixed words "True" and "False" are written.
                if (value == true)
                    temp = "True";
                else
                    temp = "False";

                text += temp;
                writeLine(text);
            }
        }
        public void writeLine(string text, int value)
        {
            if (text != null)
            {
                int temp = value;
                // ToString uses the current culture, so the output can differ between machines.
                text += temp.ToString();
                writeLine(text);
            }
        }
        public void writeLine(string text, double value)
        {
            if (text != null)
            {
                double temp = value;
                text += temp.ToString();
                writeLine(text);
            }
        }
        public void writeLine(string text, string value)
        {
            // A null value suppresses the whole line, not just the value.
            if (text != null && value != null)
            {
                text += value;
                writeLine(text);
            }
        }
        public void writeLine(string text)
        {
            if (text != null && mStream != null)
            {
                // Indentation is two spaces per level, so level 2 gives four spaces.
                string outText = new string(' ', mnLevel * 2);
                outText += text;
                // write to the stream.
                mStream.WriteLine(outText);
            }
        }
        public void writeLength(string text, double value)
        {
            string lengthText = null;
            if (text != null)
            {
                lengthText = null;
                // The converter fills lengthText through the ref argument; "(m)" is then appended
                // directly after it.
                RrxUtilDb.unitConverter.toString(Jalranix.RrxEnums.Units.kLength, value, ref lengthText);
                text += (string.Format("{0}(m)", lengthText));
                writeLine(text);
            }
        }
        public void writeArea(string text, double value)
        {
            const double c_dConvert = 0.001;

            string areaText = null;
            if (text != null)
            {
                // The area is rounded before conversion.
                value = RrxUtil.RoundNumber(value, c_dConvert, false);
                areaText = null;
                RrxUtilDb.unitConverter.toString(Jalranix.RrxEnums.Units.kArea, value, ref areaText);
                text += (string.Format("{0}(m2)", areaText));
                writeLine(text);
            }
        }
        public void writeBlockStart(string text)
        {
            string blockStart = "<";
            if (text != null)
            {
                blockStart += text;
            }
            writeLine(blockStart);
            // The level rises after the opening marker is written, so "<Wall" sits at the outer
            // indent and its contents one level deeper.
            mnLevel += 1;
        }
        public void writeBlockEnd(string text)
        {
            string blockEnd;
            // The level drops before writing, so "Wall>" lines up with its "<Wall"; an end with no
            // matching start leaves a negative level.
            mnLevel -= 1;
            if (text == null)
                blockEnd = ">";
            else
                blockEnd = text + ">";

            writeLine(blockEnd);
        }
        #endregion
        #region standard for disposing
        /// <param name="disposing">The disposing.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the explicit Dispose path closes the stream; with false nothing is done.
            if (disposing)
            {
                close();
                releaseResources();
                return;
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    } // end class
} // end namespace
