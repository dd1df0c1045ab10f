using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;

namespace Jalranix.RrxUi
{
    /// <summary>
    /// Holds RrxUiCustomProperty items and, through ICustomTypeDescriptor, presents each item as
    /// its own row when the collection is selected into a property grid.
    /// </summary>
    public class RrxUiCustomPropertyGridClass : System.Collections.CollectionBase, ICustomTypeDescriptor
    {
        public RrxUiCustomPropertyGridClass()
        {
        }

        /// <summary>
        /// Add new property to the grid
        /// </summary>
        /// <param name="Value"></param>
        public void Add(RrxUiCustomProperty Value)
        {
            // Duplicates and null are both accepted. A null entry stays in the list, but lookups
            // skip it and it gets no descriptor.
            this.InnerList.Add(Value);
        }

        /// <summary>
        /// Remove existing property
        /// </summary>
        /// <param name="name"></param>
        public void Remove(string name)
        {
            // Only the first item with a matching name is removed. Returning right after the
            // removal is required, because continuing a foreach over a changed InnerList throws
            // InvalidOperationException.
            foreach (RrxUiCustomProperty item in this.InnerList)
            {
                if (item != null)
                {
                    if (item.Name == name)
                    {
                        this.InnerList.Remove(item);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first item whose ID matches, or null when none does.
        /// </summary>
        public RrxUiCustomProperty GetItemByID(int dID)
        {
            foreach (RrxUiCustomProperty item in this.InnerList)
            {
                if (item != null)
                {
                    if (item.ID == dID)
                    {
                        return item;
                    }
                }
            }
            return null;
        }



        /// <summary>
        /// Get property at specified index
        /// </summary>
        public RrxUiCustomProperty this[int index]
        {
            get
            {
                return (RrxUiCustomProperty)this.InnerList[index];
            }
            set
            {
                this.InnerList[index] = value;
            }
        }

        #region ICustomTypeDescriptor explicit interface definitions
        // Most of the members of this explicit interface simply
        // dispatch the function to the collection class itself and invoke
        // the appropriate member of the default TypeDescriptor for
        // the collection class. The code to dispatch these functions is
        // identical to standard code used to invoke these functions
        // and is not described in detail.
        // 
        // The GetPropertyOwner function is not dispatched to the
        // component; this function returns the collection class allowing
        // the properties to be exposed in the grid as properties on the
        // collection class and not properties on each item in the collection

        public virtual String GetClassName()
        {
            // Passing true makes TypeDescriptor skip this class's own ICustomTypeDescriptor
            // members, which would otherwise call back here without end.
            return TypeDescriptor.GetClassName(this, true);
        }

        public virtual AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public virtual String GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public virtual TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public virtual EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public virtual PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public virtual object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public virtual EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public virtual EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public virtual PropertyDescriptorCollection GetProperties()
        {
            // This overload returns the collection's own declared properties. Only the
            // attribute-taking overload below turns the items into rows.
            return TypeDescriptor.GetProperties(this, true);
        }

        /// <summary>
        /// Dynamic Properties: Called to get the properties of a class using a specified array of attributes as a filter
        /// </summary>
        /// <returns></returns>
        public virtual PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // There is one row per non-null list entry in list order, so the rows follow the order in
            // which items were added or set. The attribute filter is handed to each descriptor
            // rather than applied here.
            List<PropertyDescriptor> props = new List<PropertyDescriptor>(this.Count);
            for (int i = 0; i < this.Count; i++)
            {
                RrxUiCustomProperty item = (RrxUiCustomProperty)this.InnerList[i];

                if (item != null)
                    props.Add(new RrxUiCustomPropertyDescriptor(item,attributes));
            }

            return new PropertyDescriptorCollection(props.ToArray());
        }


        public virtual object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }


        #endregion
    }

}
