/*
 * Represents a text parameter that continues across numbered siblings on one element. The base
 * parameter is found by name, with a trailing "1" when FirstParameterNameSuffixIs1 is set, and the
 * following ones are named by appending the next number. getParameter binds an element and rewinds
 * the walk. Each getNextParameter call then finds the next numbered parameter and records a shared
 * definition for it in a child array, and reset, remove and Dispose forward to that array as well.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxParameters
{
    public class DrxParameterDefinitionExtended : DrxParameterDefinitionShared
    {
        /// <summary>
        /// Child definitions for the numbered parameters in walk order; entry i stands for suffix
        /// i+1, or i+2 when the flag is set.
        /// </summary>
        private readonly DrxParameterDefinitionArray mParameterDefinitionArray = new DrxParameterDefinitionArray();

        /// <summary>
        /// Element bound by getParameter; getNextParameter returns null until it is set.
        /// </summary>
        private Element mElement;

        /// <summary>
        /// Position of the next numbered parameter in the walk. getParameter resets it to 0, and it
        /// advances only when a parameter is returned.
        /// </summary>
        private int mnParameterDefinitionIndex;

        /// <summary>
        /// Whether the first parameter's name ends in "1" too, so the numbered ones go on from "2"
        /// (the area calculation's text-note arguments use it).
        /// </summary>
        private bool mbFirstParameterNameSuffixIs1;

        public bool FirstParameterNameSuffixIs1
        {
            get { return mbFirstParameterNameSuffixIs1; }
            set { mbFirstParameterNameSuffixIs1 = value; }
        }

        /// <summary>
        /// Looks up the base parameter by name first and, failing that, through the shared
        /// definition with its second argument true; kInvalidInput when neither finds one. Only on
        /// success does it bind the element and rewind the walk, so it must be called before
        /// getNextParameter.
        /// </summary>
        public virtual ResultStatus getParameter(Element elem, ref Parameter parameter)
        {
            var parameterByName = getParameterByName(elem);
            parameter = parameterByName;
            if (parameterByName == null)
            {
                getParameter(elem, true, ref parameter);
            }
            if (parameter == null)
            {
                return ResultStatus.kInvalidInput;
            }
            mElement = elem;
            mnParameterDefinitionIndex = 0;
            return ResultStatus.kOk;
        }
       

        /// <summary>
        /// Clears the cached definition so the next name lookup runs again, and resets the
        /// children; the bound element and walk position are kept.
        /// </summary>
        public override void reset()
        {
            mDefinition = null;
            mParameterDefinitionArray.reset();
        }

        /// <summary>
        /// Removes the base definition first and returns its status, leaving the children
        /// untouched, if that status is not zero.
        /// </summary>
        public override ResultStatus remove()
        {
            var resultStatus = base.remove();
            if (resultStatus != 0)
            {
                return resultStatus;
            }
            return mParameterDefinitionArray.remove();
        }

        /// <summary>
        /// Returns the next numbered parameter or null. Example: at position 0 with the flag false
        /// it asks for Name + "1", and with the flag true for Name + "2". Past the end of the child
        /// array, a new child definition is added when that parameter exists or bCreateIfNotExist
        /// is true, and the add's status is not checked.
        /// </summary>
        public Parameter getNextParameter([MarshalAs(UnmanagedType.U1)] bool bCreateIfNotExist)
        {
            int num;
            DrxParameterDefinitionShared parameterDefinitionShared = null;
            Parameter parameter = null;
            if (mElement == null)
            {
                return null;
            }
            if (mnParameterDefinitionIndex < 0)
            {
                return null;
            }
            try
            {
                if (mParameterDefinitionArray.Count <= mnParameterDefinitionIndex)
                {
                    string stringValue = mName.StringValue;
                    stringValue = String.Concat(stringValue, Convert.ToString(mnParameterDefinitionIndex + (mbFirstParameterNameSuffixIs1 ? 2 : 1)));
                    DrxUtil.getParameterByName(mElement, stringValue, ref parameter);
                    if (parameter != null || bCreateIfNotExist)
                    {
                        var resultStatus = mParameterDefinitionArray.addParameterDefinitionShared(stringValue, false,
                            (Parameters) mId.Id1, mnParameterDefinitionIndex + (mbFirstParameterNameSuffixIs1 ? 2 : 1), mParameterGroup, false,
                            ParameterType.Text, mBuiltInCategory, ref parameterDefinitionShared);
                    }
                }
                else
                {
                    num = mnParameterDefinitionIndex;
                    // A known child that has no Definition yet takes it from the element's
                    // parameter of that name.
                    if (num < mParameterDefinitionArray.Count && mParameterDefinitionArray[num].Definition == null)
                    {
                        string str = mName.StringValue;
                        str = String.Concat(str, Convert.ToString(mnParameterDefinitionIndex + (mbFirstParameterNameSuffixIs1 ? 2 : 1)));
                        DrxUtil.getParameterByName(mElement, str, ref parameter);
                        if (parameter != null)
                        {
                            var definition = parameter.Definition;
                            mParameterDefinitionArray[mnParameterDefinitionIndex].Definition = definition;
                        }
                    }
                }
                num = mnParameterDefinitionIndex;
                if (mParameterDefinitionArray.Count > num)
                {
                    // If the name lookup found nothing, the child definition is asked for the
                    // parameter without creating one.
                    if (parameter == null)
                    {
                        parameterDefinitionShared = mParameterDefinitionArray[num] as DrxParameterDefinitionShared;
                        if (parameterDefinitionShared == null)
                        {
                            return null;
                        }
                        parameterDefinitionShared.getParameter(mElement, false, ref parameter);
                    }
                }
                // The position moves only on success, so after a null result the next call tries
                // the same suffix again.
                if (parameter != null)
                {
                    mnParameterDefinitionIndex = mnParameterDefinitionIndex + 1;
                }
            }
            catch (Exception)
            {
            }
            // Any exception is swallowed, so this returns whatever parameter was found before it,
            // possibly without advancing the position.
            return parameter;
        }

        public DrxParameterDefinitionArray ParameterDefinitionArray
        {
            get { return mParameterDefinitionArray; }
        }

        /// <summary>
        /// Looks up by name only while no Definition is cached, and caches the one it finds. Once a
        /// Definition is cached this returns null, so getParameter falls back to the definition
        /// lookup.
        /// </summary>
        private Parameter getParameterByName(Element elem)
        {
            Parameter parameter = null;
            if (mDefinition == null)
            {
                if (elem == null)
                {
                    return null;
                }
                DrxUtil.getParameterByName(elem, mbFirstParameterNameSuffixIs1 ? mName.StringValue + "1" : mName.StringValue, ref parameter);
                if (parameter != null)
                {
                    mDefinition = parameter.Definition;
                }
            }
            return parameter;
        }

        /// <summary>
        /// With disposing true, the base is disposed and the child array follows in the finally
        /// block, even if the base throws; otherwise only base.Dispose(false) runs.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    base.Dispose(true);
                }
                finally
                {
                    ((IDisposable)mParameterDefinitionArray).Dispose();
                }
                return;
            }
            base.Dispose(false);
        }
    }
}
