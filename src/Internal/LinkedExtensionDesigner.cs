/*
 * Design-time support for an extension component that is linked to a Chart. Initialize records the
 * component and listens for component removal. PreFilterProperties replaces the component's
 * property list with the designer's own Chart property, which has a drop-down picker, plus a few
 * standard entries. Reading or writing that property goes through the component's ILinkedExtension
 * interface, and each change is reported to the change service and refreshes the property list.
 * CreateComponentsCore builds a chart and an extension together and links them.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Reflection;

namespace DravoTec.WinForms.Internal
{
    public class LinkedExtensionDesigner : ComponentDesigner
	{
		const string chartPropModName = "Chart";
        /// <summary>
        /// Shown in the grid while no chart is linked; the setter treats this or any other string
        /// as a request to unlink.
        /// </summary>
        const string chartPropModDesc = "Select a Chart";

        /// <summary>
        /// The component being designed, set in Initialize; the other members read it, so
        /// Initialize must run first.
        /// </summary>
        IComponent parent;

        /// <summary>
        /// When true, the default, an unlinked extension shows only Chart and the standard entries
        /// below; when false, Chart is added alongside the component's own properties.
        /// </summary>
        internal bool FilterStandardProperties = true;

        public LinkedExtensionDesigner()
        {
        }

        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties(properties);

            if (FilterStandardProperties)
            {
                // Captured before the optional Clear below so these entries survive it; keys
                // absent from the dictionary give null and are skipped in the loop.
                PropertyDescriptor[] supportedProps = {
                        (PropertyDescriptor)properties["Name"],
                        (PropertyDescriptor)properties["DynamicProperties"],
                        (PropertyDescriptor)properties["ID"],
                        (PropertyDescriptor)properties["EnableViewState"]};

                ILinkedExtension surrogate = parent as ILinkedExtension;

                // An unlinked extension, or a component that is not an ILinkedExtension, keeps
                // none of its own properties.
                if (surrogate == null || surrogate.Chart == null)
                {
                    properties.Clear();
                }

                // Taken from the designer, not the component, so the grid edits the designer's
                // Chart property with its placeholder text and drop-down editor.
                properties["Chart"] = TypeDescriptor.GetProperties(this)["Chart"];

                for (int i = 0; i < supportedProps.Length; i++)
                {
                    PropertyDescriptor pd = supportedProps[i];
                    if (pd != null)
                    {
                        properties[pd.Name] = pd;
                    }
                }
            }
            else
            {
                properties["Chart"] = TypeDescriptor.GetProperties(this)["Chart"];
            }
        }

        public override void Initialize(IComponent component)
        {
            base.Initialize (component);

			    // Setup event to handle deletions
            IComponentChangeService ccs = (IComponentChangeService)GetService(typeof(IComponentChangeService));
            if(ccs != null) 
                  ccs.ComponentRemoving +=new ComponentEventHandler(this.OnComponentRemoving);	

            parent = component;
        }

		void OnComponentRemoving(object sender, ComponentEventArgs e) 
		{
			// if the chart or this extension is to be removed, detach the chart
			// from the extension and stop listening to the component remove event.
			if (e.Component == parent || e.Component == Chart)
			{
				// Null is not a string, so the setter stores a null chart; RefreshDesigner then
				// finds no chart and does nothing.
				this.Chart = null;
				IComponentChangeService ccs = (IComponentChangeService)GetService(typeof(IComponentChangeService));
				if (ccs != null)
				{
					// Once unlinked, this designer stops listening for removals.
					ccs.ComponentRemoving -= new ComponentEventHandler(OnComponentRemoving);	
				}
			}
		}
		
        /// <summary>
        /// Making the placeholder the default keeps the grid from showing the unlinked state as a
        /// modified value.
        /// </summary>
        [DefaultValue(chartPropModDesc), Editor(typeof(DropDownEditor), typeof(UITypeEditor))]
        public object Chart
        {
            get
            {
                ILinkedExtension surrogate = parent as ILinkedExtension;
				
                IComponent p = null;

                if (surrogate != null)
                {
                    p = surrogate.Chart; 
                }

				if (p != null)
				{
					return p; 
				}
				else
				{
                    // The placeholder text stands in for null when nothing is linked.
                    return chartPropModDesc; 
				}
            }
            set
            {
                ILinkedExtension surrogate = parent as ILinkedExtension;

                if (surrogate != null)
                {

                    IComponentChangeService ccs = (IComponentChangeService)parent.Site.GetService(typeof(IComponentChangeService));

                    if (value is String)
                    {
                        // Here the refresh runs while the old chart is still linked, so that
                        // chart's designer updates; the other branch links first and refreshes the
                        // new chart's designer.
                        RefreshDesigner();
                        surrogate.Chart = null;
                    }
                    else
                    {
                        // A value that is not a Chart becomes null and so also unlinks.
                        surrogate.Chart = value as Chart;
                        RefreshDesigner();
                    }

                    // Reporting the change marks the design surface as modified; refreshing the
                    // type descriptor reruns PreFilterProperties, so the list shown follows the
                    // new link state.
                    if (ccs != null)
                    {
                        ccs.OnComponentChanged(parent, null, null, null);
                    }
                    TypeDescriptor.Refresh(parent);
                }
                else
                {
                    // A component without ILinkedExtension cannot be linked, so the user is warned
                    // instead.
                    ShowChartWarning(true);
                }
            }
        }

        /// <summary>
        /// Asks the linked chart's designer to rebuild its action list, calling RefreshActionList
        /// by name through reflection; with no chart, no designer host or no designer, nothing
        /// happens.
        /// </summary>
        void RefreshDesigner()
        {
            Chart chart = null;
            ILinkedExtension surrogate = parent as ILinkedExtension;

            if (surrogate != null)
            {
                chart = surrogate.Chart;
            }

            if (chart != null)
            {
                IDesignerHost host = chart.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                if (host != null)
                {
                    IDesigner chartDesigner = host.GetDesigner(chart);
                    if(chartDesigner != null)
                        chartDesigner.GetType().InvokeMember("RefreshActionList", BindingFlags.InvokeMethod, null, chartDesigner, new object[] { });
                }
            }
        }

		/// <summary>
		/// foundchart picks the message: true when a chart exists but linking failed, false when
		/// the form has no chart.
		/// </summary>
		internal static void ShowChartWarning(bool foundchart)
		{
			if (foundchart)
				MessageBox.Show("A chart was found in your form but the extension can not attach to it.\nPlease close the project, re-open it and set the Chart property for this extension using the Property Editor.", "Warning ...", 
					MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			else
				MessageBox.Show("No chart was found in your form.\nPlease drop a Chart from the Toolbox in order to use this extension at design-time.", "Warning ...", 
					MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}


        /// <summary>
        /// Creates a chart and an extension of extensionType with their parameterless constructors,
        /// links them through the extension's Chart property and adds both to the host's container;
        /// the returned array holds the chart first.
        /// </summary>
        public static IComponent[] CreateComponentsCore(IDesignerHost host, Type extensionType)
        {
            ITypeResolutionService tr = (ITypeResolutionService)host.GetService(typeof(ITypeResolutionService));

            if ( tr != null )
            {
                try
                {
                    // The chart's and the extension's assemblies are referenced before the
                    // Adornments assembly is loaded, so a failure there loses neither.
                    tr.ReferenceAssembly(typeof(Chart).Assembly.GetName());
                    tr.ReferenceAssembly(extensionType.Assembly.GetName());
                    // A failure to load or reference the Adornments assembly is swallowed, so the
                    // components are still created.
                    Assembly adornments = Assembly.Load(typeof(Chart).Assembly.GetName().Name + ".Adornments");
                    tr.ReferenceAssembly(adornments.GetName()); 
                }
                catch
                {
                    // the Chart may not reference the Adornments assembly
                }
            }

            // Types are resolved through the designer's type service, where there is one, so the
            // instances come from the project's referenced assemblies.
            Type chartType = tr != null ? tr.GetType(typeof(Chart).FullName) : typeof(Chart);
            IComponent chart = (IComponent)chartType.GetConstructor(Type.EmptyTypes).Invoke(null);
            // extensionType is replaced by the type the service resolves from the same full name.
            if (tr != null)
                extensionType = tr.GetType(extensionType.FullName);
            IComponent extension = (IComponent)extensionType.GetConstructor(Type.EmptyTypes).Invoke(null);

            // The property is set by name through reflection because extensionType is known only
            // at run time; any failure shows a warning, and both components are still added and
            // returned.
            try
            {
                extensionType.InvokeMember("Chart", BindingFlags.SetProperty, null, extension, new object[]{chart});		
            }
            catch
            {
                ShowChartWarning(true);
            }

            if (host.Container != null)
            {
                host.Container.Add(chart);
                host.Container.Add(extension);
            }
            return new IComponent[] {chart, extension};
        }
    }
}
