using System;

namespace ralnoVel.Core.Model
{
    /// <summary>
    /// One entry of the side menu: its texts, the name of its icon image and what choosing it does.
    /// </summary>
    public class MasterPageItem
    {
        public string Title { get; set; }

        public string SubTitle { get; set; }

        public string IconSource { get; set; }

        public Action OnSelectionAction { get; set; }
    }
}
