using System;
using Xamarin.Forms;

namespace DalnoLia.Renderers
{
    public class CustomPicker : Picker
    {
        public static readonly BindableProperty SelectedIndexChangedCommandProperty =
            BindableProperty.Create(nameof(SelectedIndexChangedCommand), typeof(int?), typeof(CustomPicker), null);



        /// <summary>
        /// Null means no pinned index; otherwise the index this picker is held to.
        /// </summary>
        public int? SelectedIndexChangedCommand
        {
            get => (int?)GetValue(SelectedIndexChangedCommandProperty);
            set
            {
                SetValue(SelectedIndexChangedCommandProperty, value);
            }
        }

        public void SelectMangedIndex(int index)
        {
            SelectedIndexChanged -= new EventHandler(OCSelectedIndexChanged);
            SelectedIndexChanged += new EventHandler(OCSelectedIndexChanged);
            SelectedIndex = index;
        }


        /// <summary>
        /// Snaps the selection back to SelectedIndexChangedCommand when it is set and an item is
        /// selected; null or -1 leaves the selection alone.
        /// </summary>
        public void OCSelectedIndexChanged(object sender, EventArgs args)
        {
            int selectedIdx = SelectedIndex;
            int? cmdParam = SelectedIndexChangedCommand;
            if (cmdParam.HasValue && selectedIdx >= 0)
                if (selectedIdx != cmdParam.Value)
                {
                    SelectedIndex = cmdParam.Value;
                    // Runs again if the assignment did not take effect; an index past the items
                    // is clamped by the picker and never can, so it is not retried.
                    if (SelectedIndex != cmdParam.Value && cmdParam.Value < Items.Count)
                        OCSelectedIndexChanged(sender, args);
                }
        }
    }
}
