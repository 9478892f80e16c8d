/*
 * Property-grid editor that lets the user pick a component from a drop-down list. EditValue builds
 * a ChartPickerControl for the edited instance, shows it through the Windows Forms editor service
 * and returns the chosen component. It returns the incoming value unchanged when there is no
 * context, instance, provider or service, or when the picker declines to show. GetEditStyle asks
 * for a drop-down arrow whenever an instance is being edited.
 */
namespace DravoTec.WinForms.Internal
{
    using System;
    using System.Windows.Forms.Design;
    using System.Drawing.Design;
    using System.ComponentModel;
    using System.Windows.Forms;

    public sealed class DropDownEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context != null && context.Instance != null && provider != null)
            {
                IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                if (edSvc != null)
                {
                    ChartPickerControl picker = new ChartPickerControl((IComponent)context.Instance);
                    if (picker.ShowComponentPicker(context, edSvc, value))
                    {
                        picker.Height = 80;
                        picker.Visible = true;
                        // DropDownControl returns only when the drop-down closes, so the selection
                        // is read after it.
                        edSvc.DropDownControl(picker);
                        value = picker.SelectedComponentInstance(context, value);
                    }
                }
            }
            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context != null && context.Instance != null)
            {
                return UITypeEditorEditStyle.DropDown;
            }
            return base.GetEditStyle(context);
        }
    }
}
