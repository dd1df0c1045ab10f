using System;
using Autodesk.Revit.DB;
using Jalranix.DrxData;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxParameters
{
    /// <summary>
    /// The buffer a persistency context carries; the Drx family's data write into it and read
    /// from it through DrxBufferData's members. It handles the arrays of persistent data and the
    /// blocks kept in an element's text parameter, in this form: the Base64 of the short 102 and
    /// of the Int32 length of the string part, the string part, the Base64 of the buffer bytes
    /// and "0", the last part's mark.
    /// </summary>
    public partial class DrxParameterBufferData : DrxBufferData
    {
        private static readonly string msHeaderVersion102 = Convert.ToBase64String(BitConverter.GetBytes((short)102));

        protected bool mbBlocksEnabled;

        public DrxParameterBufferData() : base()
        {
        }

        /// <summary>The count of the array, then each item as it writes itself.</summary>
        public ResultStatus addParameter(DrxArray value, DrxPersistencyContext context)
        {
            if (value == null || context == null)
                return ResultStatus.kInvalidInput;
            int count = value.size();
            addParameter(count);
            context.BufferData = this;
            for (int i = 0; i < count; i++)
            {
                if (value.getAt(i) is DrxIPersistency item)
                    item.setParameters(context);
            }
            return ResultStatus.kOk;
        }

        /// <summary>Reads an array written by addParameter: each item made from the array's default data.</summary>
        public ResultStatus getParameter(DrxArray value, DrxPersistencyContext context)
        {
            if (value == null || value.DefaultData == null || context == null)
                return ResultStatus.kInvalidInput;
            int count = 0;
            getParameter(ref count);
            context.BufferData = this;
            value.removeAll();
            for (int i = 0; i < count; i++)
            {
                object item = value.DefaultData.createNew();
                if (item is DrxIPersistency persistency && persistency.getParameters(context) == ResultStatus.kOk && item is IComparable data)
                    value.add(data);
            }
            return ResultStatus.kOk;
        }

        public ResultStatus beginSetParameters(int version)
        {
            mbBlocksEnabled = true;
            addBlockStart();
            return addParameter(version);
        }

        /// <summary>Ends the block and writes the buffer to the element's parameter of the definition.</summary>
        public ResultStatus endSetParameters(Element elem, DrxParameterDefinitionShared parameterDefinition)
        {
            addBlockEnd();
            if (elem == null || parameterDefinition == null)
                return ResultStatus.kInvalidInput;
            Parameter param = null;
            if (parameterDefinition.getParameter(elem, true, ref param) != ResultStatus.kOk || param == null)
                return ResultStatus.kParameterNotInitialized;
            string strings = msBufferString ?? string.Empty;
            param.Set(msHeaderVersion102 + Convert.ToBase64String(BitConverter.GetBytes(strings.Length)) + strings + Convert.ToBase64String(Buffer ?? new byte[0]) + "0");
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Reads the element's parameter of the definition as endSetParameters writes it, then the
        /// block start and the version. kNotFound when the element has no such parameter; an
        /// empty one reads as an empty buffer.
        /// </summary>
        public ResultStatus beginGetParameters(Element elem, DrxParameterDefinitionShared parameterDefinition, ref int version)
        {
            if (elem == null || parameterDefinition == null)
                return ResultStatus.kInvalidInput;
            Parameter param = null;
            if (parameterDefinition.getParameter(elem, false, ref param) != ResultStatus.kOk || param == null)
                return ResultStatus.kNotFound;
            string text = param.AsString() ?? string.Empty;
            if (text.Length < 13 || !text.StartsWith(msHeaderVersion102, StringComparison.Ordinal))
            {
                Buffer = null;
                return ResultStatus.kOk;
            }
            try
            {
                int length = BitConverter.ToInt32(Convert.FromBase64String(text.Substring(4, 8)), 0);
                msBufferString = text.Substring(12, length);
                Buffer = Convert.FromBase64String(text.Substring(12 + length, text.Length - 13 - length));
            }
            catch (Exception exception) when (exception is FormatException || exception is ArgumentOutOfRangeException)
            {
                return ResultStatus.kInvalidData;
            }
            mnStringCodingVersion = 102;
            mnBufferStringIndex = 0;
            mbBlocksEnabled = getBlockStart() == ResultStatus.kOk;
            return getParameter(ref version);
        }

        public ResultStatus endGetParameters()
        {
            return mbBlocksEnabled ? getBlockEnd() : ResultStatus.kOk;
        }
    }
}
