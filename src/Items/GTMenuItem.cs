using System;

namespace com.draravo.mobile.gastracker.Items
{
    /// <summary>
    /// An entry of the side menu.
    /// </summary>
    public class GTMenuItem
    {
        public string Title { get; set; }

        public string Icon { get; set; }

        public Type ViewModelType { get; set; }
    }
}
