/*
 * Abstract contract an application module implements: hooks for command start and end, object
 * registration and UI-language changes that report a ResultStatus, plus accessors for the module's
 * name and Modules value.
 */
namespace Jalranix.RrxApplication
    {
    using System;
    using Jalranix.RrxEnums;
    using Jalranix.RrxDataManagers;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;





    public abstract class RrxExternalApplication
        {


        /// <summary>
        /// Called when a command has started
        /// </summary>
        public abstract ResultStatus commandStarted();


        public abstract ResultStatus commandEnded();


        public abstract String name();


        public abstract Modules module();


        public abstract ResultStatus registerObjects();




        public abstract ResultStatus UILanguageChanged();

        }
    }
