using System;
using System.Windows.Forms;
using Jalranix.DrxEnums;

namespace Jalranix.DrxData.DrxProperties
{
    /// <summary>
    /// Image property shown in an unsortable cell; a click is reported to the owning editor as a
    /// modification.
    /// </summary>
    public class DrxPropertyImage : DrxPropertyBase
    {
        public DrxPropertyImage()
            : base()
        {
            this.mbSortable = false;
        }

        /// <summary>The value is not checked; the base reports the modification to the editor.</summary>
        public override ResultStatus validate(object value)
        {
            return base.validate(value);
        }

        /// <summary>A missing Value fails the connection with kNullReference.</summary>
        public override ResultStatus connectToControl(Control control)
        {
            ResultStatus rs = base.connectToControl(control);
            if (ResultStatus.kOk != rs)
                return rs;
            if (Value == null)
                return ResultStatus.kNullReference;
            return base.setValueToControl(Value.ValueCurrent);
        }

        /// <summary>No-op so later pushes do not replace the image; connectToControl uses the base version.</summary>
        public override ResultStatus setValueToControl(object value)
        {
            return ResultStatus.kOk;
        }

        /// <summary>An existing property of that name is returned as it is.</summary>
        public static DrxPropertyImage createProperty(string name, DrxPropertyArray properties, int index)
        {
            if (name == null || properties == null)
                return null;
            DrxPropertyImage p = properties.get(name) as DrxPropertyImage;
            if (p == null)
            {
                p = new DrxPropertyImage();
                p.msName = name;
                p.mnIndex = index;
                p.msControlName = name;
                properties.add(p);
            }
            return p;
        }
    }
}
