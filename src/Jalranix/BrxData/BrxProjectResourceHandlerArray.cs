/*
 * Groups project resource handlers so they can be driven as one handler: reset and culture changes
 * are forwarded to each non-null member in list order. Purging splits the members. Shared
 * parameter definitions and definition groups are reset once per culture through the global
 * parameter manager and resource provider, while every other member purges itself. The read-only
 * flag is only stored and reported.
 */
namespace Jalranix.BrxData
{
    using Jalranix.BrxEnums;
    using Jalranix.BrxParameters;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    public class BrxProjectResourceHandlerArray : BrxIProjectResourceHandler
    {
        protected readonly List<BrxIProjectResourceHandler> mArray;
        protected bool mbIsReadOnly;

        public BrxProjectResourceHandlerArray()
        {
            this.mArray = new List<BrxIProjectResourceHandler>();
        }

        /// <summary>
        /// Null handlers are ignored, so add never stores null.
        /// </summary>
        public void add(BrxIProjectResourceHandler data)
        {
            if (data != null)
            {
                this.mArray.Add(data);
            }
        }

        public void clear()
        {
            this.mArray.Clear();
        }

        /// <summary>
        /// Returns true as soon as any non-null member reports created. Otherwise it returns the
        /// answer of the last non-null member, or true when there is none. culture is passed by
        /// reference to each member that is asked, so it keeps whatever the last one set.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool isCreated([MarshalAs(UnmanagedType.U1)] bool bCheckForOneCulture, ref BrxEnums.Culture culture)
        {
            bool created = true;
            for (int i = 0; i < this.mArray.Count; i++)
            {
                BrxIProjectResourceHandler item = this.mArray[i];
                if (item != null)
                {
                    created = item.isCreated(bCheckForOneCulture, ref culture);
                    if (created)
                    {
                        break;
                    }
                }
            }
            return created;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool isReadOnly()
        {
            return this.mbIsReadOnly;
        }

        /// <summary>
        /// Members whose exact type is a shared parameter definition or a definition group are
        /// collected; subclasses do not match. Every other non-null member is purged at once, and
        /// its status is ignored. The collected members are then reset once for each culture from
        /// kNeutral through kLast. Before each reset, that culture is pushed to them, to the
        /// resource provider and to the freshly reset parameter manager. The method always returns
        /// kOk.
        /// </summary>
        public virtual BrxEnums.ResultStatus purgeProjectResource()
        {
            BrxProjectResourceHandlerArray array = new BrxProjectResourceHandlerArray();
            for (int i = 0; i < this.mArray.Count; i++)
            {
                BrxIProjectResourceHandler item = this.mArray[i];
                if (item != null)
                {
                    if ((item.GetType() == typeof(BrxParameterDefinitionShared)) || item.GetType() == typeof(BrxParameterDefinitionGroup))
                    {
                        array.mArray.Add(item);
                    }
                    else
                    {
                        item.purgeProjectResource();
                    }
                }
            }
            // The current project culture is saved here so it can be restored after the loop has
            // switched the global culture.
            BrxEnums.Culture projectCulture = BrxParametersManager.instance().ProjectCulture;
            BrxEnums.Culture culture = BrxEnums.Culture.kNeutral;
            do
            {
                array.setCultureToProjectResource(culture);
                BrxDataManagers.BrxResourceManagerProvider.setProjectCulture(culture);
                BrxParametersManager.instance().reset(true);
                BrxParametersManager.instance().ProjectCulture = culture;
                for (int j = 0; j < array.mArray.Count; j++)
                {
                    BrxIProjectResourceHandler handler = array.mArray[j];
                    if (handler != null)
                    {
                        handler.resetProjectResource();
                    }
                }
                // This relies on the enum values from the first to the last culture being consecutive.
                culture++;
            }
            while (culture <= BrxEnums.Culture.kLast);
            // An Invalid starting culture is not restored, so the manager is left on the last culture.
            if (projectCulture != BrxEnums.Culture.kInvalid)
            {
                BrxParametersManager.instance().reset(true);
                BrxParametersManager.instance().ProjectCulture = projectCulture;
                BrxDataManagers.BrxResourceManagerProvider.setProjectCulture(projectCulture);
            }
            return BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Every non-null member is reset in list order; their statuses are ignored and kOk is
        /// returned.
        /// </summary>
        public virtual BrxEnums.ResultStatus resetProjectResource()
        {
            for (int i = 0; i < this.mArray.Count; i++)
            {
                BrxIProjectResourceHandler item = this.mArray[i];
                if (item != null)
                {
                    item.resetProjectResource();
                }
            }
            return BrxEnums.ResultStatus.kOk;
        }

        public virtual BrxEnums.ResultStatus setCultureToProjectResource(BrxEnums.Culture culture)
        {
            for (int i = 0; i < this.mArray.Count; i++)
            {
                BrxIProjectResourceHandler item = this.mArray[i];
                if (item != null)
                {
                    item.setCultureToProjectResource(culture);
                }
            }
            return BrxEnums.ResultStatus.kOk;
        }

        public virtual void setIsReadOnly([MarshalAs(UnmanagedType.U1)] bool value)
        {
            this.mbIsReadOnly = value;
        }
    }
}
