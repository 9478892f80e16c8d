/*
 * Exercises the designer helpers on a real DesignSurface loaded with a Form: creating a chart and
 * an extension together, the extension's Chart property, which links, unlinks and hides the other
 * properties, the drop-down list of charts, and unlinking when the chart is destroyed. The
 * constructor registers a TypeResolver before the surface is built and adds a NameProvider after
 * the surface loads. xUnit makes a new instance for each test, so each test gets its own surface,
 * which Dispose tears down. Small nested classes play the editor service and the descriptor
 * context and record what the editor lists and picks.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DravoTec.WinForms;
using DravoTec.WinForms.Annotation;
using DravoTec.WinForms.Internal;
using Xunit;

// The designer helpers.
/// <summary>
/// LinkedExtensionDesigner, DropDownEditor and ChartPickerControl on a design surface holding a Form.
/// </summary>
public class DesignerTests : IDisposable
{
	readonly DesignSurface surface;
	readonly IDesignerHost host;
	/// <summary>
	/// Kept as a field so tests can read which assembly names it was asked to reference.
	/// </summary>
	readonly TypeResolver resolver = new TypeResolver();

	public DesignerTests()
	{
		// Mono's surface offers no type resolution service (CreateComponentsCore needs one) and no
		// Name property for plain components; Visual Studio's host gives both, so they are added here.
		var services = new ServiceContainer();
		// Registered before the surface is built, so that the designer host the surface creates
		// can find it.
		services.AddService(typeof(ITypeResolutionService), resolver);
		surface = new DesignSurface(services);
		surface.BeginLoad(typeof(Form));
		host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
		((IExtenderProviderService)host.GetService(typeof(IExtenderProviderService))).AddExtenderProvider(new NameProvider());
	}

	public void Dispose()
	{
		surface.Dispose();
	}

	/// <summary>
	/// Takes a new snapshot of the sited components on each read, so asserts see the container as
	/// it is after components are created or destroyed.
	/// </summary>
	IComponent[] Components { get { return host.Container.Components.Cast<IComponent>().ToArray(); } }

	/// <summary>
	/// Read through TypeDescriptor, so the property as the designer presents it is used, including
	/// the prompt text shown while no chart is linked.
	/// </summary>
	static PropertyDescriptor ChartProperty(Annotations ext) { return TypeDescriptor.GetProperties(ext)["Chart"]; }

	/// <summary>
	/// Sorted, so the comparison does not depend on the order in which the descriptors come back.
	/// </summary>
	static string[] PropertyNames(Annotations ext)
	{
		return TypeDescriptor.GetProperties(ext).Cast<PropertyDescriptor>().Select(p => p.Name).OrderBy(n => n).ToArray();
	}

	[Fact]
	public void CreateComponentsCore_AddsChartAndLinkedExtension()
	{
		IComponent[] created = LinkedExtensionDesigner.CreateComponentsCore(host, typeof(Annotations));

		// Exactly two components must come back, the chart first and the extension second, both
		// sited in the form's container and already linked.
		Assert.Equal(2, created.Length);
		Chart chart = Assert.IsType<Chart>(created[0]);
		Annotations ext = Assert.IsType<Annotations>(created[1]);
		Assert.Same(chart, ext.Chart);
		Assert.Contains(chart, Components);
		Assert.Contains(ext, Components);
		// No Adornments assembly here: the extension's own is referenced all the same.
		Assert.Contains(typeof(Annotations).Assembly.GetName().Name, resolver.Referenced);

		// A host with no type resolution service gets the types as they are.
		using (var plain = new DesignSurface())
		{
			plain.BeginLoad(typeof(Form));
			// This plain surface has no ITypeResolutionService, yet creation must still link the
			// extension to the chart it made.
			created = LinkedExtensionDesigner.CreateComponentsCore((IDesignerHost)plain.GetService(typeof(IDesignerHost)), typeof(Annotations));
			Assert.Same(created[0], ((Annotations)created[1]).Chart);
		}
	}

	[Fact]
	public void ChartProperty_HidesOthersUntilLinked_AndLinksAndUnlinks()
	{
		Chart chart = (Chart)host.CreateComponent(typeof(Chart), "chart1");
		Annotations ext = (Annotations)host.CreateComponent(typeof(Annotations), "annotations1");

		Assert.Equal(new[] { "Chart", "Name" }, PropertyNames(ext));
		// Until a chart is linked, only Chart and the provider's Name are visible, and Chart reads
		// as the prompt text rather than null.
		Assert.Equal("Select a Chart", ChartProperty(ext).GetValue(ext));

		ChartProperty(ext).SetValue(ext, chart);
		Assert.Same(chart, ext.Chart);
		Assert.Same(chart, ChartProperty(ext).GetValue(ext));
		Assert.Contains("EnableUI", PropertyNames(ext));
		Assert.Contains("Name", PropertyNames(ext));

		// Setting the prompt text back unlinks the chart: Chart becomes null and the other
		// properties are hidden again.
		ChartProperty(ext).SetValue(ext, "Select a Chart");
		Assert.Null(ext.Chart);
		Assert.Equal("Select a Chart", ChartProperty(ext).GetValue(ext));
		Assert.Equal(new[] { "Chart", "Name" }, PropertyNames(ext));
	}

	[Fact]
	public void DropDownEditor_ListsFormChartsAndReturnsPicked()
	{
		host.CreateComponent(typeof(Chart), "chart1");
		Chart chart2 = (Chart)host.CreateComponent(typeof(Chart), "chart2");
		Annotations ext = (Annotations)host.CreateComponent(typeof(Annotations), "annotations1");
		var editorService = new EditorService("chart2");

		// The value passed in is the prompt text, because no chart is linked yet.
		object result = new DropDownEditor().EditValue(new Context(ext, host.Container), editorService, ChartProperty(ext).GetValue(ext));

		// The list starts with "(none)" and holds both charts but not the extension itself.
		// Picking "chart2" must close the drop-down and return that chart.
		Assert.Equal(new[] { "(none)", "chart1", "chart2" }, editorService.Listed);
		Assert.True(editorService.Closed);
		Assert.Same(chart2, result);
	}

	[Fact]
	public void RemovingLinkedChart_UnlinksExtension()
	{
		Chart chart = (Chart)host.CreateComponent(typeof(Chart), "chart1");
		Annotations ext = (Annotations)host.CreateComponent(typeof(Annotations), "annotations1");
		ext.Chart = chart;

		// Destroying the chart through the host must clear the link, while the extension stays in
		// the container.
		host.DestroyComponent(chart);

		Assert.Null(ext.Chart);
		Assert.DoesNotContain(chart, Components);
		Assert.Contains(ext, Components);
	}

	/// <summary>The drop-down host: lists the items shown, picks the one with the given text.</summary>
	sealed class EditorService : IWindowsFormsEditorService, IServiceProvider
	{
		/// <summary>
		/// The text of the entry to select when the drop-down is shown.
		/// </summary>
		readonly string pick;
		public string[] Listed;
		public bool Closed;

		public EditorService(string pick) { this.pick = pick; }

		/// <summary>
		/// The control must be a ListBox, or the cast throws. Items are recorded by ToString, and
		/// the index of the pick is selected; if the text is absent, IndexOf gives -1 and nothing
		/// is selected.
		/// </summary>
		public void DropDownControl(Control control)
		{
			ListBox list = (ListBox)control;
			Listed = list.Items.Cast<object>().Select(o => o.ToString()).ToArray();
			list.SelectedIndex = Array.IndexOf(Listed, pick);
		}

		public void CloseDropDown() { Closed = true; }
		public DialogResult ShowDialog(Form dialog) { throw new NotSupportedException(); }
		/// <summary>
		/// Returns itself only for IWindowsFormsEditorService; every other service type gives null.
		/// </summary>
		public object GetService(Type serviceType) { return serviceType == typeof(IWindowsFormsEditorService) ? this : null; }
	}

	sealed class Context : ITypeDescriptorContext
	{
		/// <summary>
		/// Gives the editor the component being edited and the form's container; it offers no
		/// property descriptor and no services.
		/// </summary>
		public Context(object instance, IContainer container) { Instance = instance; Container = container; }

		public IContainer Container { get; private set; }
		public object Instance { get; private set; }
		public PropertyDescriptor PropertyDescriptor { get { return null; } }
		public object GetService(Type serviceType) { return null; }
		public bool OnComponentChanging() { return true; }
		public void OnComponentChanged() { }
	}

	/// <summary>Finds types by full name among the loaded assemblies; notes the assemblies referenced.</summary>
	sealed class TypeResolver : ITypeResolutionService
	{
		public Assembly GetAssembly(AssemblyName name) { return Assembly.Load(name); }
		public Assembly GetAssembly(AssemblyName name, bool throwOnError) { return Assembly.Load(name); }
		public Type GetType(string name) { return GetType(name, false, false); }
		public Type GetType(string name, bool throwOnError) { return GetType(name, throwOnError, false); }
		/// <summary>
		/// Asks each loaded assembly in turn and returns the first type found, or null if no
		/// assembly has it. Assembly.GetType expects a full type name with no assembly part.
		/// </summary>
		public Type GetType(string name, bool throwOnError, bool ignoreCase)
		{
			return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name, false, ignoreCase)).FirstOrDefault(t => t != null);
		}
		public readonly System.Collections.Generic.List<string> Referenced = new System.Collections.Generic.List<string>();
		/// <summary>
		/// Records only the simple name, which the test compares with Assembly.GetName().Name.
		/// </summary>
		public void ReferenceAssembly(AssemblyName name) { Referenced.Add(name.Name); }
		public string GetPathOfAssembly(AssemblyName name) { return null; }
	}

	/// <summary>The Name property a Visual Studio design host adds to every component.</summary>
	[ProvideProperty("Name", typeof(IComponent))]
	sealed class NameProvider : IExtenderProvider
	{
		public bool CanExtend(object extendee) { return extendee is IComponent; }
		/// <summary>
		/// Name is read from and written to the component's site, so this works only for sited
		/// components, as all components in the container are.
		/// </summary>
		public string GetName(IComponent component) { return component.Site.Name; }
		public void SetName(IComponent component, string name) { component.Site.Name = name; }
	}
}
