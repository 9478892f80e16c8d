namespace DravoTec.WinForms.Internal
{
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    /// <summary>
    /// The drop-down list of the designer's Chart property: the charts of the container and a "no
    /// chart" choice; picking one closes the drop-down.
    /// </summary>
    public class ChartPickerControl : ListBox
    {
        const string noChart = "(none)";

        readonly IComponent component;
        IWindowsFormsEditorService editorService;
        bool filling;
        bool picked;

        public ChartPickerControl(IComponent component)
        {
            this.component = component;
        }

        /// <summary>
        /// Fills the list and selects the current value; true when there is a chart to pick.
        /// </summary>
        public bool ShowComponentPicker(ITypeDescriptorContext context, IWindowsFormsEditorService edSvc, object value)
        {
            editorService = edSvc;
            IContainer container = context.Container ?? (component.Site != null ? component.Site.Container : null);
            filling = true;
            Items.Clear();
            Items.Add(noChart);
            if (container != null)
            {
                foreach (IComponent c in container.Components)
                {
                    if (c is Chart)
                        Items.Add(new Entry(c));
                }
            }
            SelectedIndex = 0;
            for (int i = 1; i < Items.Count; i++)
            {
                if (((Entry)Items[i]).Component == value)
                    SelectedIndex = i;
            }
            filling = false;
            picked = false;
            return Items.Count > 1;
        }

        /// <summary>
        /// The picked chart, the "no chart" text, or value when nothing was picked.
        /// </summary>
        public object SelectedComponentInstance(ITypeDescriptorContext context, object value)
        {
            if (!picked || SelectedItem == null)
                return value;
            Entry entry = SelectedItem as Entry;
            return entry != null ? entry.Component : SelectedItem;
        }

        protected override void OnSelectedIndexChanged(System.EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (!filling)
                Pick();
        }

        // A click on the item already selected changes nothing but picks it all the same.
        protected override void OnClick(System.EventArgs e)
        {
            base.OnClick(e);
            Pick();
        }

        void Pick()
        {
            picked = true;
            if (editorService != null)
                editorService.CloseDropDown();
        }

        sealed class Entry
        {
            internal readonly IComponent Component;

            internal Entry(IComponent component)
            {
                Component = component;
            }

            public override string ToString()
            {
                return Component.Site != null ? Component.Site.Name : Component.ToString();
            }
        }
    }
}
