/*
 * Names a parameter definition array, which it extends, by a culture-dependent string resource and
 * tags it with a ParameterGroups value, so groups can be looked up by name or by group and sorted
 * by name. The name resource follows the project culture through the project resource handler
 * calls, and disposing the group also disposes the name.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxParameters
{
    public class DrxParameterDefinitionGroup : DrxParameterDefinitionArray, Jalranix.DrxData.DrxIProjectResourceHandler, IComparable
    {
        private readonly DrxStringResource mName = new DrxStringResource();
        private ParameterGroups mParameterGroup;

        public ResultStatus setCultureToProjectResource(Culture culture)
        {
            mName.reset(culture);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Groups sort by name; null and other types sort before every group (the area
        /// calculation keeps its group among its project resources).
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            DrxParameterDefinitionGroup group = obj as DrxParameterDefinitionGroup;
            if (group == null)
                return 1;
            // The order comes from DrxUtilDb.compare on the current string values of the two
            // names.
            return (int)DrxUtilDb.compare(mName.StringValue, group.mName.StringValue);
        }

        public virtual ResultStatus resetProjectResource()
        {
            reset();
            return ResultStatus.kOk;
        }

        public string Name
        {
            get { return mName.StringValue; }
        }

        public DrxStringResource ResourceName
        {
            get { return mName; }
        }

        public ParameterGroups ParameterGroup
        {
            get { return mParameterGroup; }
            set { mParameterGroup = value; }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // The name resource is disposed in the finally, so it is released even when
                    // the base disposal throws.
                    base.Dispose(true);
                }
                finally
                {
                    ((IDisposable)mName).Dispose();
                }

                return;
            }
            // The finalizer path passes false to the base and leaves the managed name resource
            // alone.
            base.Dispose(false);
        }
    }
}
