/*
 * Two attribute classes, one derived from DisplayNameAttribute and one from DescriptionAttribute.
 * Each has a single constructor taking a string tag.
 */
using System;
using System.ComponentModel;

namespace OBTARIX.Gui
{
    public class CustomDisplayName : DisplayNameAttribute
    {
        public CustomDisplayName(string tag)
        {
            throw new ApplicationException();
        }
    }


    public class CustomDescription : DescriptionAttribute
    {
        public CustomDescription(string tag)
        {
            throw new ApplicationException();
        }
    }

}
