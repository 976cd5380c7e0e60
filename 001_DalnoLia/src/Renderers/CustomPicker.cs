using System;
using Xamarin.Forms;

namespace DalnoLia.Renderers
{
    public class CustomPicker : Picker
    {
        public static readonly BindableProperty PinnedIndexProperty =
            BindableProperty.Create(nameof(PinnedIndex), typeof(int?), typeof(CustomPicker), null);



        /// <summary>
        /// Null means no pinned index; otherwise the index this picker is held to.
        /// </summary>
        public int? PinnedIndex
        {
            get => (int?)GetValue(PinnedIndexProperty);
            set
            {
                SetValue(PinnedIndexProperty, value);
            }
        }

        public void SelectMangedIndex(int index)
        {
            SelectedIndexChanged -= new EventHandler(OCSelectedIndexChanged);
            SelectedIndexChanged += new EventHandler(OCSelectedIndexChanged);
            SelectedIndex = index;
        }


        /// <summary>
        /// Snaps the selection back to PinnedIndex when it is set and an item is
        /// selected; null or -1 leaves the selection alone.
        /// </summary>
        public void OCSelectedIndexChanged(object sender, EventArgs args)
        {
            int selectedIdx = SelectedIndex;
            int? pinnedIndex = PinnedIndex;
            if (pinnedIndex.HasValue && selectedIdx >= 0)
                if (selectedIdx != pinnedIndex.Value)
                {
                    SelectedIndex = pinnedIndex.Value;
                    // Runs again if the assignment did not take effect; an index past the items
                    // is clamped by the picker and never can, so it is not retried.
                    if (SelectedIndex != pinnedIndex.Value && pinnedIndex.Value < Items.Count)
                        OCSelectedIndexChanged(sender, args);
                }
        }
    }
}
