/*
 * Defines a list of entries, each pairing an integer key with display text and a clickable flag.
 */
using System;
using System.Collections.Generic;

namespace TORBENIX.GuiBasics
{
    public class DialogList : List<DialogListElement>
    {
    }

    public class DialogListElement
    {
        public int Key { get; set; }

        public String DisplayName { get; set; }

        public bool IsClickable { get; set; }
    }
}
