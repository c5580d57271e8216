namespace ralnoVel.Core.Control.PopupMultiPicker
{
    /// <summary>
    /// One line of the multi-selection picker: its text and whether it is ticked.
    /// </summary>
    public class PickerOption
    {
        public string Name { get; set; }

        public bool Checked { get; set; }

        public PickerOption(string name, bool isChecked)
        {
            Name = name;
            Checked = isChecked;
        }

        public PickerOption Copy()
        {
            return new PickerOption(Name, Checked);
        }
    }
}
