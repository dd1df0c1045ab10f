/*
 * A parameter definition array that also carries a culture-dependent display name and a
 * ParameterGroups value. Name reads the current string of the name resource.
 * setCultureToProjectResource resets that resource to the given culture and always reports kOk.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxParameters
{
    public class RrxParameterDefinitionGroup : RrxParameterDefinitionArray
    {
        private readonly RrxStringResource mName = new RrxStringResource();
        private ParameterGroups mParameterGroup;

        public ResultStatus setCultureToProjectResource(Culture culture)
        {
            mName.reset(culture);
            return ResultStatus.kOk;
        }

        public string Name
        {
            get { return mName.StringValue; }
        }

        public RrxStringResource ResourceName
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
                    // The name resource is disposed in finally so it is released even when base
                    // disposal throws; the finalizer path disposes only the base.
                    base.Dispose(true);
                }
                finally
                {
                    ((IDisposable)mName).Dispose();
                }

                return;
            }
            base.Dispose(false);
        }
    }
}
